/*
 * Wraps one storage drive for a settings list, exposing its name, description, state text and a
 * connect toggle. Setting IsConnected starts a connect or disconnect on the drive and marks the
 * item pending, which disables it. The drive's Connected and Disconnected events then clear the
 * pending mark, record the new state and refresh the bound properties. Dispose releases the drive
 * when the drive is disposable.
 */
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Prism.Mvvm;
using System;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Extensions;

namespace EvteTo.Horizon.Client.Remote.ViewModels.Settings
{
    public class StorageDriveViewModel: BindableBase, IDisposable
    {
        private IStringLocalizer localizer;
        private IStorageDrive storageDrive;
        private ILogger logger;
        private bool isPending = false;
        private bool isConnected = false;
        private bool disposed;

        public string Name => storageDrive.Name;

        public string Description => storageDrive.Description;

        public string StorageDriveStateText => storageDrive.State.GetDescription(localizer);

        public bool IsAvailable => storageDrive.State.IsAvailable();

        /// <summary>
        /// False while a connect or disconnect is in progress, so the toggle cannot be flipped
        /// again before the drive reports back.
        /// </summary>
        public bool IsEnabled => storageDrive.State.IsAvailable() && !isPending;

        public bool IsConnected
        {
            get => this.isConnected;
            set
            {
                // A successful Connect call settles the state at once; a disconnect stays pending
                // until the Disconnected event arrives.
                isPending = true;
                if (value)
                {
                    this.logger.LogDebug("Connect to storage drive " + storageDrive.Name);
                    if (storageDrive.Connect())
                    {
                        isPending = false;
                        this.isConnected = true;
                    }
                }
                else
                {
                    this.logger.LogDebug("Disconnect to storage drive " + storageDrive.Name);
                    storageDrive.Disconnect();
                }
                this.RaisePropertyChanged(nameof(IsEnabled));
            }
        }

        public StorageDriveViewModel(IStorageDrive storageDrive, IStringLocalizer localizer, ILogger logger)
        {
            this.storageDrive = storageDrive;
            this.logger = logger;
            this.localizer = localizer;
            // The starting state comes from the drive itself, so an item created during an
            // operation starts disabled.
            isPending = storageDrive.State.IsPending();
            isConnected = storageDrive.State.IsConnected();
            this.storageDrive.Connected += (s, e) => OnConnectionStateChanged(true);
            this.storageDrive.Disconnected += (s, e) => OnConnectionStateChanged(false);
        }

        private void OnConnectionStateChanged(bool connected)
        {
            isPending = false;
            this.isConnected = connected;
            this.RaisePropertyChanged(nameof(IsConnected));
            this.RaisePropertyChanged(nameof(IsEnabled));
            this.RaisePropertyChanged(nameof(StorageDriveStateText));
        }

        public void Dispose()
        {
            Dispose(true);
        }

                protected virtual void Dispose(bool disposing)
        {
            // Calls after the first do nothing.
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                (storageDrive as IDisposable)?.Dispose();
            }

            disposed = true;
        }
    }
}
