using Installer.Core.Services.Readers.DevicesReader.DeviceHelpers.DeviceManagerApi;

namespace Installer.Core.Services.Readers.DevicesReader.DeviceHelpers.DevicePropertyLoader;

public interface IDevicePropertyGetter
{
    /// <summary>
    /// Reads a device property converted to T, or default when the device does not have it.
    /// </summary>
    T TryGetProperty<T>(DEVPROPKEY propertyKey, DeviceInfo deviceInfo);
}
