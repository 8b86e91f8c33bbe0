/*
 * Tracks a file copy's progress in a window and cancels the copy in the session when the window
 * closes early. The Progress setter, CancleFileCopy and the disconnect handler share a single
 * completed flag. Whichever of completion or cancel comes first sets it; after that, further
 * progress is ignored and a second cancel does nothing. Cancel only closes the window: the session
 * call comes from CloseWindowCommand, which also unsubscribes from the session's disconnect.
 */
using Microsoft.Extensions.Logging;
using Prism.Commands;
using Prism.Mvvm;
using EvteTo.Horizon.Client.Controls.Extensions;
using EvteTo.Horizon.Client.Infra;
using EvteTo.Horizon.Client.SDK;

namespace EvteTo.Horizon.Client.Remote.ViewModels
{
    public class FileCopyProgressWindowViewModel : BindableBase
    {
        private readonly IHorizonSession session;
        private readonly ILogger logger;
        private readonly System.Action<string> onSessionDisconnected;

        /// <summary>
        /// Chooses which session cancel call CancleFileCopy makes.
        /// </summary>
        private FileCopyType progressType;
        private int progress;

        private DelegateCommand cancelCommand;
        private DelegateCommand closeWindowCommand;

        private AttachableBehavior<System.Windows.Window> fileCopyProgressWindow;

        public IAttachableBehavior FileCopyProgressWindow => fileCopyProgressWindow ??= new AttachableBehavior<System.Windows.Window>();

        /// <summary>
        /// Once true, it is never reset in this class.
        /// </summary>
        private bool completed;

        public int Progress
        {
            get { return progress; }
            set
            {
                if (!completed)
                {
                    SetProperty(ref progress, value);

                    // Tests the stored field, so completion is detected only when it equals
                    // RangeMax exactly. For example, 99 keeps the window open, 100 closes it, and
                    // any later value is dropped.
                    if (progress == ProgressRange.RangeMax)
                    {
                        logger.For().Debug("File copy is completed.");
                        completed = true;
                        var window = FileCopyProgressWindow.GetAssociatedObject<System.Windows.Window>();
                        window?.Close();
                    }
                }
            }
        }

        public void CancleFileCopy()
        {
            if (completed)
                return;

            logger.For().Debug("File copy is cancelled.");
            // Set before the session call, so a repeated close cannot cancel twice.
            completed = true;
            // Any type other than Clipboard cancels a drag-and-drop.
            if (progressType == FileCopyType.Clipboard)
                session.CancelFileCopyPaste();
            else
                session.CancelFileDragDrop();
        }

        public DelegateCommand CancelCommand
        {
            get
            {
                return cancelCommand ??= new DelegateCommand(() => {
                    var window = FileCopyProgressWindow.GetAssociatedObject<System.Windows.Window>();
                    window?.Close();
                });
            }
        }

        public DelegateCommand CloseWindowCommand
        {
            get
            {
                // Also runs after normal completion, where the completed flag makes the cancel a
                // no-op; the closed window no longer needs the session's disconnect.
                return closeWindowCommand ??= new DelegateCommand(() =>
                {
                    session.Disconnected.Handler -= onSessionDisconnected;
                    CancleFileCopy();
                });
            }
        }

        public FileCopyProgressWindowViewModel(IHorizonSession session, ILogger logger, FileCopyType progressType)
        {
            this.session = session;
            this.logger = logger;
            this.progressType = progressType;

            onSessionDisconnected = (s) => {
                // After completion the window is already closing or closed, so the handler does
                // nothing; it does not set completed itself.
                if (!completed)
                {
                    logger.For().Debug("Close file copy progress window due to session is disconnected.");
                    var window = FileCopyProgressWindow.GetAssociatedObject<System.Windows.Window>();
                    window?.Close();
                }
            };
            this.session.Disconnected.Handler += onSessionDisconnected;
        }
    }
}
