/*
 * Supplies in-memory fakes for the session, its preference and the localizer, and a Rig that wires
 * them and Moq mocks into a RemoteWindowViewModel. FakeSessionPreference keeps the per-device
 * auto-connect lists as (Vid, Pid) pairs, and its Add methods skip a pair that is already listed.
 * FakeSession records copies of the device lists it was last handed, so tests can compare what
 * reached the session with what the preference holds. Each test class makes its own Rig, and every
 * Create call builds a view model on that Rig's one session, preference and aggregator.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging.Abstractions;
using Moq;
using Prism.Events;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;
using EvteTo.Horizon.Client.Remote.ViewModels;
using EvteTo.Horizon.Client.SDK;
using EvteTo.Horizon.Client.UI.Contracts;

namespace EvteTo.Horizon.Client.Remote.Tests
{
    // The caller's side of the module: its session, preferences, localizer and services.
    public class FakeSessionPreference : ISessionPreference
    {
        public IList<int> SelectedMonitors { get; } = new List<int>();
        public int LastMonitorIndex { get; set; }
        public bool AutoConnectUsbOnStartup { get; set; }
        public bool AutoConnectUsbOnInsert { get; set; }
        public IList<(int Vid, int Pid)> AutoConnectUsbDevicesOnStartup { get; } = new List<(int Vid, int Pid)>();
        public IList<(int Vid, int Pid)> AutoConnectUsbDevicesOnInsert { get; } = new List<(int Vid, int Pid)>();

        /// <summary>
        /// Adding goes through the helper so that a listed pair is never added twice; Remove and
        /// Clear act on the list directly, and removing a pair that isn't there does nothing.
        /// </summary>
        public void AddAutoConnectUsbDeviceOnStartup(int vid, int pid) => Add(AutoConnectUsbDevicesOnStartup, vid, pid);
        public void RemoveAutoConnectUsbDeviceOnStartup(int vid, int pid) => AutoConnectUsbDevicesOnStartup.Remove((vid, pid));
        public void ClearAutoConnectUsbDeviceOnStartup() => AutoConnectUsbDevicesOnStartup.Clear();
        public void AddAutoConnectUsbDeviceOnInsert(int vid, int pid) => Add(AutoConnectUsbDevicesOnInsert, vid, pid);
        public void RemoveAutoConnectUsbDeviceOnInsert(int vid, int pid) => AutoConnectUsbDevicesOnInsert.Remove((vid, pid));
        public void ClearAutoConnectUsbDeviceOnInsert() => AutoConnectUsbDevicesOnInsert.Clear();

        /// <summary>
        /// Contains on value tuples compares both fields, so (1, 10) and (1, 20) count as two
        /// different devices.
        /// </summary>
        private static void Add(IList<(int Vid, int Pid)> list, int vid, int pid)
        {
            if (!list.Contains((vid, pid)))
            {
                list.Add((vid, pid));
            }
        }
    }

    public class FakeSession : ISession
    {
        /// <summary>
        /// This default Id equals the HorizonSession Id in Rig, and the resolution test uses a
        /// different Id to stand for another desktop.
        /// </summary>
        public string Id { get; set; } = "desktop-1";
        public string Name { get; set; } = "Desktop";
        public bool IsApplication { get; set; }
        public bool IsCollaboration { get; set; }
        public bool InPrelaunchMode => false;
        public DesktopLayout DesktopLayout => DesktopLayout.Maximized;
        public int LogoffAfterDisconnectMins => 0;
        public bool RelativeMouseEnabled { get; set; }
        /// <summary>
        /// No server; the settings-dialog setup in RemoteWindowTests still matches because
        /// It.IsAny&lt;IServer&gt;() accepts null.
        /// </summary>
        public IServer Server => null;
        public ISessionPreference Preference => Prefs;
        /// <summary>
        /// Preference returns this same object, typed as the fake so that tests can read and fill
        /// its lists and flags directly.
        /// </summary>
        public FakeSessionPreference Prefs { get; } = new FakeSessionPreference();
        public bool AutoConnectUsbOnStartup { get; set; }
        public bool AutoConnectUsbOnInsert { get; set; }
        // What the session was last told; null clears its per-device list.
        public IList<(int Vid, int Pid)> StartupDevices { get; private set; }
        public IList<(int Vid, int Pid)> InsertDevices { get; private set; }
        /// <summary>
        /// The enumerate methods hand out these lists themselves, so devices or drives that a test
        /// adds before loading are what the settings page sees.
        /// </summary>
        public List<IUsbDevice> UsbDevices { get; } = new List<IUsbDevice>();
        public List<IStorageDrive> Drives { get; } = new List<IStorageDrive>();
        public UsbSessionState UsbSessionState => UsbSessionState.Ready;
        public StorageDriveSessionState StorageDriveSessionState => StorageDriveSessionState.Ready;

        public void RequestGrab(int delay) { }
        /// <summary>
        /// ToList copies the list, so later edits to the caller's list don't change what a test
        /// asserts; null stays null.
        /// </summary>
        public void SetAutoConnectUsbDevicesOnStartup(IList<(int Vid, int Pid)> devices) => StartupDevices = devices?.ToList();
        public void SetAutoConnectUsbDevicesOnInsert(IList<(int Vid, int Pid)> devices) => InsertDevices = devices?.ToList();
        public IEnumerable<IUsbDevice> EnumerateUsbDevices() => UsbDevices;
        public IEnumerable<IStorageDrive> EnumerateStorageDrives() => Drives;

        /// <summary>
        /// Mock.Of with this predicate gives a device whose Vid, Pid, Name and State return fixed
        /// values, e.g. Usb(1, 10) is named "usb 1:10" and always reports Available; tests that
        /// need a changing state build their own Mock&lt;IUsbDevice&gt;.
        /// </summary>
        public static IUsbDevice Usb(int vid, int pid) =>
            Mock.Of<IUsbDevice>(d => d.Vid == vid && d.Pid == pid && d.Name == $"usb {vid}:{pid}" && d.State == UsbDeviceState.Available);
    }

    // Gives the key back; with arguments, the key followed by them in brackets.
    public class FakeLocalizer : IStringLocalizer
    {
        /// <summary>
        /// For example, "FileCopyError.Text" comes back unchanged, so tests can compare texts with
        /// bare resource keys.
        /// </summary>
        public LocalizedString this[string name] => new LocalizedString(name, name);
        /// <summary>
        /// The join uses "," with no spaces: key "UsbDevice.AutoConnect" with argument
        /// "UsbDevice.AutoConnect.WhenStartup" gives
        /// "UsbDevice.AutoConnect(UsbDevice.AutoConnect.WhenStartup)".
        /// </summary>
        public LocalizedString this[string name, params object[] arguments] =>
            new LocalizedString(name, $"{name}({string.Join(",", arguments)})");
        public IEnumerable<LocalizedString> GetAllStrings(bool includeParentCultures) => Enumerable.Empty<LocalizedString>();
    }

    // One desktop session and the services that its window view model is built with.
    public class Rig
    {
        /// <summary>
        /// These are loose mocks, so any member a test doesn't set up returns its default, such as
        /// false for bool or null for bool?.
        /// </summary>
        public Mock<IGroupPolicies> Policies { get; } = new Mock<IGroupPolicies>();
        public Mock<IPreference> Preference { get; } = new Mock<IPreference>();
        public FakeSession Session { get; } = new FakeSession();
        public HorizonSession HzSession { get; } = new HorizonSession { Id = "desktop-1" };
        public EventAggregator Events { get; }
        public FakeLocalizer Localizer { get; } = new FakeLocalizer();
        public Mock<IServerSettingsViewService> SettingsView { get; } = new Mock<IServerSettingsViewService>();
        public Mock<IServerService> ServerService { get; } = new Mock<IServerService>();
        public Mock<IHotKeyService> HotKeys { get; } = new Mock<IHotKeyService>();

        public Rig()
        {
            // No context: the aggregator then runs UIThread subscribers at once.
            SynchronizationContext.SetSynchronizationContext(null);
            Events = new EventAggregator();
            // SetupAllProperties makes every IPreference property keep the last value assigned, so
            // tests can set values on Preference.Object and the view models read them back.
            Preference.SetupAllProperties();
        }

        /// <summary>
        /// The IApplication mock returns a NullLogger for any name and hands out the Rig's policies
        /// and preference mocks, so setups made before or after Create both reach the view model.
        /// </summary>
        public RemoteWindowViewModel Create()
        {
            var app = new Mock<IApplication>();
            app.Setup(a => a.GetLogger(It.IsAny<string>())).Returns(NullLogger.Instance);
            app.Setup(a => a.Policies).Returns(Policies.Object);
            app.Setup(a => a.Preference).Returns(Preference.Object);
            // The Mock.Of predicate makes CanShowMainWindow return true; the other Mock.Of
            // services return defaults for every member.
            return new RemoteWindowViewModel(app.Object, Session, HzSession, Events, Localizer, null, null,
                Mock.Of<IApplicationService>(s => s.CanShowMainWindow), null, Mock.Of<INotificationService>(), null,
                SettingsView.Object, ServerService.Object, Mock.Of<IAboutViewService>(), HotKeys.Object,
                Mock.Of<IKeyboardService>(), Mock.Of<ILauncherService>(), Mock.Of<IInfoBarService>());
        }
    }
}
