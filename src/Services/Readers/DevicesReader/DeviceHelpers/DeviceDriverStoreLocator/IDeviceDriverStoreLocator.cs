namespace Installer.Core.Services.Readers.DevicesReader.DeviceHelpers.DeviceDriverStoreLocator;

public interface IDeviceDriverStoreLocator
{
    /// <summary>
    /// The path in the DriverStore of the INF file that a device was installed from (such as oem12.inf), or null.
    /// </summary>
    string Locate(string infFileName);
}
