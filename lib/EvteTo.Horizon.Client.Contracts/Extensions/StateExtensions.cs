/*
 * Turns device and drive states into yes/no checks and builds localized texts from fixed keys.
 * Connecting and Disconnecting count as pending, and every state but Unavailable counts as
 * available, so a pending device is also available.
 */
using System;
using Microsoft.Extensions.Localization;
using EvteTo.Horizon.Client.Contracts;

namespace EvteTo.Horizon.Client.Extensions
{
    public static class StateExtensions
    {
        /// <summary>
        /// The localized text of an enum value, under the key "EnumName.Value".
        /// </summary>
        public static string GetDescription<T>(this T value, IStringLocalizer localizer) where T : struct, Enum
        {
            // UsbDeviceState.Connected looks up the key "UsbDeviceState.Connected"; the
            // LocalizedString converts implicitly to its value.
            return localizer[$"{typeof(T).Name}.{value}"];
        }

        public static bool IsAvailable(this UsbDeviceState state) => state != UsbDeviceState.Unavailable;

        public static bool IsPending(this UsbDeviceState state) =>
            state == UsbDeviceState.Connecting || state == UsbDeviceState.Disconnecting;

        public static bool IsConnected(this UsbDeviceState state) => state == UsbDeviceState.Connected;

        public static bool IsAvailable(this StorageDriveState state) => state != StorageDriveState.Unavailable;

        public static bool IsPending(this StorageDriveState state) =>
            state == StorageDriveState.Connecting || state == StorageDriveState.Disconnecting;

        public static bool IsConnected(this StorageDriveState state) => state == StorageDriveState.Connected;

        /// <summary>
        /// The disconnect confirmation for a desktop or application session, telling when the
        /// session is logged off if that is set.
        /// </summary>
        public static string GetDisconnectPrompt(this int logoffAfterDisconnectMins, IStringLocalizer localizer, bool isApplication)
        {
            var session = localizer[isApplication ? "ApplicationSession.Text" : "DesktopSession.Text"];
            // With a localizer that returns keys unchanged, such as the demo's, the format string
            // has no placeholder, so the key text itself comes back.
            var prompt = string.Format(localizer["DisconnectFromSession.Format"], session);
            // With 15 minutes, the logoff sentence is appended after a space; with 0 or a negative
            // value, it is left out.
            return logoffAfterDisconnectMins > 0
                ? prompt + " " + string.Format(localizer["LogoffAfterDisconnect.Format"], logoffAfterDisconnectMins)
                : prompt;
        }
    }
}
