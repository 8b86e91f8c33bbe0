/*
 * Checks the session settings page of the window view model: the per-device and session-wide USB
 * auto-connect switches, how group policy overrides them, the device description text, storage
 * drive connection and when USB devices show. Each test fills the FakeSession's device and drive
 * lists and the fake preference before Create, then runs LoadingDevicesCommand or
 * LoadingDrivesCommand before reading rows. Results are read from places that must agree: the row
 * view models, the preference's lists and flags, and what the session was last told through
 * FakeSession's recorded switches and device lists.
 */
using System;
using Moq;
using Xunit;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Remote.ViewModels.Settings;

namespace EvteTo.Horizon.Client.Remote.Tests
{
    public class SessionSettingsTests
    {
        private readonly Rig rig = new Rig();

        // Un-ticking one device while the session-wide switch is on keeps every other device.
        [Fact]
        public void UntickingOneDeviceTurnsTheSwitchOffAndKeepsTheOthers()
        {
            // Three devices: (1, 10), (2, 20) and (3, 30).
            rig.Session.UsbDevices.AddRange(new[] { FakeSession.Usb(1, 10), FakeSession.Usb(2, 20), FakeSession.Usb(3, 30) });
            // Both the session and the preference switch are on while the per-device list is
            // empty, so every device counts as auto-connected at startup.
            rig.Session.AutoConnectUsbOnStartup = true;
            rig.Session.Prefs.AutoConnectUsbOnStartup = true;
            var settings = rig.Create().Settings;
            settings.LoadingDevicesCommand.Execute();

            // Unticking the middle device, (2, 20), must turn both switches off and list the other
            // two devices, (1, 10) and (3, 30), in the preference and send them to the session.
            settings.UsbDevices[1].AutoConnectUsbOnStartup = false;

            Assert.False(rig.Session.AutoConnectUsbOnStartup);
            Assert.False(rig.Session.Prefs.AutoConnectUsbOnStartup);
            // The order matches the order of the devices on the page.
            Assert.Equal(new[] { (1, 10), (3, 30) }, rig.Session.Prefs.AutoConnectUsbDevicesOnStartup);
            // StartupDevices is the copy FakeSession made when the view model sent the list.
            Assert.Equal(new[] { (1, 10), (3, 30) }, rig.Session.StartupDevices);
            // The first row stays ticked after the switch goes off because it is now listed by
            // itself.
            Assert.True(settings.UsbDevices[0].AutoConnectUsbOnStartup);
            Assert.False(settings.UsbDevices[1].AutoConnectUsbOnStartup);
        }

        [Theory]
        [InlineData(false, false)]
        [InlineData(false, true)]
        [InlineData(true, false)]
        [InlineData(true, true)]
        public void TurningTheSwitchOnClearsTheDeviceListUnlessTheFilterIsDisabled(bool insert, bool filterDisabled)
        {
            // The same policy feature is set up for the insert rows too, and the expected count
            // below depends on it in both cases.
            rig.Policies.Setup(p => p.IsFeatureDisabled(Features.UsbAutoConnectOnStartupFilter)).Returns(filterDisabled);
            var prefs = rig.Session.Prefs;
            var list = insert ? prefs.AutoConnectUsbDevicesOnInsert : prefs.AutoConnectUsbDevicesOnStartup;
            // One device is already listed, so clearing the list shows as a count of 0.
            list.Add((1, 10));
            var settings = rig.Create().Settings;

            if (insert)
                settings.AutoConnectUsbOnInsert = true;
            else
                settings.AutoConnectUsbOnStartup = true;

            // Either way, the switch must be on both in the session and in the preference.
            Assert.True(insert ? rig.Session.AutoConnectUsbOnInsert && prefs.AutoConnectUsbOnInsert
                               : rig.Session.AutoConnectUsbOnStartup && prefs.AutoConnectUsbOnStartup);
            // Worked through: with the filter enabled the list is cleared (0); with it disabled,
            // (1, 10) stays (1).
            Assert.Equal(filterDisabled ? 1 : 0, list.Count);
        }

