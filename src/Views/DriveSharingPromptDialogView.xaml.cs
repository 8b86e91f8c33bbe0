/*
 * Code-behind for a ModernWindow whose content and bindings live in its XAML; the constructor only
 * loads that markup.
 */
using System.Windows;
using EvteTo.Horizon.Client.Controls;

namespace EvteTo.Horizon.Client.Remote.Views
{
    /// <summary>
    /// DriveSharingPromptDialogView.xaml の相互作用ロジック
    /// </summary>
    public partial class DriveSharingPromptDialogView : ModernWindow
    {
        public DriveSharingPromptDialogView()
        {
            InitializeComponent();
        }
    }
}
