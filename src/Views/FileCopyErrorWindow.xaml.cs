/*
 * Code-behind for a ModernWindow defined in XAML; its constructor does nothing but load the
 * markup.
 */
using System.Windows;
using EvteTo.Horizon.Client.Controls;

namespace EvteTo.Horizon.Client.Remote.Views
{
    /// <summary>
    /// FileCopyErrorWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class FileCopyErrorWindow : ModernWindow
    {
        public FileCopyErrorWindow()
        {
            InitializeComponent();
        }
    }
}
