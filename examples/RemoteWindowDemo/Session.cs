// Demo host: the running application, its policies and preferences, and one desktop session.
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;

namespace RemoteWindowDemo
{
    public class DemoApplication : IApplication
    {
        public ILogger GetLogger(string name) => NullLogger.Instance;
        public IGroupPolicies Policies { get; } = new DemoGroupPolicies();
        public IPreference Preference { get; } = new DemoPreference();
        public bool Unattended => false;
        public bool NonInteractive => false;
    }

    // No administrator policy is set.
    public class DemoGroupPolicies : IGroupPolicies
    {
        public bool? EnableShade => null;
        public bool? PinTheShade => null;
        public bool? AlwaysOnTop => null;
        public bool? AutomaticInputFocus => null;
        public bool? EnableRelativeMouse => null;
        public bool? DisableDisconnectMessages => null;
        public bool? DisableSharing => null;
        public bool? DisableDisplayNetworkState => null;
        public bool? ShowBluetoothIcon => null;
        public bool? HideResetDesktopInDesktopToolbarMenu => null;
        public bool? HideRestartDesktopInDesktopToolbarMenu => null;
        public bool? HideHelpInDesktopToolbarMenu => null;
        public bool? HideSettingsInDesktopToolbarMenu => null;
        public bool? HideConnectUsbDeviceInDesktopToolbarMenu => null;
        public bool? UsbRedirInstalled => null;
        public bool? AutoConnectUsbOnStartup => null;
        public bool? AutoConnectUsbOnInsert => null;
        public bool TabletMode => false;
        public bool IsFeatureDisabled(Features feature) => false;
    }

    public class DemoPreference : IPreference
    {
        public IList<int> AppSelectedMonitors { get; } = new List<int>();
        public IList<string> SharingDirectories { get; set; } = new List<string>();
        public bool SharingHomeDirectory { get; set; }
        public bool SharingAccessRemovable { get; set; }
        public bool SharingPromptSuppressed { get; set; }
        public bool GeoSharingPrompt { get; set; } = true;
        public bool GeoSharingAllowed { get; set; }
        public bool WebrctSuppressSharingPrompt { get; set; }
        public bool WebrtcSharingAllowed { get; set; }
        public bool ScreenCapturePromptSuppressed { get; set; }
        public bool ShowBluetoothIcon => false;
        public bool DisableDisplayNetworkState => false;
    }

    public class DemoSessionPreference : ISessionPreference
    {
        public IList<int> SelectedMonitors { get; } = new List<int>();
        public int LastMonitorIndex { get; set; }
        public bool AutoConnectUsbOnStartup { get; set; }
        public bool AutoConnectUsbOnInsert { get; set; }
        public IList<(int Vid, int Pid)> AutoConnectUsbDevicesOnStartup { get; } = new List<(int Vid, int Pid)>();
        public IList<(int Vid, int Pid)> AutoConnectUsbDevicesOnInsert { get; } = new List<(int Vid, int Pid)>();

        public void AddAutoConnectUsbDeviceOnStartup(int vid, int pid) => Add(AutoConnectUsbDevicesOnStartup, vid, pid);
        public void RemoveAutoConnectUsbDeviceOnStartup(int vid, int pid) => AutoConnectUsbDevicesOnStartup.Remove((vid, pid));
        public void ClearAutoConnectUsbDeviceOnStartup() => AutoConnectUsbDevicesOnStartup.Clear();
        public void AddAutoConnectUsbDeviceOnInsert(int vid, int pid) => Add(AutoConnectUsbDevicesOnInsert, vid, pid);
        public void RemoveAutoConnectUsbDeviceOnInsert(int vid, int pid) => AutoConnectUsbDevicesOnInsert.Remove((vid, pid));
        public void ClearAutoConnectUsbDeviceOnInsert() => AutoConnectUsbDevicesOnInsert.Clear();

        private static void Add(IList<(int Vid, int Pid)> devices, int vid, int pid)
        {
            if (!devices.Contains((vid, pid)))
            {
                devices.Add((vid, pid));
            }
        }
    }

    public class DemoServer : IServer, IServerPreference
    {
        public IServerPreference ServerPreference => this;
        public bool ShadowSessionFitToViewer { get; set; }
    }

    public class DemoSession : ISession
    {
        private readonly DemoSessionPreference preference = new DemoSessionPreference();

        public DemoSession(string id, string name, IServer server)
        {
            Id = id;
            Name = name;
            Server = server;
        }

        public string Id { get; }
        public string Name { get; }
        public bool IsApplication => false;
        public bool IsCollaboration => false;
        public bool InPrelaunchMode => false;
        public DesktopLayout DesktopLayout => DesktopLayout.Custom;
        public int LogoffAfterDisconnectMins => 0;
        public bool RelativeMouseEnabled { get; set; }
        public IServer Server { get; }
        public ISessionPreference Preference => preference;

        // There is no remote control in the demo whose input could be grabbed.
        public void RequestGrab(int delay) { }

        public bool AutoConnectUsbOnStartup
        {
            get => preference.AutoConnectUsbOnStartup;
            set => preference.AutoConnectUsbOnStartup = value;
        }

        public bool AutoConnectUsbOnInsert
        {
            get => preference.AutoConnectUsbOnInsert;
            set => preference.AutoConnectUsbOnInsert = value;
        }

        // The demo has no USB devices or drives to redirect, so the session has no lists to keep;
        // the stored choices live in the preference.
        public void SetAutoConnectUsbDevicesOnStartup(IList<(int Vid, int Pid)> devices) { }

        public void SetAutoConnectUsbDevicesOnInsert(IList<(int Vid, int Pid)> devices) { }

        public IEnumerable<IUsbDevice> EnumerateUsbDevices() => Enumerable.Empty<IUsbDevice>();
        public IEnumerable<IStorageDrive> EnumerateStorageDrives() => Enumerable.Empty<IStorageDrive>();
        public UsbSessionState UsbSessionState => UsbSessionState.Unavailable;
        public StorageDriveSessionState StorageDriveSessionState => StorageDriveSessionState.Unavailable;
    }
}
