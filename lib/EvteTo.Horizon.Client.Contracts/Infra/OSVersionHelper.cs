using System;
using Microsoft.Win32;

namespace EvteTo.Horizon.Client.Infra
{
    public static class OSVersionHelper
    {
        /// <summary>
        /// Windows Server 2012 R2 is version 6.3 with a server product type.
        /// </summary>
        public static bool IsWindowsServer2012R2 =>
            OperatingSystem.IsWindows() &&
            Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor == 3 &&
            (Registry.GetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\ProductOptions", "ProductType", null) as string) != "WinNT";
    }
}
