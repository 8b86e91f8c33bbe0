using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using ModernWpf.Controls;

namespace EvteTo.Horizon.Client.Contracts
{
    /// <summary>
    /// One display. Bounds and WorkingArea are in device pixels; Scale is the monitor's DPI scale.
    /// </summary>
    public interface IMonitor
    {
        int Index { get; }
        Rect Bounds { get; }
        Rect WorkingArea { get; }
        double Scale { get; }
        DpiScale DpiScale { get; }
    }

    public interface IMonitorService
    {
        IMonitor[] AllMonitors { get; }

        event EventHandler DisplayChanged;

        IMonitor At(int index);

        /// <summary>
        /// The monitor with this index, or the primary monitor when there is none.
        /// </summary>
        IMonitor AtOrPrimary(int index);

        /// <summary>
        /// The indexes of present monitors, in the given order.
        /// </summary>
        IList<int> ValidateMonitors(IList<int> indexes);

        bool IsValidateMonitors(IList<int> indexes, out string message);

        IMonitor GetMonitor(IntPtr windowHandle);

        double GetWindowTitleBarHeightForMonitor(int index);

        double GetWindowCommandBarHeightForMonitor(int index);
    }

    public interface IContentDialogService
    {
        ContentDialog CreateReadableContentDialog(string title, string message);

        /// <summary>
        /// Shows the dialog over the owner; context identifies the caller for Hide. A detached dialog
        /// is shown in a window of its own instead of inside the owner.
        /// </summary>
        Task<ContentDialogResult> ShowAsync(ContentDialog dialog, Window owner, object context, bool detached = false, bool topmost = false);

        /// <summary>
        /// Hides the dialogs shown for the context, then runs the action.
        /// </summary>
        void Hide(object context, Action then);
    }

    public interface IServerService
    {
        IServer Current { get; }

        /// <summary>
        /// True while the client runs without its main window.
        /// </summary>
        bool IsBackground { get; set; }
    }

    public interface IApplicationService
    {
        bool CanShowMainWindow { get; }
    }

    public interface INotificationService
    {
        void SendNotification(string caption, string message);
    }

    public interface ILauncherService
    {
        void Launch(string uri);
    }

    public interface IKeyboardService
    {
        void ToggleTouchKeyboard();
    }

    public interface IHotKeyService
    {
        void HotKeyPressed(ISession session, int key, int modifier);
    }
}
