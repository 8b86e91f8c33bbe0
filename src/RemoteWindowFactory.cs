/*
 * Builds one remote session window per call. It hands the shared application services it got
 * through its constructor to a new RemoteWindowViewModel, along with the per-session objects. It
 * then links the view model, a WPF RemoteWindow and a HorizonRemoteHost to each other in both
 * directions. It asks the host to create itself on the window's native handle. The caller gets the
 * view model back as IRemoteWindow, or null when host creation fails.
 */
using Microsoft.Extensions.Localization;
using Prism.Events;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Controls.Extensions;
using EvteTo.Horizon.Client.Remote.ViewModels;
using EvteTo.Horizon.Client.Remote.Views;
using EvteTo.Horizon.Client.SDK;
using EvteTo.Horizon.Client.UI.Contracts;

namespace EvteTo.Horizon.Client.Remote
{
    public class RemoteWindowFactory : IRemoteWindowFactory
    {
        /// <summary>
        /// Shared services held for the factory's lifetime; every window created by this instance
        /// gets the same service objects.
        /// </summary>
        private readonly IApplication app;
        private readonly IStringLocalizer localizer;
        private readonly IApplicationResources applicationResources;
        private readonly IApplicationCommands applicationCommands;
        private readonly IApplicationService applicationService;
        private readonly IEventAggregator eventAggregator;
        private readonly IMonitorService monitorService;
        private readonly INotificationService notificationService;
        private readonly IContentDialogService contentDialogService;
        private readonly IServerSettingsViewService serverSettingsViewService;
        private readonly IAboutViewService aboutViewService;
        private readonly IServerService serverService;
        private readonly IHotKeyService hotKeyService;
        private readonly IKeyboardService keyboardService;
        private readonly ILauncherService launcherService;
        private readonly IInfoBarService infobarService;

        /// <summary>
        /// Only stores its arguments; none of them is checked for null here, so a missing service
        /// shows up later inside the view model.
        /// </summary>
        public RemoteWindowFactory(
            IApplication app,
            IServerService serverService,
            IAboutViewService aboutViewService,
            IApplicationCommands applicationCommands,
            IApplicationService applicationService,
            IApplicationResources applicationResources,
            IContentDialogService contentDialogService,
            IEventAggregator eventAggregator,
            IHotKeyService hotKeyService,
            IMonitorService monitorService,
            INotificationService notificationService,
            IStringLocalizer localizer,
            IServerSettingsViewService serverSettingsViewService,            
            IKeyboardService keyboardService,
            ILauncherService launcherService,
            IInfoBarService infobarService)
        {
            this.app = app;
            this.applicationCommands = applicationCommands;
            this.applicationService = applicationService;
            this.applicationResources = applicationResources;
            this.contentDialogService = contentDialogService;
            this.eventAggregator = eventAggregator;
            this.localizer = localizer;
            this.monitorService = monitorService;
            this.notificationService = notificationService;
            this.serverService = serverService;
            this.serverSettingsViewService = serverSettingsViewService;
            this.aboutViewService = aboutViewService;
            this.hotKeyService = hotKeyService;
            this.keyboardService = keyboardService;
            this.launcherService = launcherService;
            this.infobarService = infobarService;
        }
        /// <summary>
        /// Only the two session arguments differ between calls; everything else comes from the
        /// factory's fields.
        /// </summary>
        public IRemoteWindow CreateRemoteWindow(ISession session, IHorizonSession hzSession)
        {
            var vm = new RemoteWindowViewModel(
                     app,
                     session,
                     hzSession,
                     eventAggregator,
                     localizer,
                     applicationResources,
                     applicationCommands,
                     applicationService,
                     monitorService,
                     notificationService,
                     contentDialogService,
                     serverSettingsViewService,
                     serverService,
                     aboutViewService,
                     hotKeyService,
                     keyboardService,
                     launcherService,
                     infobarService);
            // With Manual startup location WPF places the window at its Left and Top values
            // instead of centring it.
            var view = new RemoteWindow
            {
                DataContext = vm,
                WindowStartupLocation = System.Windows.WindowStartupLocation.Manual
            };
            // Back reference so the view model can reach its window; the view already points at
            // the view model through DataContext.
            vm.RemoteWindow = view;

            // The host is built for the Horizon session and stretches to fill the space it is
            // placed in.
            var remoteHost = new HorizonRemoteHost(hzSession)
            {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                VerticalAlignment = System.Windows.VerticalAlignment.Stretch,
            };
            vm.RemoteHost = remoteHost;

            // EnsureHandle creates the Win32 window handle without showing the window, so the host
            // has a parent handle before anything becomes visible.
            if (!remoteHost.Create(view.EnsureHandle()))
            {
                // On failure the view model and window built above are returned to nobody and
                // never shown.
                return null;
            }
            return vm;
        }
    }
}