        [Fact]
        public void PolicyWinsOverTheSwitchAndTheListAndLocksTheSetting()
        {
            // Policy says off for startup and on for insert, against a session switch that is on
            // for startup and a device listed for startup.
            rig.Policies.Setup(p => p.AutoConnectUsbOnStartup).Returns(false);
            rig.Policies.Setup(p => p.AutoConnectUsbOnInsert).Returns(true);
            rig.Session.AutoConnectUsbOnStartup = true;
            rig.Session.Prefs.AutoConnectUsbDevicesOnStartup.Add((1, 10));
            rig.Session.UsbDevices.Add(FakeSession.Usb(1, 10));
            var settings = rig.Create().Settings;
            settings.LoadingDevicesCommand.Execute();
            var device = settings.UsbDevices[0];

            // The row shows the policy values, not the switch or the list.
            Assert.False(device.AutoConnectUsbOnStartup);
            Assert.True(device.AutoConnectUsbOnInsert);
            // Under a policy no switch can be changed, neither on the row nor on the page.
            Assert.False(device.AutoConnectUsbOnStartupEnabled || device.AutoConnectUsbOnInsertEnabled);
            Assert.False(settings.AutoConnectUsbOnStartupEnabled || settings.AutoConnectUsbOnInsertEnabled);
        }

        [Theory]
        [InlineData(true, false, "WhenStartup")]
        [InlineData(false, true, "WhenInserted")]
        [InlineData(true, true, "WhenStartupAndInserted")]
        public void AutoConnectDescNamesWhenTheDeviceConnects(bool startup, bool insert, string when)
        {
            if (startup) rig.Session.Prefs.AutoConnectUsbDevicesOnStartup.Add((1, 10));
            if (insert) rig.Session.Prefs.AutoConnectUsbDevicesOnInsert.Add((1, 10));
            rig.Session.UsbDevices.Add(FakeSession.Usb(1, 10));
            var settings = rig.Create().Settings;
            settings.LoadingDevicesCommand.Execute();

            // The FakeLocalizer wraps the chosen key in the description key: startup only gives
            // WhenStartup, insert only WhenInserted, both WhenStartupAndInserted.
            Assert.Equal($"UsbDevice.AutoConnect(UsbDevice.AutoConnect.{when})", settings.UsbDevices[0].AutoConnectDesc);
            // A device listed for either case has a description, so it must not be hidden.
            Assert.False(settings.UsbDevices[0].ShouldHideDesc);
        }

        [Fact]
        public void StorageDriveStaysPendingUntilTheSessionReports()
        {
            var drive = new Mock<IStorageDrive>();
            drive.Setup(d => d.State).Returns(StorageDriveState.Available);
            // The first Connect returns true and the second false; the later steps depend on that
            // order.
            drive.SetupSequence(d => d.Connect()).Returns(true).Returns(false);
            rig.Session.Drives.Add(drive.Object);
            var settings = rig.Create().Settings;
            settings.LoadingDrivesCommand.Execute();
            var row = settings.StorageDrives[0];

            // Connect succeeds, so the row is connected and enabled at once.
            row.IsConnected = true;
            Assert.True(row.IsConnected && row.IsEnabled);

            // Turning off calls Disconnect, yet the row keeps showing connected and is disabled
            // until the drive raises Disconnected.
            row.IsConnected = false;
            drive.Verify(d => d.Disconnect());
            Assert.True(row.IsConnected);
            Assert.False(row.IsEnabled);
            drive.Raise(d => d.Disconnected += null, EventArgs.Empty);
            Assert.False(row.IsConnected);
            Assert.True(row.IsEnabled);

            // The second Connect returns false, so the row shows not connected and disabled until
            // the drive raises Connected, which sets both to true.
            row.IsConnected = true;
            Assert.False(row.IsConnected || row.IsEnabled);
            drive.Raise(d => d.Connected += null, EventArgs.Empty);
            Assert.True(row.IsConnected && row.IsEnabled);
        }

