using System.Windows.Controls;
using EvteTo.Horizon.Client.Controls;
using EvteTo.Horizon.Client.Remote.ViewModels;

namespace EvteTo.Horizon.Client.Remote.Views
{
    public partial class ScreenCapturePromptDialogView : ModernWindow
    {
        /// <summary>
        /// Data context is set by the code that creates this view.
        /// </summary>
        public ScreenCapturePromptDialogView()
        {
            this.InitializeComponent();
        }
    }
}
