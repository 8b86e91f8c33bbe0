/*
 * Backs a consent dialog that asks whether to allow WebRTC sharing in a Horizon session. Both
 * buttons go through ConfirmWebrtcSharing. It may mark the prompt as suppressed, stores the choice
 * in the preferences, writes the permission into the response, sends it through the response's
 * session and then closes the dialog. The constructor subscribes to the session's disconnect so
 * that a dropped session closes the dialog, and CloseWindowCommand removes that subscription when
 * the dialog closes.
 */
using Microsoft.Extensions.Localization;
using Prism.Commands;
using Prism.Mvvm;
using System.Windows;
using EvteTo.Horizon.Client.Controls.Extensions;
using EvteTo.Horizon.Client.Contracts.Preferences;
using EvteTo.Horizon.Client.SDK;

namespace EvteTo.Horizon.Client.Remote.ViewModels
{
    public class WebrtcSharingConsentDialogViewModel : BindableBase
    {
        private readonly bool requireReconnect;
        private IStringLocalizer localizer;
        private IPreference preference;
        private readonly IHorizonSession hzSession;
        private readonly System.Action<string> onSessionDisconnected;

        private DelegateCommand? allowWebrtcSharingCommand;
        private DelegateCommand? denyWebrtcSharingCommand;
        private DelegateCommand? closeWindowCommand;

        private AttachableBehavior<Window>? webrtcSharingConsentDialog;
        private WebrtcSharingResponse response;

        public IAttachableBehavior WebrtcSharingConsentDialog => webrtcSharingConsentDialog ??= new AttachableBehavior<Window>();

        /// <summary>
        /// Starts true, so confirming sets the suppress preference unless the user clears the
        /// option first.
        /// </summary>
        private bool suppressPrompt = true;
        public bool SuppressPrompt
        {
            get => suppressPrompt;
            set => SetProperty(ref suppressPrompt, value);
        }

        /// <summary>
        /// The reconnect wording is chosen by the flag passed to the constructor, which is fixed
        /// for the dialog's lifetime.
        /// </summary>
        public string ConsentText => requireReconnect
            ? localizer.GetString("WebrtcSharingPromptWithReconnect.Text")
            : localizer.GetString("WebrtcSharingPrompt.Text");

        public DelegateCommand AllowWebrtcSharingCommand => allowWebrtcSharingCommand ??= new DelegateCommand(() =>
        {
            ConfirmWebrtcSharing(true);
        });

        public DelegateCommand DenyWebrtcSharingCommand => denyWebrtcSharingCommand ??= new DelegateCommand(() =>
        {
            ConfirmWebrtcSharing(false);
        });

        /// <summary>
        /// Runs when the dialog closes; the closed dialog no longer needs the session's disconnect.
        /// </summary>
        public DelegateCommand CloseWindowCommand => closeWindowCommand ??= new DelegateCommand(() =>
        {
            hzSession.Disconnected.Handler -= onSessionDisconnected;
        });

        private void ConfirmWebrtcSharing(bool allowed) {
            // An unchecked option leaves the stored preference as it was; it is never reset to
            // false here.
            if (suppressPrompt) {
                preference.WebrctSuppressSharingPrompt = true;
            }
            preference.WebrtcSharingAllowed = allowed;
            // The permission must be set on the response before SetWebrtcSharingPerm sends it.
            response.WebrtcSharingPermission = allowed ? HorizonWebrtcSharingPerm.ALLOW : HorizonWebrtcSharingPerm.DENY;
            response.SetWebrtcSharingPerm();
            WebrtcSharingConsentDialog.GetAssociatedObject<Window>()?.Close();
        }

                public WebrtcSharingConsentDialogViewModel(IPreference preference, IStringLocalizer localizer, bool requireReconnect, WebrtcSharingResponse response, IHorizonSession hzSession)
        {
            this.preference = preference;
            this.requireReconnect = requireReconnect;
            this.localizer = localizer;
            this.response = response;
            this.hzSession = hzSession;
            // Stored in a field so CloseWindowCommand can remove this exact delegate.
            onSessionDisconnected = s =>
            {
                this.WebrtcSharingConsentDialog.GetAssociatedObject<Window>()?.Close();
            };
            hzSession.Disconnected.Handler += onSessionDisconnected;
        }
    }
}
