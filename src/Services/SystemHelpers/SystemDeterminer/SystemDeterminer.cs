/*
 * Reports a server edition when the ProductName value under the registry subkey from Constants
 * contains "Server". A missing key or non-string value gives false. Registry exceptions are not
 * caught and reach the caller.
 */
using Microsoft.Win32;

namespace Installer.Core.Services.SystemHelpers.SystemDeterminer
{
    public class SystemDeterminer : ISystemDeterminer
    {
        public bool IsAnyWindowsServer()
        {
            using var key = Registry.LocalMachine.OpenSubKey(Constants.OSTypeSubPath);
            if (key?.GetValue("ProductName") is string productName &&
                (productName.Contains("Server") || productName.Contains("Windows Server"))) return true;

            return false;
        }
    }
}
