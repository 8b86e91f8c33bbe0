/*
 * Code-behind for a UserControl defined in XAML; the constructor only loads its markup.
 */
using System.Windows.Controls;

namespace EvteTo.Horizon.Client.Remote.Views
{
    /// <summary>
    /// RemoteCommandBar.xaml の相互作用ロジック
    /// </summary>
    public partial class RemoteCommandBar : UserControl
    {
        public RemoteCommandBar()
        {
            InitializeComponent();
        }
    }
}
