/*
 * Wraps one USB device for the session settings list: its connect toggle, its state text and its
 * per-device auto-connect choices for session startup and device insertion. Each auto-connect
 * value is resolved in order from group policy, then from the session-wide switch, then from
 * whether the device's vendor and product id pair is in the preference list. Setting a value edits
 * that list and pushes the whole list to the session. Turning a value off first raises an event so
 * the owning settings view model can turn its session-wide switch off. A content dialog shows the
 * auto-connect settings with this object as its data context.
 */
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Prism.Commands;
using Prism.Mvvm;
using ModernWpf.Controls;
using System;
using System.Linq;
using System.Windows;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;
using EvteTo.Horizon.Client.Extensions;
using EvteTo.Horizon.Client.Controls.Extensions;
using EvteTo.Horizon.Client.Remote.Views.Settings;
using System.Windows.Controls;

namespace EvteTo.Horizon.Client.Remote.ViewModels.Settings
{
    public class UsbDeviceViewModel : BindableBase, IDisposable
    {
        private readonly IContentDialogService contentDialogService;
        private IStringLocalizer localizer;
        private IUsbDevice usbDevice;
        private ILogger logger;
        private ISession session;
        private IGroupPolicies groupPolicies;
        private bool isPending = false;
        private bool isConnected = false;
        private bool disposed;

        private DelegateCommand? showAutoConnectSettingDialogCommand;
        private AttachableBehavior<FrameworkElement>? autoConnectSettingControl;

        public string Name => usbDevice.Name;

        public string UsbStateText => usbDevice.State.GetDescription(localizer);

        public bool IsAvailable => usbDevice.State.IsAvailable();

        /// <summary>
        /// False while a connect or disconnect is waiting for the device's Connected or
        /// Disconnected event.
        /// </summary>
        public bool IsEnabled => usbDevice.State.IsAvailable() && !isPending;

        /// <summary>
        /// Picks the wording for startup and insert, startup only, or insert only, and passes it as
        /// the argument of a format text. With neither set the argument is empty, a case that
        /// ShouldHideDesc hides.
        /// </summary>
        public string AutoConnectDesc
        {
            get
            {
                var autoConnectDesc = "";
                if (AutoConnectUsbOnStartup && AutoConnectUsbOnInsert)
                {
                    autoConnectDesc = localizer["UsbDevice.AutoConnect.WhenStartupAndInserted"];
                }
                else if (AutoConnectUsbOnStartup)
                {
                    autoConnectDesc = localizer["UsbDevice.AutoConnect.WhenStartup"];
                }
                else if (AutoConnectUsbOnInsert)
                {
                    autoConnectDesc = localizer["UsbDevice.AutoConnect.WhenInserted"];
                }
                return localizer["UsbDevice.AutoConnect", autoConnectDesc];
            }
        }

        /// <summary>
        /// Hidden when policy disables the filter feature or when neither auto-connect applies.
        /// </summary>
        public bool ShouldHideDesc => groupPolicies.IsFeatureDisabled(Features.UsbAutoConnectOnStartupFilter) == true || (!AutoConnectUsbOnStartup && !AutoConnectUsbOnInsert);

        /// <summary>
        /// Called by the settings view model after a session-wide switch changes, because both
        /// texts read those switches through the getters below.
        /// </summary>
        public void AutoConnectDescChanged()
        {
            this.RaisePropertyChanged(nameof(AutoConnectDesc));
            this.RaisePropertyChanged(nameof(ShouldHideDesc));
        }

        /// <summary>
        /// Finds the window that contains the attached control and shows the settings dialog over
        /// it. The dialog binds back to this view model, so its checkboxes drive the setters below.
        /// </summary>
        public DelegateCommand ShowAutoConnectSettingDialogCommand => showAutoConnectSettingDialogCommand ??= new DelegateCommand(async () =>
        {
            var root = this.AutoConnectSettingControl.GetAssociatedObject<FrameworkElement>().FindAncestorOrSelf<Window>();
            var autoConnectSetting = new UsbAutoConnectSetting() { DataContext = this };
            await contentDialogService.ShowAsync(autoConnectSetting, root, root);
        });

        public IAttachableBehavior AutoConnectSettingControl => this.autoConnectSettingControl ??= new AttachableBehavior<FrameworkElement>();

        public event EventHandler AutoConnectUsbOnStartupTurnFalse;

