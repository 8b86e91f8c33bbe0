// Demo host: plain versions of the client services that RemoteWindowFactory is built with.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Extensions.Localization;
using Microsoft.Win32;
using ModernWpf.Controls;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Remote.ViewModels;
using EvteTo.Horizon.Client.Remote.Views.Settings;
using EvteTo.Horizon.Client.UI.Contracts;

namespace RemoteWindowDemo
{
    // The primary screen as the only monitor, in device pixels.
    public class DemoMonitor : IMonitor
    {
        /// <summary>
        /// The window's DPI is read only if a main window already exists; otherwise the scale is 1.
        /// SystemParameters reports device-independent units, so each length is multiplied by the
        /// scale: a screen 1280 units wide at scale 1.5 gives Bounds 1920 pixels wide.
        /// </summary>
        public DemoMonitor()
        {
            var window = Application.Current?.MainWindow;
            DpiScale = window != null ? VisualTreeHelper.GetDpi(window) : new DpiScale(1, 1);
            // Only the horizontal DPI factor is kept, and it scales heights as well as widths.
            Scale = DpiScale.DpiScaleX;
            Bounds = new Rect(0, 0, SystemParameters.PrimaryScreenWidth * Scale, SystemParameters.PrimaryScreenHeight * Scale);
            var work = SystemParameters.WorkArea;
            // The work area is converted to device pixels the same way as Bounds.
            WorkingArea = new Rect(work.X * Scale, work.Y * Scale, work.Width * Scale, work.Height * Scale);
        }

        public int Index => 0;
        public Rect Bounds { get; }
        public Rect WorkingArea { get; }
        public double Scale { get; }
        public DpiScale DpiScale { get; }
    }

    // Every call measures the primary screen again, so a changed resolution or scale is seen.
    public class DemoMonitorService : IMonitorService
    {
        public DemoMonitorService()
        {
            // Raised on the thread that subscribed, here the UI thread.
            SystemEvents.DisplaySettingsChanged += (sender, e) => DisplayChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Each access builds a fresh monitor, so the array always has exactly one element that
        /// reflects the current screen.
        /// </summary>
        public IMonitor[] AllMonitors => new IMonitor[] { new DemoMonitor() };

        public event EventHandler DisplayChanged;

        /// <summary>
        /// Any index other than 0 gives null here, while AtOrPrimary below ignores the index and
        /// always returns the primary screen.
        /// </summary>
        public IMonitor At(int index) => index == 0 ? new DemoMonitor() : null;

        public IMonitor AtOrPrimary(int index) => new DemoMonitor();

        /// <summary>
        /// Keeps every 0 and drops the rest, preserving order and duplicates: [1, 0, 0] gives [0,
        /// 0], and an empty list gives an empty list.
        /// </summary>
        public IList<int> ValidateMonitors(IList<int> indexes) => indexes.Where(i => i == 0).ToList();

        /// <summary>
        /// All is true for an empty list, so passing no indexes counts as valid with a null
        /// message; [0, 2] is invalid.
        /// </summary>
        public bool IsValidateMonitors(IList<int> indexes, out string message)
        {
            var valid = indexes.All(i => i == 0);
            message = valid ? null : "Only monitor 0 is present.";
            return valid;
        }

        public IMonitor GetMonitor(IntPtr windowHandle) => new DemoMonitor();

        /// <summary>
        /// Caption height in device-independent units times the monitor scale, so at scale 1.5 a
        /// 23-unit caption is 34.5 pixels.
        /// </summary>
        public double GetWindowTitleBarHeightForMonitor(int index) => SystemParameters.WindowCaptionHeight * AtOrPrimary(index).Scale;

        /// <summary>
        /// A fixed command bar of 40 units, which is 60 pixels at scale 1.5.
        /// </summary>
        public double GetWindowCommandBarHeightForMonitor(int index) => 40 * AtOrPrimary(index).Scale;
    }

    public class DemoContentDialogService : IContentDialogService
    {
        /// <summary>
        /// Dialogs currently open for each caller context: ShowAsync adds to the context's list and
        /// removes the dialog when it ends, and Hide hides them all and drops the whole entry. A
        /// null context cannot be a dictionary key, so callers must pass one.
        /// </summary>
        private readonly Dictionary<object, List<ContentDialog>> shown = new Dictionary<object, List<ContentDialog>>();

        public ContentDialog CreateReadableContentDialog(string title, string message) => new ContentDialog
        {
            Title = title,
            Content = new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap }
        };

        // A detached dialog gets no owner, so it is not tied to the remote window; topmost is not
        // supported by the stand-in dialog.
        public async Task<ContentDialogResult> ShowAsync(ContentDialog dialog, Window owner, object context, bool detached = false, bool topmost = false)
        {
            // The first dialog for a context creates its list; later ones for the same context
            // share it.
            if (!shown.TryGetValue(context, out var dialogs))
            {
                shown[context] = dialogs = new List<ContentDialog>();
            }

            dialogs.Add(dialog);
            try
            {
                // The dialog counts as shown while this await is pending; the finally removes it
                // whether it closes normally, is hidden or throws. If Hide already dropped the
                // context, the removal only touches the detached list.
                return await dialog.ShowAsync(detached ? null : owner);
            }
            finally
            {
                dialogs.Remove(dialog);
            }
        }

