/*
 * Code-behind for a ModernWindow whose layout comes from XAML; the constructor only loads that
 * markup.
 */
using System.Windows;
using EvteTo.Horizon.Client.Controls;

namespace EvteTo.Horizon.Client.Remote.Views
{
    /// <summary>
    /// GeolocationSharingPromptWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class GeolocationSharingPromptWindow : ModernWindow
    {
        public GeolocationSharingPromptWindow()
        {
            InitializeComponent();
        }
    }
}
