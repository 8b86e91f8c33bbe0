/*
 * Contracts for redirectable USB devices and storage drives, each with a state, Connect,
 * Disconnect and completion events, plus enums for whole-session readiness. Connect's return value
 * and the later Connected or Disconnected event are separate steps, with Connecting or
 * Disconnecting in between.
 */
using System;

namespace EvteTo.Horizon.Client.Contracts
{
    public interface IUsbDevice
    {
        string Name { get; }
        int Vid { get; }
        int Pid { get; }
        UsbDeviceState State { get; }
        bool Connect();
        void Disconnect();
        event EventHandler Connected;
        event EventHandler Disconnected;
    }

    public interface IStorageDrive
    {
        string Name { get; }
        string Description { get; }
        StorageDriveState State { get; }
        bool Connect();
        void Disconnect();
        event EventHandler Connected;
        event EventHandler Disconnected;
    }

    /// <summary>
    /// Unavailable is listed first, so it is the default value of either device state enum.
    /// </summary>
    public enum UsbDeviceState
    {
        Unavailable,
        Available,
        Connecting,
        Connected,
        Disconnecting
    }

    public enum StorageDriveState
    {
        Unavailable,
        Available,
        Connecting,
        Connected,
        Disconnecting
    }

    public enum UsbSessionState
    {
        NotReady,
        Ready,
        Unavailable
    }

    public enum StorageDriveSessionState
    {
        NotReady,
        Ready,
        Unavailable
    }
}
