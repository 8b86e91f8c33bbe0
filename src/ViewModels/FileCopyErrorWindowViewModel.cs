using Microsoft.Extensions.Localization;
using Prism.Commands;
using Prism.Mvvm;
using EvteTo.Horizon.Client.Controls.Extensions;
using EvteTo.Horizon.Client.SDK;

namespace EvteTo.Horizon.Client.Remote.ViewModels
{
    /// <summary>
    /// Shows the copy or drag error and closes itself on disconnect.
    /// </summary>
    public class FileCopyErrorWindowViewModel : BindableBase
    {
        private IAttachableBehavior fileCopyErrorWindow;
        public IAttachableBehavior FileCopyErrorWindow => fileCopyErrorWindow ??= new AttachableBehavior<System.Windows.Window>();

        private DelegateCommand closeCommand;
        public DelegateCommand CloseCommand
        {
            get
            {
                return closeCommand ??= new DelegateCommand(() =>
                {
                    var window = FileCopyErrorWindow.GetAssociatedObject<System.Windows.Window>();
                    window?.Close();
                });
            }
        }

        private FileCopyType type;
        private IStringLocalizer localizer;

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

            // Handler keeps this view model reachable from the session for the session's lifetime.
            hzSession.Disconnected.Handler += (s) => {
                var window = FileCopyErrorWindow.GetAssociatedObject<System.Windows.Window>();
                window?.Close();
            };
        }
    }
}