        public void Hide(object context, Action then)
        {
            if (shown.TryGetValue(context, out var dialogs))
            {
                // Iterates a copy, so the loop is not affected if finishing ShowAsync calls remove
                // entries while dialogs are being hidden.
                foreach (var dialog in dialogs.ToList())
                {
                    dialog.Hide();
                }

                shown.Remove(context);
            }

            // The callback runs even when nothing was shown for the context.
            then?.Invoke();
        }
    }

    // A small window that stands in for one of the client's dialogs.
    public class DemoDialogWindow : IDialogWindowEx
    {
        private readonly Window window;

        public DemoDialogWindow(string title, string text)
            : this(title, new TextBlock { Text = text, Margin = new Thickness(24), TextWrapping = TextWrapping.Wrap })
        {
        }

        /// <summary>
        /// The window opens non-modally as soon as the object is built; IsWindow is true from then
        /// until the window's Closed event.
        /// </summary>
        public DemoDialogWindow(string title, UIElement content)
        {
            window = new Window
            {
                Title = title,
                Content = content,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };
            // Subscribed before Show, so a close at any later point is seen.
            window.Closed += (sender, e) => IsWindow = false;
            window.Show();
            IsWindow = true;
        }

        public bool IsWindow { get; private set; }

        public void Activate() => window.Activate();

        public void Close() => window.Close();
    }

    // The client's settings window is not part of this module: the demo shows the module's session
    // page for the remote window it is handed (set before the window can ask), and a placeholder for
    // anything else.
    public class DemoServerSettingsViewService : IServerSettingsViewService
    {
        public RemoteWindowViewModel RemoteWindow { get; set; }

        /// <summary>
        /// The Session page reads RemoteWindow.Settings at the moment it is built; every other
        /// setting type gets a text-only placeholder.
        /// </summary>
        public IDialogWindowEx ShowDialog(IServer server, SettingType type, string sessionName) =>
            type == SettingType.Session
                ? new DemoDialogWindow($"Settings of {sessionName}", new SessionSettingView { DataContext = RemoteWindow.Settings })
                : new DemoDialogWindow("Settings", $"{type} settings of {sessionName}.");
    }

    public class DemoAboutViewService : IAboutViewService
    {
        public IDialogWindowEx ShowDialog() => new DemoDialogWindow("About", "Remote window demo.");
    }

    public class DemoNotificationService : INotificationService
    {
        /// <summary>
        /// MessageBox.Show blocks the calling thread until the user dismisses it.
        /// </summary>
        public void SendNotification(string caption, string message) => MessageBox.Show(message, caption);
    }

    public class DemoInfoBarService : IInfoBarService
    {
        public void Show(IntPtr owner, string message) => Debug.WriteLine($"Info bar for window {owner}: {message}");
    }

    public class DemoLauncherService : ILauncherService
    {
        /// <summary>
        /// With shell execute, the uri is opened by whatever handler the system associates with it,
        /// rather than started as an executable path.
        /// </summary>
        public void Launch(string uri) => Process.Start(new ProcessStartInfo(uri) { UseShellExecute = true });
    }

    // The touch keyboard is not part of the demo.
    public class DemoKeyboardService : IKeyboardService
    {
        public void ToggleTouchKeyboard() => Debug.WriteLine("Touch keyboard toggled.");
    }

    public class DemoHotKeyService : IHotKeyService
    {
        public void HotKeyPressed(ISession session, int key, int modifier) =>
            Debug.WriteLine($"Hot key {key} with modifiers {modifier} pressed in {session.Name}.");
    }

    public class DemoServerService : IServerService
    {
        public DemoServerService(IServer current)
        {
            Current = current;
        }

        public IServer Current { get; }
        public bool IsBackground { get; set; }
    }

    // The demo has no main window to go back to.
    public class DemoApplicationService : IApplicationService
    {
        public bool CanShowMainWindow => false;
    }

    public class DemoApplicationCommands : IApplicationCommands
    {
    }

    public class DemoApplicationResources : IApplicationResources
    {
    }

    // Gives the key's name back, followed by any arguments.
    public class DemoStringLocalizer : IStringLocalizer
    {
        /// <summary>
        /// Every key counts as found, and its value is the key itself.
        /// </summary>
        public LocalizedString this[string name] => new LocalizedString(name, name);

        /// <summary>
        /// Arguments are appended with spaces, not formatted into placeholders: name "Key" with
        /// arguments 1 and 2 gives "Key 1 2".
        /// </summary>
        public LocalizedString this[string name, params object[] arguments] =>
            new LocalizedString(name, arguments.Length == 0 ? name : $"{name} {string.Join(" ", arguments)}");

        /// <summary>
        /// No strings can be enumerated, even though every lookup succeeds.
        /// </summary>
        public IEnumerable<LocalizedString> GetAllStrings(bool includeParentCultures) => Enumerable.Empty<LocalizedString>();
    }
}
