/*
 * Asks whether to forward geolocation to the remote session, stores the answer in the preferences
 * and applies it to the session when the window closes. Allow and Deny update the preference and
 * close the window. CloseWindowCommand then unsubscribes from the disconnect and calls
 * SetGeolocationRedirectionEnabled with the stored GeoSharingAllowed, unless a disconnect has
 * cleared needApplySetting first. Closing without a choice applies the value already stored.
 */
using Prism.Commands;
using Prism.Mvvm;
using System.Windows;
using EvteTo.Horizon.Client.Contracts.Preferences;
using EvteTo.Horizon.Client.Controls.Extensions;
using EvteTo.Horizon.Client.SDK;

namespace EvteTo.Horizon.Client.Remote.ViewModels
{
    public class GeolocationSharingPromptViewModel : BindableBase
    {
        /// <summary>
        /// Starts checked; when it is true at confirmation, the prompt preference is turned off.
        /// </summary>
        private bool suppressPrompt = true;
        public bool SuppressPrompt {
            get { return suppressPrompt; }
            set { SetProperty(ref suppressPrompt, value); }
        }

        /// <summary>
        /// Set by every constructor call and never cleared here, so it stays true for the rest of
        /// the process once the first prompt is built.
        /// </summary>
        public static bool HasShowed { get; private set; }

        private readonly IHorizonSession session;
        private readonly System.Action<string> onSessionDisconnected;
        /// <summary>
        /// Starts true; only the disconnect handler clears it.
        /// </summary>
        private bool needApplySetting = true;

        private IPreference preference;

        public GeolocationSharingPromptViewModel(IPreference preference, IHorizonSession session)
        {
            this.preference = preference;
            this.session = session;

            HasShowed = true;

            onSessionDisconnected = (s) => {
                // Do not apply geolocation foward setting due to the connection is lost, so close this dialog directly.
                needApplySetting = false;
                var window = GeoSharingPromptWindow.GetAssociatedObject<Window>();
                window?.Close();
            };
            session.Disconnected.Handler += onSessionDisconnected;
        }

        private AttachableBehavior<Window> geoSharingPromptWindow;

        public IPreference Preference
        {
            get { return preference; }
        }

        public IAttachableBehavior GeoSharingPromptWindow => geoSharingPromptWindow ??= new AttachableBehavior<Window>();

        private DelegateCommand allowGeoSharingCommand;
        public DelegateCommand AllowGeoSharingCommand
        {
            get
            {
                return allowGeoSharingCommand ??= new DelegateCommand(() => ConfirmGeoSharing(true));
            }
        }

        private DelegateCommand denyGeoSharingCommand;
        public DelegateCommand DenyGeoSharingCommand
        {
            get
            {
                return denyGeoSharingCommand ??= new DelegateCommand(() => ConfirmGeoSharing(false));
            }
        }

        private DelegateCommand closeWindowCommand;
        public DelegateCommand CloseWindowCommand {
            get {
                return closeWindowCommand ??= new DelegateCommand(() => {
                    // The closed window no longer needs the session's disconnect.
                    session.Disconnected.Handler -= onSessionDisconnected;
                    if (needApplySetting) {
                        // Reads the preference at close time, so it reflects Allow or Deny if one
                        // ran first.
                        session.SetGeolocationRedirectionEnabled(preference.GeoSharingAllowed);
                    }
                });
            }
        }

        private void ConfirmGeoSharing(bool allowed)
        {
            if (suppressPrompt)
            {
                // Only ever turned off here; an unchecked box leaves the stored prompt setting as
                // it was.
                Preference.GeoSharingPrompt = false;
            }
            Preference.GeoSharingAllowed = allowed;

            var window = GeoSharingPromptWindow.GetAssociatedObject<Window>();
            window?.Close();
        }
    }
}
