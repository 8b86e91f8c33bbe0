/*
 * Drives the remote-session window: it hooks the window's lifecycle, Win32 messages, session
 * callbacks and event-aggregator events, and turns each requested desktop layout into a window
 * placement. Assigning RemoteWindow attaches the handlers. On SourceInitialized the message hook
 * is installed and first bounds are computed, and a deferred dispatcher call then applies the
 * layout and hosts RemoteHost. Layout events, display changes and work-area changes all pass
 * through UpdateDesktopLayout and EnterFullscreen, which share SelectedScreens, initialScreens,
 * originLayout and the stored preferences to pick monitors. A close attempt is cancelled and
 * turned into a disconnect confirmation, and the session's disconnect callback is what really
 * closes the window. Feature callbacks open prompt windows that InitializePromptWindow places over
 * the remote window.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using ModernWpf.Controls;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;
using EvteTo.Horizon.Client.Controls;
using EvteTo.Horizon.Client.Controls.Extensions;
using EvteTo.Horizon.Client.Events;
using EvteTo.Horizon.Client.Extensions;
using EvteTo.Horizon.Client.Infra;
using EvteTo.Horizon.Client.Remote.ViewModels.Settings;
using EvteTo.Horizon.Client.Remote.Views;
using EvteTo.Horizon.Client.SDK;
using EvteTo.Horizon.Client.SdkExtensions;
using EvteTo.Horizon.Client.UI.Contracts;
using Windows.Win32;
using Windows.Win32.Foundation;
using Grid = System.Windows.Controls.Grid;
using Panel = System.Windows.Controls.Panel;
using Vector = System.Windows.Vector;
using Window = System.Windows.Window;

namespace EvteTo.Horizon.Client.Remote.ViewModels
{
    /// <summary>
    /// This is the ViewModel for RemoteWindow.xaml view
    /// </summary>
    public partial class RemoteWindowViewModel : BindableBase, IRemoteWindow
    {
        /// <summary>
        /// Standard Win32 values: the WM_SIZE message id, the wParam that WM_SIZE carries when the
        /// window was minimized, and the wParam that WM_SETTINGCHANGE carries when the desktop work
        /// area changed.
        /// </summary>
        private const uint WM_SIZE = 0x0005;
        private const int SIZE_MINIMIZED = 1;
        private const int SPI_SETWORKAREA = 0x002F;

        /// <summary>
        /// Holds the tokens of every event-aggregator subscription made in the constructor.
        /// OnSessionDisconnected disposes and clears them, so layout, switch, minimize, resolution
        /// and DPI events stop reaching this instance once its session ends.
        /// </summary>
        private readonly List<SubscriptionToken> subscriptionTokens = new List<SubscriptionToken>();
        private readonly IApplication app;
        private readonly ISession session;
        private readonly IHorizonSession hzSession;
        private readonly ILogger logger;
        private readonly IPreference preference;
        private readonly IGroupPolicies groupPolicies;
        private readonly IAboutViewService aboutViewService;
        private readonly IServerSettingsViewService serverSettingsViewService;
        private readonly IServerService serverService;
        private readonly IApplicationResources applicationResources;
        private readonly IMonitorService monitorService;
        private readonly ILauncherService launcherService;
        private readonly INotificationService notificationService;
        private readonly IStringLocalizer localizer;
        private readonly IContentDialogService contentDialogService;
        private readonly IHotKeyService hotKeyService;
        private readonly IKeyboardService keyboardService;
        private readonly IInfoBarService infobarService;
        private readonly IApplicationService applicationService;
        private readonly IEventAggregator eventAggregator;
        private RemoteWindow remoteWindow;
        /// <summary>
        /// Holds the last layout passed to UpdateDesktopLayout. It is recorded even when the window
        /// is not ready yet, and EnterFullscreen reads it to decide whether to span all monitors
        /// when the user has selected none.
        /// </summary>
        private DesktopLayout originLayout;
        /// <summary>
        /// The monitors chosen in the selective-monitor flyout. They take first priority in
        /// GetAppliedMonitors and are cleared on every layout change.
        /// </summary>
        private ObservableCollection<IMonitor> selectedScreens;
        /// <summary>
        /// The monitors named by the last UpdateDesktopLayout call, or null when no list was given.
        /// GetAppliedMonitors uses them when the user has selected nothing.
        /// </summary>
        private IList<IMonitor> initialScreens;
        /// <summary>
        /// In multi-monitor full screen these are the monitors the window spans; otherwise null.
        /// The AppliedMonitors getter wraps it with OrEmpty.
        /// </summary>
        private IEnumerable<IMonitor> appliedMonitors;
        /// <summary>
        /// Cancelled when the session connects. ShowAppSignInWindow checks it so that a sign-in
        /// timeout never disconnects a session once cancellation has been requested.
        /// </summary>
        private readonly CancellationTokenSource appSignInToken = new CancellationTokenSource();
        private DelegateCommand minimizeCommand;
        private DelegateCommand fullscreenCommand;
        private DelegateCommand<SplitButton> fullscreenApplyCommand;
        private DelegateCommand<SplitButton> fullscreenResetCommand;
        private DelegateCommand selectiveMonitorsChangedCommand;
        private string monitorSelectionErrorMessage;
        private string disconnectDesktopPromptText;
        private string disconnectAppPromptText;
        private bool signInWindowMode;
        private bool screenCaptureUIEnabled = true;
        private string title;
        private bool isCommandbarFlyoutOpen;
        /// <summary>
        /// Set while the disconnect confirmation is showing so a second close attempt does not open
        /// another dialog. OnSessionDisconnected also sets it while it closes the window itself.
        /// </summary>
        private bool isClosing;
        /// <summary>
        /// Mirrors the session's GrabStateChanged callback. The Tab handler leaves keys alone while
        /// the remote session holds input.
        /// </summary>
        private bool grabbed;
        private SessionSettingViewModel settings;
        private DelegateCommand disconnectCommand;
        private DelegateCommand logoffCommand;
        private DelegateCommand resetCommand;
        private DelegateCommand restartCommand;
        private DelegateCommand sendCADCommand;
        private DelegateCommand bluetoothCommand;
        private DelegateCommand sendScreenCaptureCommand;
        private DelegateCommand settingsCommand;
        private DelegateCommand aboutCommand;
        private DelegateCommand tabletModeKeyboardCommand;
        private DelegateCommand switchToOtherDesktopCommand;
        private FileCopyProgressWindow progressView;
        private FileCopyProgressWindowViewModel progressViewModel;
        /// <summary>
        /// Static, so it is shared by every window in the process. After any instance handles a
        /// folder-redirection-ready event, no instance shows the drive sharing prompt again.
        /// </summary>
        private static bool showCDRPromptDialog = true;
        private DriveSharingPromptDialogViewModel driveSharingPromptDialogViewModel;
        private DriveSharingPromptDialogView driveSharingPromptDialogView;
        private ScreenCapturePromptDialogViewModel screenCapturePromptDialogViewModel;
        private ScreenCapturePromptDialogView screenCapturePromptDialogView;
        private TimeSpan remainingTime;
        /// <summary>
        /// Counts down RemainingTime once per second while a desktop session reconnects. It is
        /// stopped and dropped when the session reconnects.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer reconnectingTimer;
        /// <summary>
        /// Holds back the sign-in window for one second after a show request. A hide request that
        /// arrives before the tick cancels the show.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer appSignInWindowDelayShowTimer;
        /// <summary>
        /// Kept so ShowContentDialogAsync can close them and the Settings and About commands can
        /// reactivate an open instance instead of creating a second one.
        /// </summary>
        private IDialogWindowEx aboutDialog;
        private IDialogWindowEx settingsDialog;

        /// <summary>
        /// Falls back to this instance's hash code, as text, when there is no session or the
        /// session has no id.
        /// </summary>
        public string Id => hzSession?.Id ?? this.GetHashCode().ToString();

        /// <summary>
        /// Outside sign-in mode the getter ignores the stored value and returns the session name.
        /// The setter therefore only changes what is displayed while SignInWindowMode is true.
        /// </summary>
        public string Title
        {
            get => SignInWindowMode ? title : hzSession.Name;
            set => SetProperty(ref title, value);
        }

        /// <summary>
        /// Built once from the session's LogoffAfterDisconnectMins on first read and cached. Later
        /// changes to that setting do not alter the prompt text.
        /// </summary>
        public string DisconnectDesktopPromptText
        {
            get
            {
                return disconnectDesktopPromptText ??
                       (disconnectDesktopPromptText =
                           session.LogoffAfterDisconnectMins.GetDisconnectPrompt(localizer, false));
            }
        }

        /// <summary>
        /// Cached after first use: a localized format string filled with the localized "application
        /// session" text.
        /// </summary>
        public string DisconnectAppPromptText
        {
            get
            {
                return disconnectAppPromptText ??
                       (disconnectAppPromptText = string.Format(localizer["DisconnectFromSession.Format"],
                           localizer["ApplicationSession.Text"]));
            }
        }

        /// <summary>
        /// Each non-null assignment runs InitializeRemoteWindow and attaches the window handlers
        /// again. Assigning null only clears the field.
        /// </summary>
        public RemoteWindow RemoteWindow
        {
            get => remoteWindow;
            set
            {
                remoteWindow = value;
                if (remoteWindow != null)
                {
                    InitializeRemoteWindow();
                }
            }
        }

        public HorizonRemoteHost RemoteHost { get; set; }

        public RemoteShadeBar ShadeBar { get; private set; }

        /// <summary>
        /// Reads and writes go straight to the window, so reading this before RemoteWindow is
        /// assigned dereferences null.
        /// </summary>
        public Visibility Visibility
        {
            get => RemoteWindow.Visibility;
            set => RemoteWindow.SafeSetVisibility(value);
        }

        /// <summary>
        /// RemoteCommandBarVisible depends on this value, so its change notification is raised here
        /// as well.
        /// </summary>
        public bool SignInWindowMode
        {
            get => signInWindowMode;
            private set
            {
                SetProperty(ref signInWindowMode, value);
                RaisePropertyChanged(nameof(RemoteCommandBarVisible));
            }
        }

        /// <summary>
        /// The command bar is hidden in full screen, where the shade bar is the only one
        /// ShowShadeBar allows, and during app sign-in.
        /// </summary>
        public bool RemoteCommandBarVisible => !IsFullscreen && !SignInWindowMode;

        /// <summary>
        /// The state lives on the session object. The setter raises notifications on every
        /// assignment, even when the value does not change, and also refreshes
        /// RemoteCommandBarVisible.
        /// </summary>
        public bool IsFullscreen
        {
            get => hzSession.IsFullscreen;
            set
            {
                logger.For().Debug("IsFullscreen is changing to {Fullscreen}", value);
                hzSession.IsFullscreen = value;
                RaisePropertyChanged(nameof(IsFullscreen));
                RaisePropertyChanged(nameof(RemoteCommandBarVisible));
            }
        }

        /// <summary>
        /// Unlike IsFullscreen, notification is raised only when the value really changes. The
        /// debug log is written every time.
        /// </summary>
        public bool IsMultimon
        {
            get => hzSession.IsMultimon;
            set
            {
                logger.For().Debug("IsMultimon is changed to {Multimon}.", value);
                if (hzSession.IsMultimon != value)
                {
                    hzSession.IsMultimon = value;
                    RaisePropertyChanged(nameof(IsMultimon));
                }
            }
        }

        /// <summary>
        /// Created lazily so bindings and callers never see null. The setter replaces the whole
        /// collection.
        /// </summary>
        public ObservableCollection<IMonitor> SelectedScreens
        {
            get => selectedScreens ?? (selectedScreens = new ObservableCollection<IMonitor>());
            set => SetProperty(ref selectedScreens, value);
        }

        public IEnumerable<IMonitor> AppliedMonitors
        {
            get => appliedMonitors.OrEmpty();
            set => SetProperty(ref appliedMonitors, value);
        }

        public IList<IMonitor> Screens => monitorService.AllMonitors;

        /// <summary>
        /// A configured EnableShade policy wins. With no policy, the shade bar is allowed unless
        /// the application runs unattended. For example, policy null and Unattended false gives
        /// true.
        /// </summary>
        public bool CanShowShadeBar => groupPolicies.EnableShade ?? !app.Unattended;

        /// <summary>
        /// Application sessions get no overflow menu. Desktop sessions let the control decide.
        /// </summary>
        public CommandBarOverflowButtonVisibility OverflowButtonVisibility =>
            IsApplication ? CommandBarOverflowButtonVisibility.Collapsed : CommandBarOverflowButtonVisibility.Auto;

        /// <summary>
        /// Exactly one of the plain full-screen button and the selective-monitor split button can
        /// be visible for a desktop: the first on a one-monitor system, the second with two or
        /// more. Neither is visible for applications.
        /// </summary>
        public bool IsFullscreenVisible => !IsApplication && monitorService.AllMonitors.Length == 1;

        public bool IsSelectiveMonitorVisible => !IsApplication && monitorService.AllMonitors.Length > 1;

        // Do NOT directly use me, use AppliedMonitors
        public IList<int> PreferenceSelectedMonitors => IsApplication
            ? preference.AppSelectedMonitors
            : session.Preference.SelectedMonitors;

        public bool TabletMode => groupPolicies.TabletMode;

        /// <summary>
        /// Combines WPF focus with native focus. The second check catches keyboard focus held by a
        /// native child window of the remote host's HWND, which is also what GetInfoBarHostWindow
        /// relies on.
        /// </summary>
        private bool IsKeyboardFocusWithinRemoteHost()
        {
            // Return true if RemoteHost or any child element has keyboard focus.
            if (RemoteHost?.IsKeyboardFocused == true || RemoteHost?.IsKeyboardFocusWithin == true)
            {
                return true;
            }

            // Check if the focused window is a child window of the remote host.
            var hwnd = PInvoke.GetFocus();
            return PInvoke.IsChild((HWND)RemoteHost.Handle, hwnd);
        }

        /// <summary>
        /// Called from the RemoteWindow setter. It applies the AlwaysOnTop policy and zeroes the
        /// size, since the real bounds are set only in OnRemoteWindowInitialized.
        /// </summary>
        private void InitializeRemoteWindow()
        {
            if (true == groupPolicies.AlwaysOnTop)
            {
                RemoteWindow.Topmost = true;
            }

            RemoteWindow.Width = 0;
            RemoteWindow.Height = 0;

            RemoteWindow.SourceInitialized += OnRemoteWindowInitialized;
            RemoteWindow.Loaded += OnRemoteWindowLoaded;
            // Registered before the confirmation handler, and Closing handlers run in subscription
            // order. The current monitor is therefore saved on every close attempt, even one the
            // confirmation then cancels.
            RemoteWindow.Closing += (_, __) => SaveLastMonitorIndex();
            RemoteWindow.Closing += OnConfirmDisconnection;
            RemoteWindow.Closed += OnRemoteWindowClosed;
        }

        /// <summary>
        /// Hook added to the window's HwndSource. It never sets handled and always returns zero, so
        /// every message still reaches normal processing after being observed here.
        /// </summary>
        private nint WindowProc(nint hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch ((uint)msg)
            {
                case WM_SIZE:
                    // When the window is minimized but still visible and not active, it is made
                    // the active window again through SetActiveWindow.
                    if (wParam.ToInt32() == SIZE_MINIMIZED)
                    {
                        if (RemoteWindow?.IsVisible == true && !RemoteWindow.IsActive)
                        {
                            PInvoke.SetActiveWindow(new HWND(RemoteWindow.Handle()));
                        }
                    }

                    break;
                // Note the argument order: OnSettingChange takes lParam first.
                case PInvoke.WM_SETTINGCHANGE:
                    OnSettingChange(lParam, wParam);
                    break;
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Runs once the HWND exists, which AddHook needs. Custom and Smallest layouts size the
        /// window from the session's initial view size on the last-used monitor, treated as device
        /// pixels, and leave placing it to the deferred UpdateDesktopLayout. Other layouts get
        /// default bounds right away and store them as WindowedBounds, the placement used when
        /// leaving maximized or full screen.
        /// </summary>
        private void OnRemoteWindowInitialized(object sender, EventArgs e)
        {
            logger.For().Debug("The remote window has been initialized.");

            HwndSource.FromHwnd(RemoteWindow.Handle()).AddHook(WindowProc);

            monitorService.DisplayChanged += OnDisplaySettingsChanged;

            var layout = session.DesktopLayout;
            Rect windowBounds;
            if (layout == DesktopLayout.Custom || layout == DesktopLayout.Smallest)
            {
                windowBounds = CalcWindowedBounds(hzSession.InitialViewSize.ToSize(), GetLastMonitor(), false);
            }
            else
            {
                windowBounds = CalcDefaultBounds();
                RemoteWindow.WindowedBounds = windowBounds;
                RemoteWindow.SetWindowPos(windowBounds);
            }

            // On activation the session is told it is active, and with the AutomaticInputFocus
            // policy an input grab is requested after a 300 ms delay.
            RemoteWindow.Activated += (_, __) =>
            {
                logger.For().Trace("The remote window is activated.");

                hzSession?.SetActivated(true);
                if (true == groupPolicies.AutomaticInputFocus)
                {
                    logger.For().Trace("Requesting grab with 300ms delay.");
                    session?.RequestGrab(300);
                }
            };

            RemoteWindow.Deactivated += (_, __) =>
            {
                logger.For().Trace("The remote window is deactivated.");

                hzSession?.SetActivated(false);
            };

            hzSession.GrabStateChanged.Handler += (bool grabbed) => { this.grabbed = grabbed; };

            // Tab with the shade bar visible, input not grabbed by the remote session and focus in
            // the host or window moves focus into the shade bar. Shift+Tab lands on its last
            // element and Tab on its first. The move is deferred to the dispatcher, and the key
            // event is not marked handled.
            RemoteWindow.PreviewKeyDown += (s, o) =>
            {
                if (o.Key != Key.Tab)
                    return;
                if (grabbed)
                    return;
                if (ShadeBar?.IsVisible != true)
                    return;
                if (!IsKeyboardFocusWithinRemoteHost() && !RemoteWindow.IsKeyboardFocused) return;

                // The remote host or the remote window has keyboard focus.
                // We set its input focus to the button of the shade bar.
                SafeDispatcher.BeginInvoke(RemoteWindow, () =>
                {
                    if (ShadeBar?.IsVisible != true || !ShadeBar.Focus())
                        return;

                    if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                        ShadeBar.MoveFocus(new TraversalRequest(FocusNavigationDirection.Last));
                    else
                        ShadeBar.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
                });
            };

            // Shows or hides the shade bar with the window. ShowShadeBar still refuses to show it
            // outside full screen or against policy.
            RemoteWindow.IsVisibleChanged += (_, r) =>
            {
                logger.For().Debug("The remote window visiblity is changed to {Visibility}.", r.NewValue);
                if (r.NewValue is bool visible)
                {
                    ShowShadeBar(visible);
                }
            };

            // Deferred until after initialization completes. The disposal check covers a window
            // closed before the dispatcher gets here. The session's monitor list becomes
            // initialScreens, and RemoteHost is attached only if it is not already the child.
            SafeDispatcher.BeginInvoke(RemoteWindow, () =>
            {
                if (RemoteWindow.IsDisposed())
                {
                    logger.For().Debug("The remote window has been disposed.");
                    return;
                }

                UpdateDesktopLayout(layout, windowBounds, hzSession.Monitors);
                if (RemoteWindow.RemoteHost.Child != RemoteHost)
                {
                    RemoteWindow.RemoteHost.Child = RemoteHost;
                }
            });
        }

        /// <summary>
        /// Desktop windows cannot be resized below the smallest supported desktop size. Application
        /// windows get no minimum.
        /// </summary>
        private void OnRemoteWindowLoaded(object sender, RoutedEventArgs e)
        {
            logger.For().Debug("The remote window has been loaded.");
            if (!IsApplication)
            {
                RemoteWindow.MinWidth = DesktopSize.Smallest.Width;
                RemoteWindow.MinHeight = DesktopSize.Smallest.Height;
            }
        }

        /// <summary>
        /// Multi-monitor mode applies when the user has selected screens or the layout in effect is
        /// FullScreenAllMonitors. The window then covers the union of the applied monitors' bounds:
        /// for example (0,0,1920,1080) and (1920,0,1280,1024) give (0,0,3200,1080). Otherwise it
        /// covers the monitor returned by GetMonitorRect. The session is then told about the
        /// display change and the shade bar is offered.
        /// </summary>
        private void EnterFullscreen()
        {
            logger.For().Debug("The remote window is going to enter fullscreen.");

            IsMultimon = SelectedScreens.Any() || originLayout == DesktopLayout.FullScreenAllMonitors;
            if (IsMultimon)
            {
                AppliedMonitors = GetAppliedMonitors();

                RemoteWindow.FullscreenBounds = AppliedMonitors.Select(m => m.Bounds).Aggregate(
                    (Rect result, Rect rect) => Rect.Union(result, rect));
            }
            else
            {
                AppliedMonitors = null;
                RemoteWindow.FullscreenBounds = RemoteWindow.GetMonitorRect();
            }

            IsFullscreen = true;
            RemoteWindow.IsFullscreen = true;
            hzSession?.DisplayChanged();
            ShowShadeBar(true);
        }

        /// <summary>
        /// The view-model flags are reset even when the window no longer exists. Window-level state
        /// changes only for a live window.
        /// </summary>
        private void ExitFullscreen()
        {
            logger.For().Debug("The remote window is going to exit fullscreen.");

            IsMultimon = false;
            IsFullscreen = false;
            if (RemoteWindow?.IsWindow() != true)
            {
                return;
            }

            ShowShadeBar(false);
            AppliedMonitors = null;
            RemoteWindow.IsFullscreen = false;
        }

        /// <summary>
        /// Desktops reuse the saved LastMonitorIndex. Application sessions prefer the first
        /// preferred app monitor when that list is non-empty. The index is resolved through
        /// AtOrPrimary.
        /// </summary>
        private IMonitor GetLastMonitor()
        {
            var lastIndex = session.Preference.LastMonitorIndex;
            if (session.IsApplication && PreferenceSelectedMonitors.Count > 0)
                lastIndex = PreferenceSelectedMonitors[0];
            return monitorService.AtOrPrimary(lastIndex);
        }

        /// <summary>
        /// Saves nothing for a null monitor, for application sessions or while in full screen. The
        /// preference is written and logged only when the index actually changes.
        /// </summary>
        private void SetLastMonitor(IMonitor monitor)
        {
            if (monitor == null) return;
            if (session?.IsApplication == true)
            {
                return;
            }

            if (IsFullscreen)
            {
                return;
            }

            if (session.Preference.LastMonitorIndex != monitor.Index)
            {
                session.Preference.LastMonitorIndex = monitor.Index;
                logger.For().Info("The last monitor index is changed to {LastMonitorIndex}", session.Preference.LastMonitorIndex);
            }
        }
        
        /// <summary>
        /// Records the monitor the window is on, under the same rules as SetLastMonitor.
        /// </summary>
        private void SaveLastMonitorIndex()
        {
            SetLastMonitor(monitorService.GetMonitor(RemoteWindow.Handle()));
        }

        /// <summary>
        /// Records originLayout before checking the window, so the choice survives even if it
        /// cannot be applied yet. It clears the user's screen selection, rebuilds initialScreens
        /// and restores a minimized window before choosing a branch by layout. Finally it activates
        /// the window if visible.
        /// </summary>
        private void UpdateDesktopLayout(DesktopLayout layout, Rect windowBounds, IList<int> monitors = null)
        {
            logger.For().Info("The desktop layout is changing to {DesktopLayout}: {Bounds}, ({Monitors}).", layout,
                windowBounds, string.Join(",", monitors.OrEmpty()));

            originLayout = layout;
            if (RemoteWindow?.IsInitialized != true || RemoteWindow.IsDisposed())
            {
                return;
            }

            SelectedScreens.Clear();
            // The filter keeps the order of AllMonitors and drops unknown indices. For example,
            // monitors [2,0] on a system with 0, 1 and 2 give [monitor 0, monitor 2].
            initialScreens = monitors == null
                ? null
                : monitorService.AllMonitors.Where(s => monitors.Any(m => m == s.Index)).ToList();

            if (RemoteWindow.WindowState == WindowState.Minimized)
            {
                RemoteWindow.RestoreWindow();
            }

            if (layout == DesktopLayout.Custom || layout == DesktopLayout.Smallest)
            {
                // Leaving full screen returns the window to WindowedState and WindowedBounds, so
                // both are set before ExitFullscreen. A maximized window instead gets its
                // placement set before being restored to normal, and a normal one is simply moved.
                if (IsFullscreen)
                {
                    RemoteWindow.WindowedState = WindowState.Normal;
                    RemoteWindow.WindowedBounds = windowBounds;
                    ExitFullscreen();
                }
                else if (RemoteWindow.WindowState == WindowState.Maximized)
                {
                    RemoteWindow.SetWindowPlacement(windowBounds);
                    RemoteWindow.WindowState = WindowState.Normal;
                }
                else
                {
                    RemoteWindow.SetWindowPos(windowBounds);
                }
            }
            else if (layout == DesktopLayout.Maximized)
            {
                if (IsFullscreen)
                {
                    // From full screen, the windowed state becomes Maximized so that exiting full
                    // screen lands maximized.
                    RemoteWindow.WindowedState = WindowState.Maximized;
                    ExitFullscreen();
                }
                else
                {
                    RemoteWindow.WindowState = WindowState.Maximized;
                }
            }
            else if (layout == DesktopLayout.FullScreenOneMonitor)
            {
                // EnterFullscreen recomputes IsMultimon. Since SelectedScreens was just cleared
                // and originLayout is FullScreenOneMonitor, it computes false and uses the monitor
                // under the window.
                IsMultimon = false;
                EnterFullscreen();
            }
            else
            {
                // Covers FullScreenAllMonitors and any other layout value. Multi-monitor survives
                // inside EnterFullscreen only when originLayout is FullScreenAllMonitors.
                IsMultimon = true;
                EnterFullscreen();
            }

            if (RemoteWindow.IsVisible)
            {
                RemoteWindow.SetActive();
            }
        }

        /// <summary>
        /// Picks monitor indices by priority: the user's selection, then initialScreens, then the
        /// preference list. It drops indices ValidateMonitors rejects, stores the result on the
        /// session, and falls back to every monitor when nothing valid remains.
        /// </summary>
        private IEnumerable<IMonitor> GetAppliedMonitors()
        {
            var selectedMonitorIndexs = SelectedScreens.Select(m => m.Index);

            if (selectedMonitorIndexs.Any())
            {
                logger.For()
                    .Trace("The user selected monitors ({Monitors}).", string.Join(",", selectedMonitorIndexs));
            }
            else if (initialScreens?.Any() == true)
            {
                selectedMonitorIndexs = initialScreens.Select(m => m.Index);
                logger.For().Trace("The session initial monitors ({Monitors}).",
                    string.Join(", ", selectedMonitorIndexs));
            }
            else
            {
                selectedMonitorIndexs = PreferenceSelectedMonitors;
                logger.For().Trace("The user preferred monitors ({Monitors}).",
                    string.Join(", ", selectedMonitorIndexs));
            }

            // Filter out the unavailable monitors
            selectedMonitorIndexs = monitorService.ValidateMonitors(selectedMonitorIndexs.ToList());
            hzSession.Monitors = selectedMonitorIndexs.ToList();
            logger.For().Debug("The avaliable monitors ({Monitors}).", string.Join(", ", selectedMonitorIndexs));

            // When built from indices the result is a lazy Select, so each enumeration of
            // AppliedMonitors calls monitorService.At again.
            var appliedMonitors = selectedMonitorIndexs.Any()
                ? selectedMonitorIndexs.Select(i => monitorService.At(i))
                : monitorService.AllMonitors;
            logger.For().Info("The applied monitors ({Monitors}).", string.Join(", ", appliedMonitors.Select(m => m.Bounds)));

            return appliedMonitors;
        }

        /// <summary>
        /// Default windowed bounds: the last monitor's full Bounds, not its WorkingArea, passed
        /// through CenterScale with 0.75 on both axes.
        /// </summary>
        private Rect CalcDefaultBounds()
        {
            var workingArea = GetLastMonitor().Bounds;

            workingArea.CenterScale(0.75d, 0.75d);
            return workingArea;
        }
        
        /// <summary>
        /// Window bounds that hold a remote area of the given size. The frame is title bar height,
        /// plus twice the resize-border width horizontally and border height plus one vertically,
        /// both multiplied by monitor.Scale, plus the command bar height. The remote size is
        /// converted from logical units when requested. Each dimension is clamped to the working
        /// area and the rectangle is centred in it. For example, a remote size of 1280x720 device
        /// pixels with title bar 32, toolbar 40, border 4x4 and Scale 1.5 gives frame 12 by 79.5,
        /// so the size is 1292 by about 800.
        /// </summary>
        internal Rect CalcWindowedBounds(Size remoteSize, IMonitor monitor, bool logicalSizeForRemote = true, bool withTitlebar = true, bool withResizeBorder = true, bool withToolbar = true)
        {
            var toolbarHeight = monitorService.GetWindowCommandBarHeightForMonitor(monitor.Index);
            var titlebarHeight = monitorService.GetWindowTitleBarHeightForMonitor(monitor.Index);

            var frame = withTitlebar ? new Vector(0, titlebarHeight) : new Vector();
            if (withResizeBorder)
            {
                var resizeBorder = ModernChromeWindow.LogicalResizeBorder;
                frame.X += 2 * resizeBorder.Width * monitor.Scale;
                frame.Y += (resizeBorder.Height + 1) * monitor.Scale;
            }

            if (withToolbar)
            {
                frame.Y +=  toolbarHeight;
            }

            if (logicalSizeForRemote)
            {
                remoteSize = DpiAwareness.LogicalToDeviceUnits(remoteSize, monitor.DpiScale);
            }

            var size = (Vector)remoteSize + frame;
            var maxSize = (Vector)monitor.WorkingArea.Size;

            // Clamping keeps the window inside the monitor's working area. A custom size larger
            // than the monitor yields a window exactly the working-area size.
            size.X = Math.Min(maxSize.X, size.X.ToInt32());
            size.Y = Math.Min(maxSize.Y, size.Y.ToInt32());

            return monitor.WorkingArea.Center(size.X, size.Y);
        }

        public DelegateCommand FullscreenCommand => fullscreenCommand ?? (fullscreenCommand = new DelegateCommand(
            () =>
            {
                if (IsFullscreen)
                {
                    ExitFullscreen();
                }
                else
                {
                    EnterFullscreen();
                }
            }));

        /// <summary>
        /// Hides the split button's flyout and applies the current selection. The command is
        /// enabled only while MonitorSelectionErrorMessage is null or empty, and the message setter
        /// re-evaluates it.
        /// </summary>
        public DelegateCommand<SplitButton> FullscreenApplyCommand => fullscreenApplyCommand ??
                                                                      (fullscreenApplyCommand =
                                                                          new DelegateCommand<SplitButton>(
                                                                              (SplitButton fullscreenButton) =>
                                                                              {
                                                                                  fullscreenButton?.Flyout?.Hide();
                                                                                  EnterFullscreen();
                                                                              }, button =>
                                                                                  string.IsNullOrEmpty(
                                                                                      MonitorSelectionErrorMessage)));

        /// <summary>
        /// Clears the selection. If already in full screen, it re-enters so the window falls back
        /// to initialScreens, the preference list or all monitors. The command is enabled only
        /// while a selection exists, so it re-raises its own can-execute after clearing.
        /// </summary>
        public DelegateCommand<SplitButton> FullscreenResetCommand => fullscreenResetCommand ??
                                                                      (fullscreenResetCommand =
                                                                          new DelegateCommand<SplitButton>(
                                                                              (SplitButton fullscreenButton) =>
                                                                              {
                                                                                  fullscreenButton?.Flyout?.Hide();
                                                                                  SelectedScreens.Clear();
                                                                                  if (IsFullscreen)
                                                                                  {
                                                                                      EnterFullscreen();
                                                                                  }

                                                                                  FullscreenResetCommand
                                                                                      .RaiseCanExecuteChanged();
                                                                              }, button => SelectedScreens?.Any() == true));

        /// <summary>
        /// Any change re-evaluates FullscreenApplyCommand, whose can-execute depends on this
        /// message being empty.
        /// </summary>
        public string MonitorSelectionErrorMessage
        {
            get => monitorSelectionErrorMessage;
            set
            {
                SetProperty(ref monitorSelectionErrorMessage, value);
                FullscreenApplyCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Only the out message from IsValidateMonitors is used; its boolean result is ignored. An
        /// empty message enables Apply and a non-empty one disables it.
        /// </summary>
        public DelegateCommand SelectiveMonitorsChangedCommand =>
            selectiveMonitorsChangedCommand ?? (selectiveMonitorsChangedCommand = new DelegateCommand(() =>
            {
                string message;
                monitorService.IsValidateMonitors(
                    SelectedScreens.Select(s => s.Index).ToList(), out message);
                logger.For().Debug("Selected screens is changed to ({SelectedScreen}): {Error}",
                    string.Join(",", SelectedScreens.Select(s => s.Index)), message);
                this.MonitorSelectionErrorMessage = message;
                FullscreenResetCommand.RaiseCanExecuteChanged();
            }));

        public DelegateCommand MinimizeCommand => minimizeCommand ?? (minimizeCommand = new DelegateCommand(() =>
        {
            logger.For().Info("User clicked minimize button.");
            RemoteWindow.WindowState = WindowState.Minimized;
        }));

        public IApplicationCommands AppCommands { get; private set; }

        private void AddEventHandlers(IHorizonSession session)
        {
            session.Connected.Handler += s => OnSessionConnected();
            session.VisibilityChanged.Handler += OnSessionVisibilityChanged;
            session.Disconnected.Handler += OnSessionDisconnected;
            AddFeatureEventHandlers(session);
        }

        /// <summary>
        /// Keeps the user's monitor selection only if it is still valid for the new display setup,
        /// otherwise empties it. It clears any error, re-raises the monitor-related properties, and
        /// rebuilds SelectedScreens from fresh IMonitor objects by index.
        /// </summary>
        private void OnDisplaySettingsChanged(object sender, EventArgs e)
        {
            var monitors = SelectedScreens.Select(s => s.Index).ToList();
            if (monitors.Any() && !monitorService.IsValidateMonitors(monitors, out _))
            {
                logger.For().Info("The selected screens are reset due to invalid selection: ({SelectedScreens})",
                    string.Join(",", monitors));
                monitors.Clear();
            }

            MonitorSelectionErrorMessage = string.Empty;
            FullscreenResetCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(nameof(Screens));
            RaisePropertyChanged(nameof(IsFullscreenVisible));
            RaisePropertyChanged(nameof(IsSelectiveMonitorVisible));
            RaisePropertyChanged(nameof(SelectedScreens));
            SelectedScreens.Clear();
            SelectedScreens.AddRange(monitors.Select(i => monitorService.At(i)));

            // In full screen, the windowed bounds are recomputed for the new setup and full screen
            // is re-entered so the window spans the current monitor geometry. Activation is queued
            // as a second dispatcher call so it runs after the re-layout.
            if (IsFullscreen && RemoteWindow != null)
            {
                SafeDispatcher.BeginInvoke(RemoteWindow, () =>
                {
                    if (RemoteWindow.IsDisposed())
                    {
                        logger.For().Debug("The remote window has been disposed.");
                        return;
                    }

                    SetLastMonitor(GetLastMonitor());

                    RemoteWindow.WindowedBounds = CalcDefaultBounds();
                    EnterFullscreen();

                    if (RemoteWindow.IsVisible)
                    {
                        SafeDispatcher.BeginInvoke(RemoteWindow, () => 
                            RemoteWindow.SetActive());
                    }
                });
            }
        }

        /// <summary>
        /// Reacts only to SPI_SETWORKAREA. Full screen is re-entered to recompute bounds, and
        /// application sessions are told the work area changed. The work is deferred and skipped if
        /// the window was disposed meanwhile.
        /// </summary>
        private void OnSettingChange(nint lParam, IntPtr wParam)
        {
            logger.For().Info($"Received message WM_SETTINGCHANGE: lParam={lParam}, wParam={wParam}");

            if (wParam.ToInt32() != SPI_SETWORKAREA) return;
            SafeDispatcher.BeginInvoke(RemoteWindow, () =>
            {
                if (RemoteWindow.IsDisposed())
                {
                    logger.For().Debug("The remote window has been disposed.");
                    return;
                }

                if (IsFullscreen)
                {
                    EnterFullscreen();
                }

                if (session.IsApplication)
                {
                    hzSession?.WorkAreaChanged();
                }
            });
        }

        /// <summary>
        /// Every close attempt through this handler is cancelled. e.Cancel must be set before the
        /// first await, because the Closing event reads it when the handler returns there.
        /// Confirming hides the window and disconnects, and OnSessionDisconnected later detaches
        /// this handler and really closes. Cancelling leaves the window open, and isClosing is
        /// reset either way.
        /// </summary>
        private async void OnConfirmDisconnection(object sender, CancelEventArgs e)
        {
            e.Cancel = true;

            if (isClosing)
            {
                logger.For().Trace("The confirmation dialog is already showing.");
                return;
            }

            isClosing = true;

            // Ask the user for confirmation before closing
            logger.For().Info("Show a dialog to confirm if the user wants to disconnect session.");

            var title = hzSession.IsDesktop
                ? localizer.GetString($"DisconnectFromDesktop.Title")
                : localizer.GetString($"DisconnectFromApplication.Title");

            var message = hzSession.IsDesktop
                ? DisconnectDesktopPromptText
                : DisconnectAppPromptText;

            var dialog = contentDialogService.CreateReadableContentDialog(title, message);
            dialog.PrimaryButtonText = localizer.GetString($"OK.Text");
            dialog.SecondaryButtonText = localizer.GetString($"Cancel.Text");
            dialog.DefaultButton = ContentDialogButton.Primary;

            var result = await ShowContentDialogAsync(dialog).ConfigureAwait(true);
            if (result == ContentDialogResult.Primary)
            {
                logger.For().Info("The user has conformed closing remote window.");
                if (RemoteWindow != null)
                {
                    // With a window present, hiding the window and disconnecting happen in the
                    // callback given to contentDialogService.Hide.
                    contentDialogService.Hide(this, () =>
                    {
                        if (RemoteWindow.IsWindow())
                        {
                            logger.For().Info("The remote window is hidden instead of closed.");
                            RemoteWindow.Hide();
                        }

                        hzSession?.Disconnect();
                    });
                }
                else
                {
                    hzSession?.Disconnect();
                }
            }

            isClosing = false;
        }

        /// <summary>
        /// Showing requires a visible window, permission from CanShowShadeBar and full screen. The
        /// bar is created once and reused, pinned for applications and, for desktops, per the
        /// PinTheShade policy, defaulting to pinned. After it is shown the remote window is
        /// reactivated. Hiding keeps the instance.
        /// </summary>
        public void ShowShadeBar(bool show)
        {
            if (show)
            {
                if (RemoteWindow?.IsVisible != true)
                {
                    return;
                }

                if (!CanShowShadeBar)
                {
                    return;
                }

                if (!IsFullscreen)
                {
                    return;
                }

                ShadeBar ??= new RemoteShadeBar(RemoteWindow, monitorService, logger)
                {
                    DataContext = this,
                    IsPinned = !IsApplication ? (groupPolicies.PinTheShade ?? true) : true,
                    Title = hzSession.Name + " Shadebar"
                };

                SafeDispatcher.BeginInvoke(RemoteWindow, () =>
                {
                    ShadeBar?.Show();
                    RemoteWindow.SetActive();
                });
            }
            else
            {
                ShadeBar?.Hide();
            }
        }

        /// <summary>
        /// Closes any About or Settings dialog, then disables session input until the dialog
        /// closes, when input is re-enabled and focus is sent to the shade bar. For a visible
        /// window it restores a minimized state, covers a multi-monitor full-screen window with a
        /// themed background adornment, and requests airspace mitigation. Each is undone in the
        /// dialog's Closing handler.
        /// </summary>
        private Task<ContentDialogResult> ShowContentDialogAsync(ContentDialog dialog)
        {
            aboutDialog?.Close();
            settingsDialog?.Close();

            // Shown detached when the full-screen window spans more than one applied monitor or
            // when the window is not visible. The flag is passed to ShowAsync.
            var detached = IsMultimon && IsFullscreen && AppliedMonitors.Count() > 1 ||
                           RemoteWindow?.IsVisible != true;

            if (RemoteWindow?.IsVisible == true)
            {
                if (RemoteWindow.WindowState == WindowState.Minimized)
                {
                    RemoteWindow.RestoreWindow();
                }

                if (IsMultimon && IsFullscreen)
                {
                    Grid bg = new Grid
                    {
                        HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch
                    };
                    bg.SetResourceReference(Panel.BackgroundProperty, "SystemControlPageBackgroundMediumAltMediumBrush");
                    dialog.Closing += (ContentDialog d, ContentDialogClosingEventArgs __) => RemoteWindow?.HideAdorneredContent();
                    RemoteWindow?.ShowAdorneredContent(bg);
                }

                dialog.Closing += (ContentDialog d, ContentDialogClosingEventArgs __) =>
                    RemoteWindow?.ReleaseAirspaceMitigation();

                RemoteWindow?.RequestAirspaceMitigation();
            }

            dialog.Closing += (ContentDialog d, ContentDialogClosingEventArgs __) =>
            {
                hzSession?.SetSessionEnabled(true);
                if (RemoteWindow != null)
                {
                    SafeDispatcher.BeginInvoke(RemoteWindow, () =>
                    {
                        if (!ShadeBar.IsDisposed())
                        {
                            ShadeBar.Focus();
                        }
                    });
                }
            };

            hzSession?.SetSessionEnabled(false);

            // All Closing handlers are attached before ShowAsync, so cleanup runs however the
            // dialog ends.
            return contentDialogService.ShowAsync(dialog, RemoteWindow, this, detached, false);
        }

        #region Session events

        /// <summary>
        /// Dependencies are stored first, then session callbacks are attached. Application sessions
        /// subscribe only to application display changes. Desktop sessions subscribe to layout,
        /// switch-to, minimize, remote resolution and remote DPI events. Every subscription is
        /// delivered on the UI thread and its token is kept for disposal on disconnect.
        /// </summary>
        public RemoteWindowViewModel(
            IApplication app,
            ISession session,
            IHorizonSession hzSession,
            IEventAggregator eventAggregator,
            IStringLocalizer localizer,
            IApplicationResources applicationResources,
            IApplicationCommands applicationCommands,
            IApplicationService applicationService,
            IMonitorService monitorService,
            INotificationService notificationService,
            IContentDialogService contentDialogService,
            IServerSettingsViewService serverSettingsViewService,
            IServerService serverService,
            IAboutViewService aboutViewService,
            IHotKeyService hotKeyService,
            IKeyboardService keyboardService,
            ILauncherService launcherService,
            IInfoBarService infobarService)
        {
            this.app = app;
            // The logger name includes this instance's hash code, so log lines from several remote
            // windows can be told apart.
            logger = app.GetLogger($"{GetType().Name}:{GetHashCode()}");
            this.groupPolicies = app.Policies;
            this.preference = app.Preference;
            this.session = session;
            this.hzSession = hzSession;
            this.localizer = localizer;
            this.applicationResources = applicationResources;
            this.applicationService = applicationService;
            this.monitorService = monitorService;
            this.notificationService = notificationService;
            this.contentDialogService = contentDialogService;
            this.serverSettingsViewService = serverSettingsViewService;
            this.serverService = serverService;
            this.aboutViewService = aboutViewService;
            this.hotKeyService = hotKeyService;
            this.keyboardService = keyboardService;
            this.launcherService = launcherService;
            this.infobarService = infobarService;
            this.eventAggregator = eventAggregator;
            this.AppCommands = applicationCommands;

            logger.For().Info("Create remote window for {Session}.", hzSession.Id ?? "(unknown)");
            AddEventHandlers(hzSession);

            if (session.IsApplication)
            {
                subscriptionTokens.Add(eventAggregator
                    .GetEvent<ApplicationDisplayChangedEvent>()
                    .Subscribe(OnApplicationDisplayChanged, ThreadOption.UIThread));
            }
            else
            {
                subscriptionTokens.Add(eventAggregator
                    .GetEvent<DesktopLayoutChangedEvent>()
                    .Subscribe(OnDesktopLayoutChanged,
                        ThreadOption.UIThread));

                subscriptionTokens.Add(eventAggregator
                    .GetEvent<SessionSwitchedToEvent>()
                    .Subscribe(OnSwitchingToSession,
                        ThreadOption.UIThread));

                subscriptionTokens.Add(eventAggregator
                    .GetEvent<SessionMinimizeRequestedEvent>()
                    .Subscribe(OnSessionMinimizeRequested,
                        ThreadOption.UIThread));

                subscriptionTokens.Add(eventAggregator
                    .GetEvent<RemoteResolutionChangedEvent>()
                    .Subscribe(OnRemoteResolutionChanged,
                        ThreadOption.UIThread));

                subscriptionTokens.Add(eventAggregator
                    .GetEvent<RemoteDpiScalingChangedEvent>()
                    .Subscribe(OnRemoteDpiScalingChanged,
                        ThreadOption.UIThread));
            }
        }

        /// <summary>
        /// Forwards the flyout state to the shade bar's auto-hide only while the bar is visible. No
        /// change notification is raised.
        /// </summary>
        public bool IsCommandbarFlyoutOpen
        {
            get => isCommandbarFlyoutOpen;
            set
            {
                isCommandbarFlyoutOpen = value;
                if (ShadeBar?.IsVisible == true)
                    ShadeBar?.UpdateAutoHideStatus(value);
            }
        }

        /// <summary>
        /// Acts only for this window's session and only when the window is visible. It restores a
        /// minimized window before bringing it to the foreground.
        /// </summary>
        private void OnSwitchingToSession(ISession session)
        {
            if (session.Id != this.session.Id) return;
            if (RemoteWindow?.Visibility != Visibility.Visible) return;

            if (RemoteWindow.WindowState == WindowState.Minimized)
            {
                RemoteWindow.RestoreWindow();
            }

            RemoteWindow.SetForeground();
        }

        /// <summary>
        /// Minimizes through MinimizeCommand so the same logging and state change apply as for the
        /// button.
        /// </summary>
        private void OnSessionMinimizeRequested(ISession session)
        {
            if (session.Id != this.session.Id) return;
            MinimizeCommand.Execute();
        }

        /// <summary>
        /// Ignores applications and other sessions. In multi-monitor mode the saved monitor is
        /// used; otherwise the monitor under the window is both used and saved. Smallest and Custom
        /// produce a size treated as logical units and converted by CalcWindowedBounds. Other
        /// layouts pass Rect.Empty, which only maximized or full-screen branches receive. No
        /// monitor list is passed, so initialScreens becomes null.
        /// </summary>
        public void OnDesktopLayoutChanged(DesktopLayoutChangedEventArgs args)
        {
            if (args.Entitlement.IsApplication) return;
            if (args.Entitlement.Id != session.Id) return;

            IMonitor monitor = null;
            if (IsMultimon)
            {
                monitor = GetLastMonitor();
            }
            else
            {
                monitor = monitorService.GetMonitor(RemoteWindow.Handle());
                SetLastMonitor(monitor);
            }

            var customSize = Size.Empty;

            if (args.DesktopLayout == DesktopLayout.Smallest)
            {
                customSize = new Size(DesktopSize.Smallest.Width, DesktopSize.Smallest.Height);
            }
            else if (args.DesktopLayout == DesktopLayout.Custom)
            {
                customSize = new Size(args.CustomWidth, args.CustomHeight);
            }

            var desktopBounds = Rect.Empty;
            if (!customSize.IsEmpty)
            {
                desktopBounds = CalcWindowedBounds(customSize, monitor);
            }

            UpdateDesktopLayout(args.DesktopLayout, desktopBounds);
            hzSession?.DisplayChanged();
        }

        /// <summary>
        /// Application display changes always map to all-monitor full screen. The empty bounds are
        /// not used by that branch.
        /// </summary>
        private void OnApplicationDisplayChanged()
        {
            UpdateDesktopLayout(DesktopLayout.FullScreenAllMonitors, Rect.Empty);
            hzSession?.DisplayChanged();
        }

        /// <summary>
        /// Forwarded only for this window's non-collaboration desktop session.
        /// </summary>
        private void OnRemoteResolutionChanged(RemoteResolutionChangedEventArgs args)
        {
            if (args.Entitlement.IsApplication) return;
            if (args.Entitlement.IsCollaboration) return;
            if (args.Entitlement.Id != session.Id) return;

            hzSession?.RemoteResolutionChanged(args.Width, args.Height);
        }

        private void OnRemoteDpiScalingChanged(RemoteDpiScalingChangedEventArgs args)
        {
            if (args.Entitlement.IsApplication) return;
            if (args.Entitlement.IsCollaboration) return;
            if (args.Entitlement.Id != session.Id) return;

            hzSession?.RemoteDpiScalingChanged(args.DPI);
        }

        /// <summary>
        /// Stops listening for display changes and drops the window reference through the field,
        /// not the setter, so nothing is re-initialized. It then disconnects the session if one
        /// exists.
        /// </summary>
        private void OnRemoteWindowClosed(object sender, EventArgs e)
        {
            monitorService.DisplayChanged -= OnDisplaySettingsChanged;
            remoteWindow = null;
            if (hzSession != null)
            {
                hzSession.Disconnect();
                logger.For().Info("The remote window {Title} has been closed.", Title);
            }
            else
            {
                logger.For().Info("The remote window {Title} for has been closed.", Title);
            }
        }

        /// <summary>
        /// Connection cancels the pending sign-in timeout. Desktop windows become visible here and
        /// may get relative mouse from policy. Application windows stay as they are until the
        /// session reports visibility.
        /// </summary>
        private void OnSessionConnected()
        {
            appSignInToken.Cancel();
            if (!session.IsApplication)
            {
                Visibility = Visibility.Visible;
                if (true == groupPolicies.EnableRelativeMouse)
                {
                    session.RelativeMouseEnabled = true;
                }
            }
        }

        /// <summary>
        /// Stops visibility handling and disposes every event-aggregator subscription. It notifies
        /// the user of a non-empty error outside prelaunch mode unless policy suppresses it, then
        /// closes the window without confirmation by detaching the confirmation handler first.
        /// </summary>
        private void OnSessionDisconnected(string error)
        {
            logger.For().Info("The session has been disconnected: {Message}.", error ?? "(empty)");
            hzSession.VisibilityChanged.Handler -= OnSessionVisibilityChanged;

            foreach (var subscriptionToken in subscriptionTokens)
            {
                subscriptionToken.Dispose();
            }

            subscriptionTokens.Clear();

            // Show disconnection message
            if (!session.InPrelaunchMode && !string.IsNullOrEmpty(error))
            {
                if (true == groupPolicies.DisableDisconnectMessages)
                {
                    logger.For().Info("The disconnection message is suppressed by group policy.");
                }
                else
                {
                    LocalizedString promptCaption = hzSession.IsDesktop
                        ? localizer[$"RemoteDesktopDisconnected.Text", hzSession.Name]
                        : localizer[$"RemoteApplicationDisconnected.Text"];
                    notificationService.SendNotification(promptCaption, error);
                }
            }

            RemoteWindow.Closing -= OnConfirmDisconnection;
            isClosing = true;

            // isClosing stays true until the close has run inside the Hide callback, so a
            // concurrent close attempt cannot start the confirmation flow.
            contentDialogService.Hide(this, () =>
            {
                if (!RemoteWindow.IsDisposed())
                {
                    logger.For().Debug("Closing remote window...");
                    RemoteWindow.Close();
                }

                isClosing = false;
            });
        }

        /// <summary>
        /// While the sign-in window is shown, visibility is driven by ShowAppSignInWindow, so
        /// session visibility requests are ignored. Otherwise the change is applied on the
        /// dispatcher, and in full screen the shade bar follows in a further deferred call.
        /// </summary>
        private void OnSessionVisibilityChanged(bool visible)
        {
            if (SignInWindowMode)
            {
                logger.For().Debug("Ignore visibility changing to {Visible} in app sign-in mode.", visible);
                return;
            }

            if (RemoteWindow == null)
            {
                return;
            }

            SafeDispatcher.BeginInvoke(RemoteWindow, () =>
            {
                logger.For().Debug("The visibility of the remote session is changing to {Visible}.", visible);
                Visibility = visible ? Visibility.Visible : Visibility.Hidden;
                if (!RemoteWindow.IsDisposed())
                {
                    if (IsFullscreen && RemoteWindow != null)
                    {
                        SafeDispatcher.BeginInvoke(RemoteWindow, () => { ShowShadeBar(visible); });
                    }
                }
            });
        }

        #endregion

        #region Toolbar properties

        /// <summary>
        /// Sharing prompts are suppressed for non-interactive or unattended runs. The geolocation,
        /// drive sharing and WebRTC handlers check this.
        /// </summary>
        public bool SuppressSharingPrompt => app.NonInteractive || app.Unattended;

        public SessionSettingViewModel Settings => settings ?? (settings =
            new SessionSettingViewModel(groupPolicies, contentDialogService, logger, localizer, session));

        /// <summary>
        /// Reads false when there is no server. The setter saves to the server preference only when
        /// a server exists, but always applies the value to the session.
        /// </summary>
        public bool ShadowSessionFitToViewer
        {
            get => session.Server?.ServerPreference.ShadowSessionFitToViewer ?? false;
            set
            {
                if (session.Server != null)
                {
                    session.Server.ServerPreference.ShadowSessionFitToViewer = value;
                }

                hzSession.SetFitToViewer(value);
                RaisePropertyChanged(nameof(ShadowSessionFitToViewer));
            }
        }

        public bool IsApplication => hzSession.IsApplication;

        public bool IsActivated => hzSession?.IsActivated ?? false;

        public bool CanReset => hzSession.CanReset;

        public bool CanRestart => hzSession.CanRestart;

        /// <summary>
        /// Reactivates a settings window that is still open instead of opening a second one.
        /// </summary>
        public DelegateCommand SettingsCommand => settingsCommand ?? (settingsCommand = new DelegateCommand(() =>
        {
            if (settingsDialog?.IsWindow == true)
            {
                settingsDialog.Activate();
                return;
            }

            settingsDialog = serverSettingsViewService.ShowDialog(serverService?.Current, SettingType.Session, session?.Name);
        }));

        public bool IsCollaboration => hzSession.IsCollaboration;

        public bool CanShowSettings =>
            groupPolicies.HideSettingsInDesktopToolbarMenu != true && !IsCollaboration;

        public DelegateCommand AboutCommand => aboutCommand ?? (aboutCommand = new DelegateCommand(() =>
        {
            if (aboutDialog?.IsWindow == true)
            {
                aboutDialog.Activate();
                return;
            }

            aboutDialog = aboutViewService?.ShowDialog();
        }));

        /// <summary>
        /// After toggling the touch keyboard, an input grab is requested after 300 ms so typing
        /// returns to the remote session.
        /// </summary>
        public DelegateCommand TabletModeKeyboardCommand =>
            tabletModeKeyboardCommand ?? (tabletModeKeyboardCommand =
                new DelegateCommand(() =>
                {
                    keyboardService?.ToggleTouchKeyboard();
                    session.RequestGrab(300);
                }));

        /// <summary>
        /// Closing goes through the Closing handlers, so this still asks for confirmation.
        /// </summary>
        public DelegateCommand DisconnectCommand => disconnectCommand ?? (disconnectCommand = new DelegateCommand(() =>
        {
            logger.For().Info("User clicked 'Close' or 'Disconnect' button.");
            RemoteWindow?.Close();
        }));

        public bool ScreenCaptureVisibility => !IsApplication && hzSession.ScreenCaptureEnabled;

        public bool ScreenCaptureUIEnabled
        {
            get => screenCaptureUIEnabled;
            private set => SetProperty(ref screenCaptureUIEnabled, value);
        }

        /// <summary>
        /// With the prompt suppressed, the UI is disabled and the capture sent at once;
        /// ScreenCaptureFunctionReady enables it again later. Otherwise a prompt window is shown,
        /// and after it closes the UI stays enabled only if the prompt's RetResult is false.
        /// </summary>
        public DelegateCommand SendScreenCaptureCommand =>
            sendScreenCaptureCommand ?? (sendScreenCaptureCommand = new DelegateCommand(() =>
            {
                if (preference.ScreenCapturePromptSuppressed)
                {
                    ScreenCaptureUIEnabled = false;
                    hzSession?.SendScreenCapture();
                }
                else
                {
                    screenCapturePromptDialogViewModel = new ScreenCapturePromptDialogViewModel(preference, hzSession);
                    screenCapturePromptDialogView = new ScreenCapturePromptDialogView
                    {
                        DataContext = screenCapturePromptDialogViewModel
                    };

                    InitializePromptWindow(screenCapturePromptDialogView);
                    screenCapturePromptDialogView.Closed += (s, e) =>
                    {
                        ScreenCaptureUIEnabled = !screenCapturePromptDialogViewModel.RetResult;
                    };

                    screenCapturePromptDialogView.Show();
                }
            }));

        public DelegateCommand SendCADCommand => sendCADCommand ?? (sendCADCommand = new DelegateCommand(() =>
        {
            hzSession?.SendCAD();
        }));

        /// <summary>
        /// Hidden on Windows Server 2012 R2. Otherwise a configured policy overrides the user
        /// preference.
        /// </summary>
        public bool BluetoothVisibility => !OSVersionHelper.IsWindowsServer2012R2 && (groupPolicies.ShowBluetoothIcon ?? preference.ShowBluetoothIcon);

        public DelegateCommand BluetoothCommand => bluetoothCommand ?? (bluetoothCommand = new DelegateCommand(() =>
        {
            launcherService.Launch("ms-settings:bluetooth");
        }));

        /// <summary>
        /// Logoff runs only when the primary button of the confirmation dialog is chosen.
        /// ShowContentDialogAsync disables session input while it is open.
        /// </summary>
        public DelegateCommand LogoffCommand => logoffCommand ?? (logoffCommand = new DelegateCommand(async () =>
        {
            var dialog = contentDialogService.CreateReadableContentDialog(
                localizer.GetString($"LogoffFromDesktop.Title"),
                localizer.GetString($"LogoffFromDesktop.Text"));
            dialog.PrimaryButtonText = localizer.GetString($"OK.Text");
            dialog.SecondaryButtonText = localizer.GetString($"Cancel.Text");
            dialog.DefaultButton = ContentDialogButton.Primary;

            var result = await ShowContentDialogAsync(dialog).ConfigureAwait(true);
            if (result == ContentDialogResult.Primary)
            {
                hzSession?.Logoff();
            }
        }));

        /// <summary>
        /// Same confirmation pattern as LogoffCommand, ending in a session reset.
        /// </summary>
        public DelegateCommand ResetCommand => resetCommand ?? (resetCommand = new DelegateCommand(async () =>
        {
            var dialog = contentDialogService.CreateReadableContentDialog(
                localizer.GetString($"ResetDesktopConfirm.Text"),
                localizer.GetString($"ResetDesktopDescription.Text"));
            dialog.PrimaryButtonText = localizer.GetString($"OK.Text");
            dialog.SecondaryButtonText = localizer.GetString($"Cancel.Text");
            dialog.DefaultButton = ContentDialogButton.Primary;

            var result = await ShowContentDialogAsync(dialog).ConfigureAwait(true);
            if (result == ContentDialogResult.Primary)
            {
                hzSession?.Reset();
            }
        }));
        
        public bool ResetVisibility => groupPolicies.HideResetDesktopInDesktopToolbarMenu != true && CanReset;

        /// <summary>
        /// Same confirmation pattern, ending in a restart.
        /// </summary>
        public DelegateCommand RestartCommand => restartCommand ?? (restartCommand = new DelegateCommand(async () =>
        {
            var dialog = contentDialogService.CreateReadableContentDialog(
                localizer.GetString($"RestartDesktopConfirm.Text"),
                localizer.GetString($"RestartDesktopDescription.Text"));
            dialog.PrimaryButtonText = localizer.GetString($"OK.Text");
            dialog.SecondaryButtonText = localizer.GetString($"Cancel.Text");
            dialog.DefaultButton = ContentDialogButton.Primary;

            var result = await ShowContentDialogAsync(dialog).ConfigureAwait(true);
            if (result == ContentDialogResult.Primary)
            {
                hzSession?.Restart();
            }
        }));

        public bool CanShowSwitchtoOtherDesktop => applicationService.CanShowMainWindow;

        /// <summary>
        /// Marks the server service as foreground and publishes ClientShowEvent. Can-execute reads
        /// CanShowMainWindow each time it is queried.
        /// </summary>
        public DelegateCommand SwitchToOtherDesktopCommand => switchToOtherDesktopCommand ?? (switchToOtherDesktopCommand = new DelegateCommand(() =>
        {
            logger.For().Info("The user clicked 'Switch to Other Desktop'.");
            serverService.IsBackground = false;
            eventAggregator.GetEvent<ClientShowEvent>().Publish();
        }, () => CanShowSwitchtoOtherDesktop));
        
        public bool RestartVisibility => groupPolicies.HideRestartDesktopInDesktopToolbarMenu != true && CanRestart;
        
        public bool HelpCommandVisibility => groupPolicies.HideHelpInDesktopToolbarMenu != true;

        #endregion

        #region Remote Control

        /// <summary>
        /// The countdown shown by ReconnectingView, which gets this view model as its DataContext.
        /// </summary>
        public TimeSpan RemainingTime
        {
            get => remainingTime;
            set => SetProperty(ref remainingTime, value);
        }

        /// <summary>
        /// Converts the requested logical size to device units and adds a frame without toolbar. If
        /// the framed size exceeds the working area, it scales uniformly by the smaller fitting
        /// ratio and rounds. For example, if conversion gives 1200x900, the frame is 12x47 and the
        /// working area is 1280x720, the ratio is min(1268/1200, 673/900) ≈ 0.748, giving 897x673.
        /// </summary>
        internal Size CalculateAppSignInRemoteSize(double width, double height, IMonitor monitor)
        {
            var frame = (Vector)CalcWindowFrameSize(monitor, withTitlebar: true, withResizeBorder: true, withToolbar: false);
            var remoteSize = DpiAwareness.LogicalToDeviceUnits(new Vector(width, height), monitor.DpiScale);
            var maxSizeWithFrame = Vector.Add(remoteSize, frame);
            var maxSizeWithoutFrame = (Vector)monitor.WorkingArea.Size;
            if (maxSizeWithFrame.X > maxSizeWithoutFrame.X || maxSizeWithFrame.Y > maxSizeWithoutFrame.Y)
            {
                var smallerSize = Vector.Subtract(maxSizeWithoutFrame, frame);
                remoteSize = Vector.Multiply(Math.Min(smallerSize.X / remoteSize.X, smallerSize.Y / remoteSize.Y),
                    remoteSize);
            }

            remoteSize.X = Math.Round(remoteSize.X);
            remoteSize.Y = Math.Round(remoteSize.Y);
            return (Size)remoteSize;
        }
        
        /// <summary>
        /// Same frame arithmetic as CalcWindowedBounds, returned as a Size so callers can add or
        /// subtract it. Only the resize border is multiplied by monitor.Scale.
        /// </summary>
        private Size CalcWindowFrameSize(IMonitor monitor, bool withTitlebar, bool withResizeBorder, bool withToolbar)
        {
            var size = new Size();
            if (withTitlebar)
            {
                size.Height += monitorService.GetWindowTitleBarHeightForMonitor(monitor.Index);
            }

            if (withResizeBorder)
            {
                var resizeBorder = ModernChromeWindow.LogicalResizeBorder;
                size.Width += 2 * resizeBorder.Width * monitor.Scale;
                size.Height += (resizeBorder.Height + 1) * monitor.Scale;
            }

            if (withToolbar)
            {
                size.Height += monitorService.GetWindowCommandBarHeightForMonitor(monitor.Index);
            }

            return size;
        }

        #endregion

        #region Feature handlers

        /// <summary>
        /// Error codes from copy and drag-drop are ignored; only the transfer type is passed on.
        /// Reconnect handling is attached only for desktop sessions. Hot keys are forwarded with
        /// the ISession field, not the callback's session.
        /// </summary>
        private void AddFeatureEventHandlers(IHorizonSession session)
        {
            session.FileCopyPasteError.Handler += (errorCode) =>
            {
                OnFileCopyPasteError(FileCopyType.Clipboard);
            };
            session.FileCopyPasteProgress.Handler += progress => OnFileCopyPasteProgress(FileCopyType.Clipboard, progress);
            session.FileDragDropError.Handler += (errorCode) =>
            {
                OnFileCopyPasteError(FileCopyType.DnD);
            };
            session.FileDragDropProgress.Handler += progress => OnFileCopyPasteProgress(FileCopyType.DnD, progress);
            session.FolderRedirectionReady.Handler += (mode) => OnFolderRedirectionReady(mode);

            // Visibility is re-raised only when the feature becomes available. The button's
            // enabled state follows every report.
            session.ScreenCaptureFunctionReady.Handler += enabled =>
            {
                if (enabled)
                {
                    RaisePropertyChanged(nameof(ScreenCaptureVisibility));
                }

                ScreenCaptureUIEnabled = enabled;
            };

            session.GeolocationRedirectionRequested.Handler += s => OnGeolocationRedirectionRequested();
            session.WebrtcSharingPermRequested.Handler += r => OnWebrtcSharingPermRequested(r);
            session.ShowAppSignInWindow.Handler += (HorizonAppSignInWindowRequest notification) => OnShowAppSignInWindow(notification);
            if (session.IsDesktop)
            {
                session.Reconnecting.Handler += (IHorizonSession r) => OnSessionReconnecting(r);
                session.Reconnected.Handler += (IHorizonSession r) => OnSessionReconnected(r);
            }
            session.HookedHotKeyPressed.Handler += hotkey => hotKeyService?.HotKeyPressed(this.session, hotkey.key, hotkey.modifier);
            session.NetworkQualityUpdated.Handler += networkQuality => OnNetworkQualityUpdated(networkQuality);
        }

        /// <summary>
        /// A show request only starts a one-second timer, and the window appears when it ticks. A
        /// hide request that arrives while the timer is pending stops it, so the window never
        /// appears. A later hide runs the real hide. SignInWindowMode changes immediately in both
        /// cases.
        /// </summary>
        private void OnShowAppSignInWindow(HorizonAppSignInWindowRequest notification)
        {
            logger.LogInformation("Receive {isShow} app sign-in window[W,H] = ({width},{height}).", notification.isShow ? "show" : "hide", notification.width, notification.height);
            SignInWindowMode = notification.isShow;
            if (notification.isShow)
            {
                this.appSignInWindowDelayShowTimer = new System.Windows.Threading.DispatcherTimer(System.Windows.Threading.DispatcherPriority.Background)
                {
                    Interval = TimeSpan.FromSeconds(1)
                };
                this.appSignInWindowDelayShowTimer.Tick += (object sender, EventArgs args) =>
                {
                    this.appSignInWindowDelayShowTimer.IsEnabled = false;
                    this.appSignInWindowDelayShowTimer = null;
                    this.ShowAppSignInWindow(notification);
                };
                this.appSignInWindowDelayShowTimer.IsEnabled = true;
            }
            else
            {
                if (this.appSignInWindowDelayShowTimer != null)
                {
                    this.appSignInWindowDelayShowTimer.IsEnabled = false;
                    this.appSignInWindowDelayShowTimer = null;
                }
                else 
                {
                    this.ShowAppSignInWindow(notification);
                }
            }
        }

        /// <summary>
        /// Show: sets the sign-in title, locks resizing, sizes the remote control for the last
        /// monitor and places the window as a custom layout without toolbar. It also starts a
        /// timeout of AppSignInWindowTimeout seconds that disconnects unless cancellation was
        /// requested. Hide: restores the name and resizing, hides the window and returns to
        /// all-monitor full screen.
        /// </summary>
        private void ShowAppSignInWindow(HorizonAppSignInWindowRequest req)
        {
            logger.For().Info("Start to {isShow} app sign-in window[W,H] = ({width},{height}).", req.isShow ? "show" : "hide", req.width, req.height);

            if (RemoteWindow?.IsWindow() != true)
            {
                logger.For().Debug("The window has been closed.");
                return;
            }

            if (req.isShow)
            {
                Title = localizer["AppSignInWindow.Title"];
                RemoteWindow.CanResize = false;
                var lastMonitor = GetLastMonitor();
                var remoteSize = CalculateAppSignInRemoteSize(req.width, req.height, lastMonitor);
                RemoteHost.ResizeRemoteControl(remoteSize.Width.ToInt32(), remoteSize.Height.ToInt32());
                logger.For().Debug("The app sign-in window size: {Size}, scale: {Scale}.", remoteSize, lastMonitor.Scale);

                var desktopBounds = CalcWindowedBounds(remoteSize, lastMonitor, logicalSizeForRemote: false, withToolbar: false);
                UpdateDesktopLayout(DesktopLayout.Custom, desktopBounds);
                Visibility = Visibility.Visible;

                var delay = hzSession.AppSignInWindowTimeout * 1000;
                // Captured on the UI thread before Task.Run. Inside Task.Run there is no UI
                // context, so ConfigureAwait(true) resumes on the thread pool and Disconnect has
                // to be posted back explicitly.
                var syncContext = SynchronizationContext.Current;
                Task.Run(async () =>
                {
                    await Task.Delay(delay).ConfigureAwait(true);

                    if (appSignInToken.IsCancellationRequested) return;
                    syncContext.Post(o => hzSession?.Disconnect(), null);
                }, appSignInToken.Token);
            }
            else
            {
                Title = hzSession.Name;
                Visibility = Visibility.Hidden;
                RemoteWindow.CanResize = true;
                UpdateDesktopLayout(DesktopLayout.FullScreenAllMonitors, Rect.Empty);
            }
        }

        /// <summary>
        /// Builds the redirection setting from the removable-drive and directory sharing
        /// preferences and returns the session's result.
        /// </summary>
        private bool ApplyFolderRedirectionSetting()
        {
            var folderRedirectionSetting = new HorizonFolderRedirectionSetting();
            folderRedirectionSetting.Initialize(preference.SharingAccessRemovable, preference.SharingDirectories);
            return hzSession.ApplyFolderRedirectionSetting(folderRedirectionSetting);
        }

        /// <summary>
        /// The prompt window appears only when the preference asks for it, prompts are not
        /// suppressed and the prompt has not been shown yet. Otherwise redirection is enabled
        /// directly only if the preference explicitly allows it; in any other case nothing is done.
        /// </summary>
        private void OnGeolocationRedirectionRequested()
        {
            if (preference.GeoSharingPrompt && !SuppressSharingPrompt && !GeolocationSharingPromptViewModel.HasShowed)
            {
                var geolocationSharingPromptView = new GeolocationSharingPromptWindow
                {
                    DataContext = new GeolocationSharingPromptViewModel(preference, hzSession)
                };
                InitializePromptWindow(geolocationSharingPromptView);
                geolocationSharingPromptView.Show();
            }
            else if (preference.GeoSharingAllowed == true)
            {
                hzSession.SetGeolocationRedirectionEnabled(true);
            }
        }

        /// <summary>
        /// A progress window is created only when none exists and progress is at least RangeMin and
        /// below RangeMax. A hidden one is re-shown only for values strictly inside the range. The
        /// value is then pushed to the view model, which is kept even after its window closes.
        /// </summary>
        private void OnFileCopyPasteProgress(FileCopyType type, int progress)
        {
            if (progressView == null && progress >= ProgressRange.RangeMin && progress < ProgressRange.RangeMax)
            {
                progressViewModel = new FileCopyProgressWindowViewModel(hzSession, logger, type);
                progressView = new FileCopyProgressWindow
                {
                    DataContext = progressViewModel
                };
                InitializePromptWindow(progressView);

                progressView.Closed += (s, e) =>
                {
                    logger.For().Debug("Progress window for {FileCopyType} is closed.", type);
                    progressView = null;
                };
                progressView.Show();
            }

            if (progressView?.IsVisible == false && progress < ProgressRange.RangeMax && progress > ProgressRange.RangeMin)
            {
                logger.For().Trace("Activate progress window due to it is hidden.");
                progressView.Owner?.Activate();
                progressView?.Show();
            }

            if (progressViewModel != null)
            {
                progressViewModel.Progress = progress;
            }
        }

        /// <summary>
        /// Closes any open progress window before showing an error window for the given transfer
        /// type.
        /// </summary>
        private void OnFileCopyPasteError(FileCopyType type)
        {
            progressView?.Close();
            FileCopyErrorWindowViewModel fileCopyErrorModel = new FileCopyErrorWindowViewModel(localizer, type, hzSession);
            var errorView = new FileCopyErrorWindow
            {
                DataContext = fileCopyErrorModel
            };
            InitializePromptWindow(errorView);
            errorView.Show();
        }

        /// <summary>
        /// The DisableSharing policy stops everything, including applying the redirection setting.
        /// The drive prompt appears at most once per process and only if the preference is not yet
        /// suppressed. The preference is set before the prompt opens, so later runs skip it too.
        /// Redirection settings are applied on every other path.
        /// </summary>
        private void OnFolderRedirectionReady(HorizonFolderRedirectionMode mode)
        {
            if (groupPolicies.DisableSharing == true)
            {
                return;
            }

            if (mode == HorizonFolderRedirectionMode.Driver && !SuppressSharingPrompt)
            {
                if (showCDRPromptDialog)
                {
                    if (!preference.SharingPromptSuppressed)
                    {
                        preference.SharingPromptSuppressed = true;

                        driveSharingPromptDialogViewModel = new DriveSharingPromptDialogViewModel(preference, hzSession);
                        driveSharingPromptDialogView = new DriveSharingPromptDialogView { DataContext = driveSharingPromptDialogViewModel };
                        InitializePromptWindow(driveSharingPromptDialogView);
                        driveSharingPromptDialogView.Show();
                    }
                }
            }

            showCDRPromptDialog = false;
            ApplyFolderRedirectionSetting();
        }

        /// <summary>
        /// Prompts are owned by the remote window and placed manually when it is visible and not
        /// minimized. Otherwise they have no owner and are centred on screen.
        /// </summary>
        private void GetPromptDialogProperties(out Window owner, out WindowStartupLocation startLocation)
        {
            // Positioned relative to the remote desktop window
            if ((Visibility == System.Windows.Visibility.Visible && RemoteWindow.WindowState != WindowState.Minimized))
            {
                owner = RemoteWindow;
                startLocation = WindowStartupLocation.Manual;
            }
            else
            {
                // Centered with screen
                owner = null;
                startLocation = WindowStartupLocation.CenterScreen;
            }
        }

        /// <summary>
        /// Silent requests and suppressed prompts get an answer without a dialog. A remembered user
        /// choice gives Enabled or Disabled, and anything else gives Default. Otherwise a consent
        /// dialog is shown that answers through the same response object.
        /// </summary>
        public void OnWebrtcSharingPermRequested(HorizonWebrtcSharingRequest request)
        {
            WebrtcSharingResponse response = new WebrtcSharingResponse(hzSession, request);

            //if user set do not remind me or silent is true, do not pop up webrtc sharing permission window
            if (request.silent || SuppressSharingPrompt || preference.WebrctSuppressSharingPrompt)
            {
                if (preference.WebrctSuppressSharingPrompt)
                {
                    response.WebrtcSharingPermission = preference.WebrtcSharingAllowed? HorizonWebrtcSharingPerm.Enabled: HorizonWebrtcSharingPerm.Disabled;
                }
                else
                {
                    response.WebrtcSharingPermission = HorizonWebrtcSharingPerm.Default;
                }

                response.SetWebrtcSharingPerm();
                return;
            }

            var model = new WebrtcSharingConsentDialogViewModel(preference, localizer, request.requireReconnect, response, hzSession);
            var view = new WebrtcSharingConsentDialog { DataContext = model };
            InitializePromptWindow(view);
            view.Show();
        }

        /// <summary>
        /// Disables session input and the host, overlays ReconnectingView and starts a 120-second
        /// countdown. The exact zero test works because the value drops by whole seconds from 120,
        /// and the timer stops there.
        /// </summary>
        private void OnSessionReconnecting(IHorizonSession session)
        {
            hzSession?.SetSessionEnabled(false);

            RemainingTime = TimeSpan.FromSeconds(120);
            reconnectingTimer = new System.Windows.Threading.DispatcherTimer(System.Windows.Threading.DispatcherPriority.Background)
            {
                Interval = TimeSpan.FromSeconds(1)
            };
            reconnectingTimer.Tick += (_, __) =>
            {
                RemainingTime -= TimeSpan.FromSeconds(1);
                if (RemainingTime.TotalSeconds == 0)
                {
                    reconnectingTimer.IsEnabled = false;
                }
            };

            RemoteWindow?.ShowOverlaiedContent(new ReconnectingView { DataContext = this });
            RemoteHost.IsEnabled = false;
            reconnectingTimer.IsEnabled = true;
        }

        /// <summary>
        /// Undoes OnSessionReconnecting: stops the countdown, removes the overlay and re-enables
        /// input and the host.
        /// </summary>
        private void OnSessionReconnected(IHorizonSession session)
        {
            if (reconnectingTimer != null)
            {
                reconnectingTimer.IsEnabled = false;
                reconnectingTimer = null;
            }

            RemoteWindow?.HideOverlayedContent();
            hzSession?.SetSessionEnabled(true);
            RemoteHost.IsEnabled = true;
        }

        /// <summary>
        /// Returns a null handle unless the session is activated. For desktops a window is returned
        /// only while keyboard focus is inside the remote host. For applications it is the
        /// foreground window, and only when its class name matches the expected application host
        /// class.
        /// </summary>
        private HWND GetInfoBarHostWindow()
        {
            var hwnd = HWND.Null;

            if (!IsActivated)
                return hwnd;

            if (hzSession.IsDesktop)
            {
                // For desktop session, the network unstable info bar should follow remote window
                // But should NOT be interrupted when other windows are in the foreground
                if (!IsKeyboardFocusWithinRemoteHost())
                    return hwnd;
                hwnd = (HWND)RemoteWindow.Handle();
            }
            else
            {
                // For application session, the network unstable info bar should follow unity window
                hwnd = PInvoke.GetForegroundWindow();
                if (hwnd == IntPtr.Zero)
                    return hwnd;
                if (WindowExtensions.GetClassName(hwnd) != "EvteToUnityHostWndClass") return HWND.Null;
            }

            return hwnd;
        }

        /// <summary>
        /// Skipped when either the preference or the policy disables network state display. Of the
        /// quality values read, only the unstable state shows an info bar; poor and fair show
        /// nothing.
        /// </summary>
        private void OnNetworkQualityUpdated(IHorizonNetworkQualityState networkQuality)
        {
            if (preference.DisableDisplayNetworkState || groupPolicies.DisableDisplayNetworkState == true)
            {
                return;
            }

            var hwnd = GetInfoBarHostWindow();
            var qualityState = networkQuality.Parameters.GetValue<HorizonNetworkQuality>("@QualityState");
            switch (qualityState)
            {
                case HorizonNetworkQuality.HORIZON_NETWORK_QUALITY_POOR:
                case HorizonNetworkQuality.HORIZON_NETWORK_QUALITY_FAIR:
                    break;
                case HorizonNetworkQuality.HORIZON_NETWORK_QUALITY_UNSTABLE:
                    infobarService.Show(hwnd, localizer[$"RemoteDesktopNetworkUnstable.Text"]);
                    break;
            }
        }

        /// <summary>
        /// Applies owner and start location from GetPromptDialogProperties and shows the prompt in
        /// the taskbar, activated. On load it is kept on the owner's monitor, on activation it is
        /// brought to the top, and on close an owner that is still loaded is reactivated.
        /// </summary>
        private void InitializePromptWindow(Window window)
        {
            GetPromptDialogProperties(out Window owner, out WindowStartupLocation startLocation);

            window.WindowStartupLocation = startLocation;
            window.Owner = owner;
            window.ShowInTaskbar = true;
            window.ShowActivated = true;

            window.Loaded += (s, e) =>
            {
                // Restrict window position in owner's output screen
                if (window.Owner != null)
                {
                    RestrictInOwnerScreen(window);
                }

                window.Activate();
            };

            window.Activated += (s, e) =>
            {
                window.SetTopWindow(null, true);
            };

            window.Closed += (s, e) =>
            {
                // Put owner back to top as this window closed
                if (window.Owner?.IsLoaded == true)
                {
                    window.Owner.Activate();
                }
            };
        }

        /// <summary>
        /// Places the window 200 logical pixels right of and below the owner's top-left corner. It
        /// then pulls it back so its right and bottom edges stay inside the owner's monitor working
        /// area. For example, an owner at x=1500 with a 400-wide window and right edge 1920 gives
        /// 1700, then 1520. Left and top edges are not clamped.
        /// </summary>
        private void RestrictInOwnerScreen(Window window)
        {
            if (window.Owner == null || !window.Owner.IsWindow()) return;

            var ownerBounds = window.Owner.GetExtendedFrameBounds();

            // For x/y calculation the window location is convert to logical pixel
            var displayLocation = window.DeviceToLogicalUnits(ownerBounds.Location);
            var owningMonitorWorkingArea = monitorService.GetMonitor(window.Owner.Handle()).WorkingArea;

            // Window like remote desktop set the left and top to infinity after close, guard with checking infinity value.
            if (double.IsInfinity(displayLocation.X) || double.IsInfinity(displayLocation.Y))
            {
                logger.For().Debug("Couldn't reposition the window with {Rect}.", ownerBounds);
                return;
            }

            // Offset left and top from the remote desktop window
            window.Left = displayLocation.X + 200;
            window.Top = displayLocation.Y + 200;

            // Prevent window expanded outside monitor
            var screenRightEdge = owningMonitorWorkingArea.Right;
            if (window.Left + window.ActualWidth > screenRightEdge)
            {
                window.Left = Math.Min(
                    screenRightEdge -  window.ActualWidth,
                    window.Left);
            }

            var screenBottomEdge = owningMonitorWorkingArea.Bottom;
            if (window.Top + window.ActualHeight > screenBottomEdge)
            {
                window.Top = Math.Min(
                    screenBottomEdge -  window.ActualHeight,
                    window.Top);
            }

            logger.For().Debug("Reposition window to ({Left}, {Top}, {Width}, {Height}).", window.Left, window.Top, window.Width, window.Height);
        }
        #endregion
    }
}
