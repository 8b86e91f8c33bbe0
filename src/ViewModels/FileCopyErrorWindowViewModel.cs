/*
 * Shows a file copy failure message in a window and closes that window on request or when the
 * remote session disconnects. The constructor subscribes to the session's disconnect and
 * CloseWindowCommand unsubscribes, so the session holds this view model only while its window is
 * open. Error picks its message from the copy type given at construction.
 */
using Microsoft.Extensions.Localization;
using Prism.Commands;
using Prism.Mvvm;
using EvteTo.Horizon.Client.Controls.Extensions;
using EvteTo.Horizon.Client.SDK;

namespace EvteTo.Horizon.Client.Remote.ViewModels
{
    public class FileCopyErrorWindowViewModel : BindableBase
    {
        private IAttachableBehavior fileCopyErrorWindow;
        /// <summary>
        /// The view attaches its window here; both close paths look it up and skip when none is
        /// associated.
        /// </summary>
        public IAttachableBehavior FileCopyErrorWindow => fileCopyErrorWindow ??= new AttachableBehavior<System.Windows.Window>();

        private DelegateCommand closeCommand;
        private DelegateCommand closeWindowCommand;
        public DelegateCommand CloseCommand
        {
            get
            {
                // Created on first access and reused, like CloseWindowCommand.
                return closeCommand ??= new DelegateCommand(() =>
                {
                    var window = FileCopyErrorWindow.GetAssociatedObject<System.Windows.Window>();
                    window?.Close();
                });
            }
        }

        /// <summary>
        /// Runs when the window closes; the closed window no longer needs the session's disconnect.
        /// </summary>
        public DelegateCommand CloseWindowCommand => closeWindowCommand ??= new DelegateCommand(() =>
        {
            hzSession.Disconnected.Handler -= onSessionDisconnected;
        });

        /// <summary>
        /// Fixed at construction and only read by Error.
        /// </summary>
        private FileCopyType type;
        private IStringLocalizer localizer;
        private readonly IHorizonSession hzSession;
        private readonly System.Action<string> onSessionDisconnected;

        /// <summary>
        /// Resolved through the localizer on every read, with no caching.
        /// </summary>
        public string Error
        {
            get
            {
                // Any type other than Clipboard shows the drag-and-drop text.
                return type == FileCopyType.Clipboard ? localizer.GetString("FileCopyError.Text") : localizer.GetString("DragAndDropError.Text");
            }
        }

        public FileCopyErrorWindowViewModel(IStringLocalizer localizer, FileCopyType type, IHorizonSession hzSession)
        {
            this.localizer = localizer;
            this.type = type;
            this.hzSession = hzSession;

            // Removed by CloseWindowCommand, so a closed window's view model is not kept by the session.
            onSessionDisconnected = (s) => {
                var window = FileCopyErrorWindow.GetAssociatedObject<System.Windows.Window>();
                window?.Close();
            };
            hzSession.Disconnected.Handler += onSessionDisconnected;
        }
    }
}
