/*
 * Declares stored user choices at three scopes. IPreference holds settings shared by every
 * session, ISessionPreference holds one session's monitor selection and USB auto-connect lists,
 * and IServerPreference holds one server's shadow-session setting. The USB lists have no setter,
 * and ISessionPreference pairs each of them with Add, Remove and Clear methods.
 */
using System.Collections.Generic;

namespace EvteTo.Horizon.Client.Contracts.Preferences
{
    /// <summary>
    /// The user's stored choices for every session.
    /// </summary>
    public interface IPreference
    {
        /// <summary>
        /// Only the list reference is read-only here; among the list properties in this interface,
        /// just SharingDirectories can be replaced as a whole.
        /// </summary>
        IList<int> AppSelectedMonitors { get; }
        IList<string> SharingDirectories { get; set; }
        bool SharingHomeDirectory { get; set; }
        bool SharingAccessRemovable { get; set; }
        bool SharingPromptSuppressed { get; set; }
        bool GeoSharingPrompt { get; set; }
        bool GeoSharingAllowed { get; set; }
        bool WebrctSuppressSharingPrompt { get; set; }
        bool WebrtcSharingAllowed { get; set; }
        bool ScreenCapturePromptSuppressed { get; set; }
        bool ShowBluetoothIcon { get; }
        bool DisableDisplayNetworkState { get; }
    }

    /// <summary>
    /// The stored choices for one session; the USB lists hold (Vid, Pid) pairs.
    /// </summary>
    public interface ISessionPreference
    {
        IList<int> SelectedMonitors { get; }
        /// <summary>
        /// LastMonitorIndex is stored apart from SelectedMonitors, and nothing in this contract
        /// ties it to an entry of that list.
        /// </summary>
        int LastMonitorIndex { get; set; }
        bool AutoConnectUsbOnStartup { get; set; }
        bool AutoConnectUsbOnInsert { get; set; }
        IList<(int Vid, int Pid)> AutoConnectUsbDevicesOnStartup { get; }
        IList<(int Vid, int Pid)> AutoConnectUsbDevicesOnInsert { get; }
        /// <summary>
        /// Each USB entry is identified by the vid and pid values passed in, matching the two tuple
        /// elements of the lists above.
        /// </summary>
        void AddAutoConnectUsbDeviceOnStartup(int vid, int pid);
        void RemoveAutoConnectUsbDeviceOnStartup(int vid, int pid);
        void ClearAutoConnectUsbDeviceOnStartup();
        void AddAutoConnectUsbDeviceOnInsert(int vid, int pid);
        void RemoveAutoConnectUsbDeviceOnInsert(int vid, int pid);
        void ClearAutoConnectUsbDeviceOnInsert();
    }

    public interface IServerPreference
    {
        bool ShadowSessionFitToViewer { get; set; }
    }
}
