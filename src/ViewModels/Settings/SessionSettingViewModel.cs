/*
 * Presents one session's USB devices and storage drives in the settings view and keeps the
 * session-wide USB auto-connect switches in step with the per-device lists. LoadingDevicesCommand
 * and LoadingDrivesCommand rebuild the two collections from what the session enumerates, wrapping
 * each item in its own view model. Each USB view model raises an event when the user turns off
 * auto-connect for one device. The handlers here then turn off the matching session-wide switch
 * and move every enumerated device into the per-device list, so the other devices stay selected.
 * Global and per-device settings are written both to the live session and to its preference store.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Prism.Commands;
using Prism.Mvvm;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;
using EvteTo.Horizon.Client.Extensions;

namespace EvteTo.Horizon.Client.Remote.ViewModels.Settings
{
    public class SessionSettingViewModel : BindableBase
    {
        protected readonly IContentDialogService contentDialogService;
        protected IGroupPolicies groupPolicies;
        protected ISession session;
        protected ILogger logger;
        protected IStringLocalizer localizer;
        protected List<IRunningApplication> runningApps;

        private ObservableCollection<UsbDeviceViewModel> usbDevices = new ObservableCollection<UsbDeviceViewModel>();
        private ObservableCollection<StorageDriveViewModel> storageDrives = new ObservableCollection<StorageDriveViewModel>();
        private DelegateCommand? loadingDevicesCommand;
        private DelegateCommand? loadingDrivesCommand;

        public SessionSettingViewModel(
            IGroupPolicies groupPolicies,
            IContentDialogService contentDialogService,
            ILogger logger,
            IStringLocalizer localizer,
            ISession session)
        {
            this.groupPolicies = groupPolicies;
            this.contentDialogService = contentDialogService;
            this.session = session;
            this.logger = logger;
            this.localizer = localizer;
        }

        public virtual string Name => session.Name;

        /// <summary>
        /// Shown only when USB redirection is installed, the toolbar-menu policy does not hide it,
        /// and the session is neither an application nor a collaboration session. Comparing with
        /// true treats a null policy value as not installed in the first test and as not hidden in
        /// the second.
        /// </summary>
        public virtual bool UsbDevicesVisible =>
            (groupPolicies.UsbRedirInstalled == true) &&
            (groupPolicies.HideConnectUsbDeviceInDesktopToolbarMenu != true) &&
            !session.IsApplication &&
            !session.IsCollaboration;

        public virtual List<IRunningApplication> RunningApps => runningApps;

        public ObservableCollection<UsbDeviceViewModel> UsbDevices => usbDevices;

        public ObservableCollection<StorageDriveViewModel> StorageDrives => storageDrives;

        /// <summary>
        /// Copies each enumerated device's vendor and product id into the preference's startup
        /// list, then hands the whole list to the session so both hold the same set.
        /// </summary>
        private void AddAllAutoConnectUsbDevicesOnStartup()
        {
            foreach (var device in session.EnumerateUsbDevices())
            {
                session.Preference.AddAutoConnectUsbDeviceOnStartup(device.Vid, device.Pid);
            }
            session.SetAutoConnectUsbDevicesOnStartup(session.Preference.AutoConnectUsbDevicesOnStartup);
        }

        /// <summary>
        /// Empties the startup list; the session receives null rather than an empty list.
        /// </summary>
        private void ClearAutoConnectUsbDeviceOnStartup()
        {
            session.Preference.ClearAutoConnectUsbDeviceOnStartup();
            session.SetAutoConnectUsbDevicesOnStartup(null);
        }

        /// <summary>
        /// Each device's description depends on the session-wide switches, so every device view
        /// model is told to refresh its texts.
        /// </summary>
        private void RaiseAllAutoConnectDescChanged()
        {
            foreach (UsbDeviceViewModel usbDevice in this.UsbDevices)
            {
                usbDevice.AutoConnectDescChanged();
            }
        }

        /// <summary>
        /// Example: the startup switch is on, devices A, B and C are enumerated, and the user
        /// unchecks B. This handler turns the switch off and adds A, B and C to the list, and B's
        /// own setter then removes B, leaving A and C. When the switch is already off, nothing
        /// changes here.
        /// </summary>
        private void HandleDeviceAutoConnectOnStartupTurnFalse(object sender, EventArgs e)
        {
            if (this.AutoConnectUsbOnStartup == true)
            {
                this.AutoConnectUsbOnStartup = false;
                AddAllAutoConnectUsbDevicesOnStartup();
                RaiseAllAutoConnectDescChanged();
            }
        }

        private void HandleDeviceAutoConnectOnInsertTurnFalse(object sender, EventArgs e)
        {
            if (this.AutoConnectUsbOnInsert == true)
            {
                this.AutoConnectUsbOnInsert = false;
                AddAllAutoConnectUsbDevicesOnInsert();
                RaiseAllAutoConnectDescChanged();
            }
        }

        public virtual bool AutoConnectUsbOnStartup
        {
            get => session.AutoConnectUsbOnStartup;
            // Writes the switch to the live session and to the preference. Turning it on empties
            // the per-device startup list unless policy disables the filter feature, because an on
            // switch already makes every device report true.
            set
            {
                session.AutoConnectUsbOnStartup = value;
                session.Preference.AutoConnectUsbOnStartup = value;
                if (value == true && groupPolicies.IsFeatureDisabled(Features.UsbAutoConnectOnStartupFilter) == false)
                {
                    ClearAutoConnectUsbDeviceOnStartup();
                }
                this.RaisePropertyChanged(nameof(AutoConnectUsbOnStartup));
                RaiseAllAutoConnectDescChanged();
            }
        }

        /// <summary>
        /// Editable only when group policy sets no value; a policy value fixes the switch.
        /// </summary>
        public virtual bool AutoConnectUsbOnStartupEnabled => this.groupPolicies?.AutoConnectUsbOnStartup == null;

        public void AddAllAutoConnectUsbDevicesOnInsert()
        {
            foreach (var device in session.EnumerateUsbDevices())
            {
                session.Preference.AddAutoConnectUsbDeviceOnInsert(device.Vid, device.Pid);
            }
            session.SetAutoConnectUsbDevicesOnInsert(session.Preference.AutoConnectUsbDevicesOnInsert);
        }

        public void ClearAutoConnectUsbDeviceOnInsert()
        {
            session.Preference.ClearAutoConnectUsbDeviceOnInsert();
            session.SetAutoConnectUsbDevicesOnInsert(null);
        }

        public virtual bool AutoConnectUsbOnInsert
        {
            get => session.AutoConnectUsbOnInsert;
            set
            {
                session.AutoConnectUsbOnInsert = value;
                session.Preference.AutoConnectUsbOnInsert = value;
                if (value == true && groupPolicies.IsFeatureDisabled(Features.UsbAutoConnectOnStartupFilter) == false)
                {
                    ClearAutoConnectUsbDeviceOnInsert();
                }
                this.RaisePropertyChanged(nameof(AutoConnectUsbOnInsert));
                RaiseAllAutoConnectDescChanged();
            }
        }

        /// <summary>
        /// Same rule as the startup switch: editable only while policy leaves the value null.
        /// </summary>
        public virtual bool AutoConnectUsbOnInsertEnabled => groupPolicies.AutoConnectUsbOnInsert == null;

        /// <summary>
        /// When the USB session is ready but no device view models are loaded, this shows a
        /// no-devices text instead of the ready state. It reads the loaded collection, so it is
        /// current only after LoadingDevicesCommand has run.
        /// </summary>
        public string UsbSessionStateText
        {
            get
            {
                if (session.UsbSessionState == UsbSessionState.Ready &&
                    !this.usbDevices.Any())
                {
                    return localizer["UsbSessionState.NoDevices"];
                }
                return session.UsbSessionState.GetDescription(localizer);
            }
        }

        public string StorageDriveSessionStateText
        {
            get
            {
                if (session.StorageDriveSessionState == StorageDriveSessionState.Ready &&
                    !storageDrives.Any())
                {
                    return localizer["StorageDriveSessionState.NotAvailable"];
                }
                return session.StorageDriveSessionState.GetDescription(localizer);
            }
        }

        /// <summary>
        /// Disposes the old device view models before clearing, since each one owns its device
        /// wrapper, then builds one view model per enumerated device and subscribes to its turn-off
        /// events. The final notifications refresh both switches and the state text, which depends
        /// on whether the rebuilt list is empty.
        /// </summary>
        public DelegateCommand LoadingDevicesCommand => loadingDevicesCommand ??= new DelegateCommand(() =>
            {
                foreach (var usbDevice in this.UsbDevices)
                {
                    usbDevice.Dispose();
                }
                this.UsbDevices.Clear();
                foreach (var device in session.EnumerateUsbDevices())
                {
                    var viewModel = new UsbDeviceViewModel(device, session, this.groupPolicies, contentDialogService, localizer, logger);
                    viewModel.AutoConnectUsbOnStartupTurnFalse += this.HandleDeviceAutoConnectOnStartupTurnFalse;
                    viewModel.AutoConnectUsbOnInsertTurnFalse += this.HandleDeviceAutoConnectOnInsertTurnFalse;
                    this.UsbDevices.Add(viewModel);
                }
                this.RaisePropertyChanged(nameof(AutoConnectUsbOnStartup));
                this.RaisePropertyChanged(nameof(AutoConnectUsbOnInsert));
                this.RaisePropertyChanged(nameof(UsbSessionStateText));
            });

        public DelegateCommand LoadingDrivesCommand => loadingDrivesCommand ??= new DelegateCommand(() =>
        {
            // Same rebuild as for USB devices: each old drive view model is disposed before the
            // list is cleared.
            foreach (var storageDrive in this.storageDrives)
            {
                storageDrive.Dispose();
            }
            this.storageDrives.Clear();
            foreach (var drive in session.EnumerateStorageDrives())
            {
                this.storageDrives.Add(new StorageDriveViewModel(drive, localizer, logger));
            }
            // The state text shows "not available" while the list is empty, so it follows the rebuilt list.
            this.RaisePropertyChanged(nameof(StorageDriveSessionStateText));
        });
    }
}
