using System.Windows;
using System.Windows.Controls;
using EvteTo.Horizon.Client.Remote.ViewModels.Settings;

namespace EvteTo.Horizon.Client.Remote.Views.Settings
{
    /// <summary>
    /// The session's settings page; DataContext is the window's SessionSettingViewModel.
    /// </summary>
    public partial class SessionSettingView : UserControl
    {
        public SessionSettingView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Devices and drives are enumerated afresh each time the page shows.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (DataContext is SessionSettingViewModel settings)
            {
                settings.LoadingDevicesCommand.Execute();
                settings.LoadingDrivesCommand.Execute();
            }
        }
    }
}