                /// <summary>
                /// A policy value wins. Otherwise an on session-wide switch makes every device
                /// true. Otherwise membership of this device's vid and pid in the startup list
                /// decides. Example: no policy, switch off, and the list holds only (0x1234,
                /// 0x5678); this device is true only if its vid and pid are exactly those.
                /// </summary>
                public bool AutoConnectUsbOnStartup
        {
            get
            {
                if (groupPolicies.AutoConnectUsbOnStartup != null)
                {
                    return groupPolicies.AutoConnectUsbOnStartup ?? false;
                }
                else if (session.AutoConnectUsbOnStartup)
                {
                    return true;
                }
                else
                {
                    return session.Preference.AutoConnectUsbDevicesOnStartup.Any(t => t.Item1 == this.usbDevice.Vid && t.Item2 == this.usbDevice.Pid);
                }
            }
            set
            {
                if (value)
                {
                    session.Preference.AddAutoConnectUsbDeviceOnStartup(usbDevice.Vid, usbDevice.Pid);
                    // The session receives the whole updated list, not a single entry.
                    session.SetAutoConnectUsbDevicesOnStartup(session.Preference.AutoConnectUsbDevicesOnStartup);
                }
                else
                {
                    // Raised before the removal, so the owner can turn the session-wide switch off
                    // and add every device first. The removal below then takes out only this
                    // device, leaving the others selected.
                    this.AutoConnectUsbOnStartupTurnFalse?.Invoke(this, EventArgs.Empty);
                    session.Preference.RemoveAutoConnectUsbDeviceOnStartup(usbDevice.Vid, usbDevice.Pid);
                    session.SetAutoConnectUsbDevicesOnStartup(session.Preference.AutoConnectUsbDevicesOnStartup);
                }
                this.RaisePropertyChanged(nameof(AutoConnectUsbOnStartup));
                this.AutoConnectDescChanged();
            }
        }

        public bool AutoConnectUsbOnStartupEnabled => this.groupPolicies.AutoConnectUsbOnStartup == null;

        public event EventHandler AutoConnectUsbOnInsertTurnFalse;

                /// <summary>
                /// Resolved in the same order as the startup value, using the insert policy, the
                /// insert switch and the insert list.
                /// </summary>
                public bool AutoConnectUsbOnInsert
        {
            get
            {
                if (groupPolicies.AutoConnectUsbOnInsert != null)
                {
                    return groupPolicies.AutoConnectUsbOnInsert ?? false;
                }
                else if (session.AutoConnectUsbOnInsert)
                {
                    return true;
                }
                else
                {
                    return session.Preference.AutoConnectUsbDevicesOnInsert.Any(t => t.Item1 == this.usbDevice.Vid && t.Item2 == this.usbDevice.Pid);
                }
            }
            set
            {
                if (value)
                {
                    session.Preference.AddAutoConnectUsbDeviceOnInsert(usbDevice.Vid, usbDevice.Pid);
                    session.SetAutoConnectUsbDevicesOnInsert(session.Preference.AutoConnectUsbDevicesOnInsert);
                }
                else
                {
                    // Same ordering as for startup: the owner's handler runs before this device
                    // leaves the insert list.
                    this.AutoConnectUsbOnInsertTurnFalse?.Invoke(this, EventArgs.Empty);
                    session.Preference.RemoveAutoConnectUsbDeviceOnInsert(usbDevice.Vid, usbDevice.Pid);
                    session.SetAutoConnectUsbDevicesOnInsert(session.Preference.AutoConnectUsbDevicesOnInsert);
                }
                this.RaisePropertyChanged(nameof(AutoConnectUsbOnInsert));
                this.AutoConnectDescChanged();
            }
        }

        public bool AutoConnectUsbOnInsertEnabled => groupPolicies.AutoConnectUsbOnInsert == null;

        /// <summary>
        /// The settings button is hidden when the filter feature is disabled or when policy fixes
        /// both values, leaving nothing to edit.
        /// </summary>
        public bool ShouldHideSettingButton => groupPolicies.IsFeatureDisabled(Features.UsbAutoConnectOnStartupFilter) == true || (!AutoConnectUsbOnStartupEnabled && !AutoConnectUsbOnInsertEnabled);

        public bool IsConnected
        {
            get => this.isConnected;
            set
            {
                // Unlike the storage drive wrapper, even a connect stays pending here until the
                // device's Connected or Disconnected event clears it.
                isPending = true;
                if (value) {
                    this.logger.LogDebug("Connect to usb device " + usbDevice.Name);
                    usbDevice.Connect();
                } else {
                    this.logger.LogDebug("Disconnect to usb device " + usbDevice.Name);
                    usbDevice.Disconnect();
                }
                this.RaisePropertyChanged(nameof(IsEnabled));
            }
        }

        public UsbDeviceViewModel(IUsbDevice usbDevice, ISession session, IGroupPolicies groupPolicies, IContentDialogService contentDialogService, IStringLocalizer localizer, ILogger logger)
        {
            this.usbDevice = usbDevice;
            this.session = session;
            this.groupPolicies = groupPolicies;
            this.contentDialogService = contentDialogService;
            this.logger = logger;
            this.localizer = localizer;
            // The initial state comes from the device, so a device in the middle of an operation
            // starts disabled.
            isPending = usbDevice.State.IsPending();
            isConnected = usbDevice.State.IsConnected();
            this.usbDevice.Connected += (s, e) => OnConnectionStateChanged(true);
            this.usbDevice.Disconnected += (s, e) => OnConnectionStateChanged(false);
        }

        private void OnConnectionStateChanged(bool connected)
        {
            isPending = false;
            this.isConnected = connected;
            this.RaisePropertyChanged(nameof(IsConnected));
            this.RaisePropertyChanged(nameof(IsEnabled));
            this.RaisePropertyChanged(nameof(UsbStateText));
        }

        public void Dispose()
        {
            Dispose(true);
        }

                protected virtual void Dispose(bool disposing)
        {
            // Only the first call releases the device.
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                (usbDevice as IDisposable)?.Dispose();
            }

            disposed = true;
        }
    }
}
