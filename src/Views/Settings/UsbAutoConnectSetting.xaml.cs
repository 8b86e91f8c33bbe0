using System.Windows;
using ModernWpf.Controls;
using EvteTo.Horizon.Client.Remote.ViewModels;

namespace EvteTo.Horizon.Client.Remote.Views.Settings
{
    public partial class UsbAutoConnectSetting : ContentDialog
    {
        /// <summary>
        /// DataContext is the UsbDeviceViewModel that shows this dialog; title and check boxes bind to it.
        /// </summary>
        public UsbAutoConnectSetting()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Close button only hides the dialog; the view model stays as it is.
        /// </summary>
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Hide();
        }
    }
}
