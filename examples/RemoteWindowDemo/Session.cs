// Demo host: the running application, its policies and preferences, and one desktop session.
using System;
using System.Collections.Generic;
using System.Windows.Threading;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;

namespace RemoteWindowDemo
{
    /// <summary>
    /// One instance serves the whole demo; its policy and preference objects are created once and
    /// shared by every caller.
    /// </summary>
    public class DemoApplication : IApplication
    {
        /// <summary>
        /// Every logger name gets the same null logger, so nothing logged through it is written
        /// anywhere.
        /// </summary>
        public ILogger GetLogger(string name) => NullLogger.Instance;
        public IGroupPolicies Policies { get; } = new DemoGroupPolicies();
        public IPreference Preference { get; } = new DemoPreference();
        public bool Unattended => false;
        public bool NonInteractive => false;
    }

    // No administrator policy is set; USB redirection is installed.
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
        /// <summary>
        /// The only policy with a value; true marks USB redirection as installed.
        /// </summary>
        public bool? UsbRedirInstalled => true;
        public bool? AutoConnectUsbOnStartup => null;
        public bool? AutoConnectUsbOnInsert => null;
        /// <summary>
        /// TabletMode is a plain bool with no unset state, and it is fixed to false here.
        /// </summary>
        public bool TabletMode => false;
        /// <summary>
        /// Returns false for every feature, so no feature is switched off.
        /// </summary>
        public bool IsFeatureDisabled(Features feature) => false;
    }

    public class DemoPreference : IPreference
    {
        /// <summary>
        /// The property is getter-only, but the list itself is mutable; it starts empty.
        /// </summary>
        public IList<int> AppSelectedMonitors { get; } = new List<int>();
        public IList<string> SharingDirectories { get; set; } = new List<string>();
        public bool SharingHomeDirectory { get; set; }
        public bool SharingAccessRemovable { get; set; }
        public bool SharingPromptSuppressed { get; set; }
        /// <summary>
        /// The only preference that starts true; the other settable flags start false, and all of
        /// them are kept in memory only.
        /// </summary>
        public bool GeoSharingPrompt { get; set; } = true;
        public bool GeoSharingAllowed { get; set; }
        public bool WebrctSuppressSharingPrompt { get; set; }
        public bool WebrtcSharingAllowed { get; set; }
        public bool ScreenCapturePromptSuppressed { get; set; }
        public bool ShowBluetoothIcon => false;
        public bool DisableDisplayNetworkState => false;
    }

    /// <summary>
    /// Per-session choices held in memory while the session object lives; nothing is persisted.
    /// </summary>
    public class DemoSessionPreference : ISessionPreference
    {
        public IList<int> SelectedMonitors { get; } = new List<int>();
        /// <summary>
        /// Defaults to 0, the index of the only monitor that the demo monitor service reports.
        /// </summary>
        public int LastMonitorIndex { get; set; }
        public bool AutoConnectUsbOnStartup { get; set; }
        public bool AutoConnectUsbOnInsert { get; set; }
        /// <summary>
        /// Devices are identified by their (Vid, Pid) pair; both lists start empty.
        /// </summary>
        public IList<(int Vid, int Pid)> AutoConnectUsbDevicesOnStartup { get; } = new List<(int Vid, int Pid)>();
        public IList<(int Vid, int Pid)> AutoConnectUsbDevicesOnInsert { get; } = new List<(int Vid, int Pid)>();

        public void AddAutoConnectUsbDeviceOnStartup(int vid, int pid) => Add(AutoConnectUsbDevicesOnStartup, vid, pid);
        /// <summary>
        /// Removal uses tuple value equality and does nothing when the pair is absent; the bool
        /// returned by Remove is discarded.
        /// </summary>
        public void RemoveAutoConnectUsbDeviceOnStartup(int vid, int pid) => AutoConnectUsbDevicesOnStartup.Remove((vid, pid));
        public void ClearAutoConnectUsbDeviceOnStartup() => AutoConnectUsbDevicesOnStartup.Clear();
        public void AddAutoConnectUsbDeviceOnInsert(int vid, int pid) => Add(AutoConnectUsbDevicesOnInsert, vid, pid);
        public void RemoveAutoConnectUsbDeviceOnInsert(int vid, int pid) => AutoConnectUsbDevicesOnInsert.Remove((vid, pid));
        public void ClearAutoConnectUsbDeviceOnInsert() => AutoConnectUsbDevicesOnInsert.Clear();

        /// <summary>
        /// Contains compares tuples by value, so adding (1, 2) twice leaves one entry; the check is
        /// a linear scan of the list.
        /// </summary>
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
        /// <summary>
        /// The server is its own preference object, so ShadowSessionFitToViewer is the same value
        /// whichever way it is reached.
        /// </summary>
        public IServerPreference ServerPreference => this;
        public bool ShadowSessionFitToViewer { get; set; }
    }

    public class DemoSession : ISession
    {
        /// <summary>
        /// One preference per session; the two auto-connect properties below read and write through
        /// it, so the session and its preference never disagree.
        /// </summary>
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
        /// <summary>
        /// A desktop, not an application or collaboration session, with the Custom layout.
        /// </summary>
        public DesktopLayout DesktopLayout => DesktopLayout.Custom;
        /// <summary>
        /// Zero means no logoff delay, so GetDisconnectPrompt leaves out the logoff sentence for
        /// this session.
        /// </summary>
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

        // Nothing in the demo connects devices by itself, so the session keeps no lists of its own;
        // the stored choices live in the preference.
        public void SetAutoConnectUsbDevicesOnStartup(IList<(int Vid, int Pid)> devices) { }

        /// <summary>
        /// Ignores the list, as its startup counterpart does, including a null list.
        /// </summary>
        public void SetAutoConnectUsbDevicesOnInsert(IList<(int Vid, int Pid)> devices) { }

        /// <summary>
        /// Returns the same array instances every time, so a device's state and its event
        /// subscribers persist across enumerations.
        /// </summary>
        public IEnumerable<IUsbDevice> EnumerateUsbDevices() => usbDevices;
        public IEnumerable<IStorageDrive> EnumerateStorageDrives() => drives;
        public UsbSessionState UsbSessionState => UsbSessionState.Ready;
        public StorageDriveSessionState StorageDriveSessionState => StorageDriveSessionState.Ready;

        /// <summary>
        /// Both devices share a Vid and differ in Pid, so their (Vid, Pid) pairs are distinct.
        /// </summary>
        private readonly IUsbDevice[] usbDevices =
        {
            new DemoUsbDevice("Demo keyboard", 0x1234, 0x0001),
            new DemoUsbDevice("Demo flash drive", 0x1234, 0x0002)
        };

        private readonly IStorageDrive[] drives = { new DemoStorageDrive("C:", "Local disk") };
    }

    // An in-memory device: a connect or disconnect is reported a moment later, as a session
    // reports it once the remote side has answered.
    public abstract class DemoDevice<TState>
    {
        protected DemoDevice(string name, TState state)
        {
            Name = name;
            State = state;
        }

        public string Name { get; }
        /// <summary>
        /// Only the constructor and Change set the state.
        /// </summary>
        public TState State { get; private set; }
        public event EventHandler Connected;
        public event EventHandler Disconnected;

        /// <summary>
        /// Sets the pending state at once, then after one second sets the final state and raises
        /// the matching event. DispatcherTimer ticks on the dispatcher of the thread that created
        /// it, so this must be called on a thread with a running dispatcher, here the UI thread.
        /// Each call starts its own timer: a Connect followed within the second by a Disconnect
        /// ends Available, after raising Connected and then Disconnected.
        /// </summary>
        protected void Change(TState pending, TState done, bool connected)
        {
            State = pending;
            var timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            timer.Tick += (sender, e) =>
            {
                // Stopping first makes each timer fire only once.
                timer.Stop();
                // The state is final before handlers run, so they read Connected or Available, not
                // the pending value.
                State = done;
                (connected ? Connected : Disconnected)?.Invoke(this, EventArgs.Empty);
            };
            timer.Start();
        }
    }

    public class DemoUsbDevice : DemoDevice<UsbDeviceState>, IUsbDevice
    {
        public DemoUsbDevice(string name, int vid, int pid) : base(name, UsbDeviceState.Available)
        {
            Vid = vid;
            Pid = pid;
        }

        public int Vid { get; }
        public int Pid { get; }
        /// <summary>
        /// Always returns true; the change completes a second later with the Connected event.
        /// </summary>
        public bool Connect()
        {
            Change(UsbDeviceState.Connecting, UsbDeviceState.Connected, true);
            return true;
        }

        /// <summary>
        /// Disconnect lands back on Available, not Unavailable.
        /// </summary>
        public void Disconnect() => Change(UsbDeviceState.Disconnecting, UsbDeviceState.Available, false);
    }

    public class DemoStorageDrive : DemoDevice<StorageDriveState>, IStorageDrive
    {
        public DemoStorageDrive(string name, string description) : base(name, StorageDriveState.Available)
        {
            Description = description;
        }

        public string Description { get; }
        /// <summary>
        /// Same timing as the USB device: true at once, and Connected a second later.
        /// </summary>
        public bool Connect()
        {
            Change(StorageDriveState.Connecting, StorageDriveState.Connected, true);
            return true;
        }

        public void Disconnect() => Change(StorageDriveState.Disconnecting, StorageDriveState.Available, false);
    }
}
