/*
 * Backs a prompt window that asks whether to allow a screen capture in a Horizon session. The view
 * attaches its window through PromptWindow so that the commands can close it. Allowing sets
 * RetResult to true, closes the window and then sends the capture through the session. Cancelling
 * leaves RetResult false and clears the preference's ScreenCapturePromptSuppressed flag. The
 * constructor subscribes to the session's disconnect so that a dropped session also closes the
 * window, and CloseWindowCommand removes that subscription once the window closes.
 */
using Prism.Commands;
using Prism.Mvvm;
using System.Windows;
using EvteTo.Horizon.Client.Controls.Extensions;
using EvteTo.Horizon.Client.Contracts.Preferences;
using EvteTo.Horizon.Client.SDK;

namespace EvteTo.Horizon.Client.Remote.ViewModels
{
    public class ScreenCapturePromptDialogViewModel : BindableBase
    {
        private AttachableBehavior<Window>? promptWindow;
        private IPreference preference;

        private DelegateCommand? allowScreenCaptureCommand;
        private DelegateCommand? cancelSreenCaptureCommand;
        private DelegateCommand? closeWindowCommand;

        private IHorizonSession? hzSession;
        private readonly System.Action<string> onSessionDisconnected;

        /// <summary>
        /// True only after the allow path has run, so the value read after the window closes tells
        /// which button was chosen.
        /// </summary>
        public bool RetResult { get; private set; }

        public IAttachableBehavior PromptWindow => promptWindow ??= new AttachableBehavior<Window>();
        public IPreference Preference => preference;

        public DelegateCommand AllowScreenCaptureCommand => allowScreenCaptureCommand ??= new DelegateCommand(() =>
        {
            this.ApplyScreenCapture();
        });

        public DelegateCommand CancelSreenCaptureCommand => cancelSreenCaptureCommand ??= new DelegateCommand(() =>
        {
            this.RetResult = false;
            Preference.ScreenCapturePromptSuppressed = false;
            this.PromptWindow.GetAssociatedObject<Window>()?.Close();
        });

        /// <summary>
        /// Runs when the window closes; the closed prompt no longer needs the session's disconnect.
        /// </summary>
        public DelegateCommand CloseWindowCommand => closeWindowCommand ??= new DelegateCommand(() =>
        {
            hzSession.Disconnected.Handler -= onSessionDisconnected;
        });

        private void ApplyScreenCapture()
        {
            RetResult = true;
            this.PromptWindow.GetAssociatedObject<Window>()?.Close();
            hzSession?.SendScreenCapture();
        }

                public ScreenCapturePromptDialogViewModel(IPreference preference, IHorizonSession hzSession)
        {
            this.preference = preference;
            this.hzSession = hzSession;
            // Kept in a field so the same delegate instance can be removed later; a new lambda
            // with the same body would not match the subscription.
            onSessionDisconnected = s =>
            {
                this.PromptWindow.GetAssociatedObject<Window>()?.Close();
            };
            hzSession.Disconnected.Handler += onSessionDisconnected;
        }
    }
}
