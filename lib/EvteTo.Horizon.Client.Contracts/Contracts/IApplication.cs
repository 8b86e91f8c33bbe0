using Microsoft.Extensions.Logging;
using EvteTo.Horizon.Client.Contracts.Preferences;

namespace EvteTo.Horizon.Client.Contracts
{
    /// <summary>
    /// The running client as the module sees it: its logging, policies and user preferences.
    /// </summary>
    public interface IApplication
    {
        ILogger GetLogger(string name);

        IGroupPolicies Policies { get; }

        IPreference Preference { get; }

        /// <summary>
        /// Started for an unattended run, with no user to answer prompts.
        /// </summary>
        bool Unattended { get; }

        bool NonInteractive { get; }
    }

    /// <summary>
    /// Administrator policies. A null value means the policy is not set.
    /// </summary>
    public interface IGroupPolicies
    {
        bool? EnableShade { get; }
        bool? PinTheShade { get; }
        bool? AlwaysOnTop { get; }
        bool? AutomaticInputFocus { get; }
        bool? EnableRelativeMouse { get; }
        bool? DisableDisconnectMessages { get; }
        bool? DisableSharing { get; }
        bool? DisableDisplayNetworkState { get; }
        bool? ShowBluetoothIcon { get; }
        bool? HideResetDesktopInDesktopToolbarMenu { get; }
        bool? HideRestartDesktopInDesktopToolbarMenu { get; }
        bool? HideHelpInDesktopToolbarMenu { get; }
        bool? HideSettingsInDesktopToolbarMenu { get; }
        bool? HideConnectUsbDeviceInDesktopToolbarMenu { get; }
        bool? UsbRedirInstalled { get; }
        bool? AutoConnectUsbOnStartup { get; }
        bool? AutoConnectUsbOnInsert { get; }
        bool TabletMode { get; }

        bool IsFeatureDisabled(Features feature);
    }

    public enum Features
    {
        UsbAutoConnectOnStartupFilter
    }
}
