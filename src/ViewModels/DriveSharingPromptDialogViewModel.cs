/*
 * Asks whether to share the user's profile folder and removable drives with the remote session,
 * and records the answer in the preferences. When the dialog closes, it pushes the resulting
 * folder redirection to the session. Allow and Deny rewrite the preference's directory list and
 * two flags, then close the window attached through PromptWindow. CloseWindowCommand unsubscribes
 * from the session's disconnect and applies the setting unless a disconnect has cleared
 * needApplySetting first. Closing without a choice applies the preferences as they already stand.
 */
using Prism.Commands;
using Prism.Mvvm;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using EvteTo.Horizon.Client.Contracts.Preferences;
using EvteTo.Horizon.Client.Controls.Extensions;
using EvteTo.Horizon.Client.SDK;
using EvteTo.Horizon.Client.SdkExtensions;

namespace EvteTo.Horizon.Client.Remote.ViewModels
{
    public class DriveSharingPromptDialogViewModel : BindableBase
    {
        /// <summary>
        /// Lets the view attach its window so that commands can close it; created on first access
        /// and then kept.
        /// </summary>
        private AttachableBehavior<Window> promptWindow;
        public IAttachableBehavior PromptWindow
            => promptWindow ??= new AttachableBehavior<Window>();

        private IPreference preference;
        public IPreference Preference
        {
            get { return preference; }
        }

        public string HomePath
        {
            get
            {
                // Read fresh on every get; ShareHomeAndRemovable adds or removes this exact
                // string.
                return System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile);
            }
        }

        public ImageSource HomeIcon
        {
            get
            {
                return ImageUtils.GetFolderIconImageSource(HomePath);
            }
        }

        private DelegateCommand allowShareHomeAndRemovableCommand;
        public DelegateCommand AllowShareHomeAndRemovableCommand
        {
            get
            {
                return allowShareHomeAndRemovableCommand ??= new DelegateCommand(() => ShareHomeAndRemovable(true));
            }
        }

        private DelegateCommand denyShareHomeAndRemovableCommand;
        public DelegateCommand DenyShareHomeAndRemovableCommand
        {
            get
            {
                return denyShareHomeAndRemovableCommand ??= new DelegateCommand(() => ShareHomeAndRemovable(false));
            }
        }

        private DelegateCommand closeWindowCommand;
        public DelegateCommand CloseWindowCommand {
            get {
                return closeWindowCommand ??= new DelegateCommand(() => {
                    // The closed window no longer needs the session's disconnect.
                    hzSession.Disconnected.Handler -= onSessionDisconnected;
                    if (needApplySetting) {
                        ApplyFolderRedirectionSetting();
                    }
                });
            }
        }

        private void ShareHomeAndRemovable(bool allowed)
        {
            // Works on a copy and assigns it back, so the preference receives a new list. Example:
            // [D:\Data] with allow becomes [D:\Data, home path], and deny on that gives [D:\Data].
            List<string> directories = Preference.SharingDirectories.ToList();

            if (allowed)
            {
                if (!Preference.SharingDirectories.Contains(HomePath))
                {
                    directories.Add(HomePath);
                }
            }
            else
            {
                // Remove on an absent path leaves the list unchanged, so deny also works when home
                // was never shared.
                directories.Remove(HomePath);
            }

            Preference.SharingDirectories = directories;
            Preference.SharingHomeDirectory = allowed;
            Preference.SharingAccessRemovable = allowed;

            // The null-conditional close does nothing when no window is associated.
            var window = PromptWindow.GetAssociatedObject<Window>();
            window?.Close();
        }

        private bool ApplyFolderRedirectionSetting()
        {
            var setting = new HorizonFolderRedirectionSetting();
            // Built from the preference as it stands at close time, so it reflects the last Allow
            // or Deny.
            setting.Initialize(preference.SharingAccessRemovable, preference.SharingDirectories);
            return hzSession.ApplyFolderRedirectionSetting(setting);
        }

        private IHorizonSession hzSession;
        private readonly System.Action<string> onSessionDisconnected;
        /// <summary>
        /// Starts true; only the disconnect handler clears it.
        /// </summary>
        private bool needApplySetting = true;

        public DriveSharingPromptDialogViewModel(IPreference preference, IHorizonSession hzSession)
        {
            this.preference = preference;
            this.hzSession = hzSession;

            onSessionDisconnected = (s) => {
                // Do not apply folder rediction setting due to the connection is lost, so close this dialog directly.
                needApplySetting = false;
                var window = PromptWindow.GetAssociatedObject<Window>();
                window?.Close();
            };
            hzSession.Disconnected.Handler += onSessionDisconnected;
        }
    }
}
