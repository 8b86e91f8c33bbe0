using System.Windows.Controls;
using EvteTo.Horizon.Client.Controls;
using EvteTo.Horizon.Client.Remote.ViewModels;

namespace EvteTo.Horizon.Client.Remote.Views
{
    public partial class ScreenCapturePromptDialogView : ModernWindow
    {
        /// <summary>
        /// Data context is the view model created in XAML.
        /// </summary>
        public ScreenCapturePromptDialogView()
        {
            this.InitializeComponent();
        }
    }
}
