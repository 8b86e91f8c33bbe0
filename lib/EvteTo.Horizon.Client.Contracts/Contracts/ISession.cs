using System.Collections.Generic;
using EvteTo.Horizon.Client.Contracts.Preferences;

namespace EvteTo.Horizon.Client.Contracts
{
    /// <summary>
    /// One launched desktop or application entitlement, with its USB and drive redirection.
    /// </summary>
    public interface ISession
    {
        string Id { get; }
        string Name { get; }
        bool IsApplication { get; }
        bool IsCollaboration { get; }
        bool InPrelaunchMode { get; }
        DesktopLayout DesktopLayout { get; }
        int LogoffAfterDisconnectMins { get; }
        bool RelativeMouseEnabled { get; set; }
        IServer Server { get; }
        ISessionPreference Preference { get; }

        /// <summary>
        /// Asks the remote control to grab input after the delay in milliseconds.
        /// </summary>
        void RequestGrab(int delay);

        bool AutoConnectUsbOnStartup { get; set; }
        bool AutoConnectUsbOnInsert { get; set; }

        /// <summary>
        /// Null clears the session's per-device list.
        /// </summary>
        void SetAutoConnectUsbDevicesOnStartup(IList<(int Vid, int Pid)> devices);
        void SetAutoConnectUsbDevicesOnInsert(IList<(int Vid, int Pid)> devices);

        IEnumerable<IUsbDevice> EnumerateUsbDevices();
        IEnumerable<IStorageDrive> EnumerateStorageDrives();
        UsbSessionState UsbSessionState { get; }
        StorageDriveSessionState StorageDriveSessionState { get; }
    }

    public interface IServer
    {
        IServerPreference ServerPreference { get; }
    }

    public interface IRunningApplication
    {
    }

    public enum DesktopLayout
    {
        Custom,
        Smallest,
        Maximized,
        FullScreenOneMonitor,
        FullScreenAllMonitors
    }

    /// <summary>
    /// Fixed remote desktop sizes in logical units.
    /// </summary>
    public sealed class DesktopSize
    {
        public static DesktopSize Smallest { get; } = new DesktopSize(640, 480);

        public DesktopSize(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }
        public int Height { get; }
    }

    public enum SettingType
    {
        Session
    }
}
