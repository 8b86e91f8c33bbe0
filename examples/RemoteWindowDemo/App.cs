// Demo host: starts WPF, builds the client's services and opens the window of one remote session.
using System;
using System.Windows;
using System.Windows.Threading;
using ModernWpf;
using Prism.Events;
using EvteTo.Horizon.Client.Remote;
using EvteTo.Horizon.Client.Remote.ViewModels;
using EvteTo.Horizon.Client.SDK;

namespace RemoteWindowDemo
{
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            var app = new Application { ShutdownMode = ShutdownMode.OnExplicitShutdown };
            app.Resources.MergedDictionaries.Add(new ThemeResources());
            app.Startup += (sender, e) => OpenSession(app);
            app.Run();
        }

        private static void OpenSession(Application app)
        {
            var server = new DemoServer();
            var settingsViewService = new DemoServerSettingsViewService();
            // Created on the UI thread, so UIThread subscribers of the aggregator run on it.
            var factory = new RemoteWindowFactory(
                new DemoApplication(),
                new DemoServerService(server),
                new DemoAboutViewService(),
                new DemoApplicationCommands(),
                new DemoApplicationService(),
                new DemoApplicationResources(),
                new DemoContentDialogService(),
                new EventAggregator(),
                new DemoHotKeyService(),
                new DemoMonitorService(),
                new DemoNotificationService(),
                new DemoStringLocalizer(),
                settingsViewService,
                new DemoKeyboardService(),
                new DemoLauncherService(),
                new DemoInfoBarService());

            var hzSession = new HorizonSession
            {
                Id = "demo",
                Name = "Demo desktop",
                IsDesktop = true,
                InitialViewSize = new HorizonSize(1280, 720)
            };
            var session = new DemoSession(hzSession.Id, hzSession.Name, server);

            settingsViewService.RemoteWindow = factory.CreateRemoteWindow(session, hzSession) as RemoteWindowViewModel;
            if (settingsViewService.RemoteWindow == null)
            {
                MessageBox.Show("The remote host could not attach to the window.", "Remote window demo");
                app.Shutdown();
                return;
            }

            // The window closes itself on Disconnected; the app stops after that, at lower priority.
            hzSession.Disconnected.Handler += error =>
                app.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(app.Shutdown));

            // A desktop window becomes visible, with its command bar, when the session connects.
            hzSession.Connected.Raise(hzSession);
        }
    }
}