        // A row's state text follows the device's or drive's connection.
        [Fact]
        public void RowStateTextFollowsTheConnection()
        {
            // The mocks read these locals at each call, so changing them later changes what State
            // returns.
            var (usbState, driveState) = (UsbDeviceState.Available, StorageDriveState.Available);
            var usb = new Mock<IUsbDevice>();
            usb.Setup(d => d.State).Returns(() => usbState);
            var drive = new Mock<IStorageDrive>();
            drive.Setup(d => d.State).Returns(() => driveState);
            rig.Session.UsbDevices.Add(usb.Object);
            rig.Session.Drives.Add(drive.Object);
            var settings = rig.Create().Settings;
            settings.LoadingDevicesCommand.Execute();
            settings.LoadingDrivesCommand.Execute();
            string usbText = null, driveText = null;
            // The text is recorded only when a change of UsbStateText is raised, so the assertion
            // shows that the row sent the notification and not only that the text could be read.
            settings.UsbDevices[0].PropertyChanged += (s, e) => usbText = e.PropertyName == nameof(UsbDeviceViewModel.UsbStateText) ? settings.UsbDevices[0].UsbStateText : usbText;
            settings.StorageDrives[0].PropertyChanged += (s, e) => driveText = e.PropertyName == nameof(StorageDriveViewModel.StorageDriveStateText) ? settings.StorageDrives[0].StorageDriveStateText : driveText;

            (usbState, driveState) = (UsbDeviceState.Connected, StorageDriveState.Connected);
            // The states are changed before the events are raised, so the rows read the new state
            // when they react.
            usb.Raise(d => d.Connected += null, EventArgs.Empty);
            drive.Raise(d => d.Connected += null, EventArgs.Empty);

            // The FakeLocalizer returns the key, which here is the enum type name and the member
            // name.
            Assert.Equal("UsbDeviceState.Connected", usbText);
            Assert.Equal("StorageDriveState.Connected", driveText);
        }

        // The page binds the drive state text before it loads the drives.
        [Fact]
        public void DriveStateTextFollowsTheLoadedDrives()
        {
            // A drive with default members, whose State is the enum's default value.
            rig.Session.Drives.Add(Mock.Of<IStorageDrive>());
            var settings = rig.Create().Settings;
            // Before loading, the text reads NotAvailable even though FakeSession reports the
            // drive session as Ready.
            Assert.Equal("StorageDriveSessionState.NotAvailable", settings.StorageDriveSessionStateText);
            var raised = false;
            // Using |= keeps raised true once the change is seen, whatever notifications follow.
            settings.PropertyChanged += (s, e) => raised |= e.PropertyName == nameof(settings.StorageDriveSessionStateText);

            settings.LoadingDrivesCommand.Execute();

            Assert.True(raised);
            Assert.NotEqual("StorageDriveSessionState.NotAvailable", settings.StorageDriveSessionStateText);
        }

        /// <summary>
        /// Columns: the UsbRedirInstalled policy, the hide-in-toolbar policy, application,
        /// collaboration, expected. Only the first row shows devices: installed true with the hide
        /// policy unset. An unset install policy hides them, as do a true hide policy, an
        /// application session or a collaboration session.
        /// </summary>
        [Theory]
        [InlineData(true, null, false, false, true)]
        [InlineData(null, null, false, false, false)]
        [InlineData(true, true, false, false, false)]
        [InlineData(true, false, true, false, false)]
        [InlineData(true, false, false, true, false)]
        public void UsbDevicesShowOnlyWhenInstalledNotHiddenAndInAPlainDesktop(bool? installed, bool? hidden, bool application, bool collaboration, bool visible)
        {
            // Both policies are bool?, so null stands for a policy that isn't set.
            rig.Policies.Setup(p => p.UsbRedirInstalled).Returns(installed);
            rig.Policies.Setup(p => p.HideConnectUsbDeviceInDesktopToolbarMenu).Returns(hidden);
            rig.Session.IsApplication = application;
            rig.Session.IsCollaboration = collaboration;

            Assert.Equal(visible, rig.Create().Settings.UsbDevicesVisible);
        }
    }
}
