using System.Runtime.InteropServices;
using System.Text;
using Installer.Core.Services.Readers.DevicesReader.DeviceHelpers.DeviceManagerApi;
using Installer.Core.Utilities.Logging;

namespace Installer.Core.Services.Readers.DevicesReader.DeviceHelpers.DeviceDriverStoreLocator;

/// <summary>
/// Finds where in the DriverStore an installed INF file (such as oem12.inf) came from.
/// </summary>
public class DeviceDriverStoreLocator : IDeviceDriverStoreLocator
{
    public string Locate(string infFileName)
    {
        try
        {
            var buffer = new StringBuilder(260);
            if (SetupApi.SetupGetInfDriverStoreLocation(infFileName, IntPtr.Zero, null, buffer, (uint)buffer.Capacity, out uint requiredSize))
            {
                return buffer.ToString();
            }

            if (Marshal.GetLastWin32Error() == SetupApi.ErrorInsufficientBuffer)
            {
                buffer = new StringBuilder((int)requiredSize);
                if (SetupApi.SetupGetInfDriverStoreLocation(infFileName, IntPtr.Zero, null, buffer, requiredSize, out _))
                {
                    return buffer.ToString();
                }
            }

            Logger.Warning($"The DriverStore location of \"{infFileName}\" was not found (error {Marshal.GetLastWin32Error()}).");
        }
        catch (Exception e)
        {
            Logger.Exception(e, $"Something went wrong while locating \"{infFileName}\" in DriverStore");
        }

        return null;
    }
}
