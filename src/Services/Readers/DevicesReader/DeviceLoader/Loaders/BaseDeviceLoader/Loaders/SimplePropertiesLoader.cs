/*
 * Copies four string properties straight onto the BaseDevice without conversion: instance ID,
 * driver key, manufacturer and driver version. Each property is read independently. If a later
 * read throws, the properties assigned before it remain set.
 */
using Installer.Core.Services.Readers.DevicesReader.DeviceHelpers.DeviceManagerApi;
using Installer.Core.Services.Readers.DevicesReader.DeviceDrivers.BaseData;
using Installer.Core.Services.Readers.DevicesReader.DeviceHelpers.DevicePropertyLoader;
using Installer.Core.Services.Readers.DevicesReader.DeviceModels;

namespace
    Installer.Core.Services.Readers.DevicesReader.DeviceLoader.Loaders.BaseDeviceLoader.Loaders;

public class SimplePropertiesLoader : IBaseLoader
{
    private readonly IDevicePropertyGetter _devicePropertyGetter;

    public SimplePropertiesLoader(IDevicePropertyGetter devicePropertyGetter)
    {
        _devicePropertyGetter = devicePropertyGetter;
    }


    public void LoadProperty(BaseDevice baseDevice)
    {
        if (baseDevice == null)
        {
            throw new ArgumentNullException(nameof(baseDevice));
        }

        // The instance ID is stored under the name DeviceInstancePath.
        baseDevice.DeviceInstancePath =
            _devicePropertyGetter.TryGetProperty<string>(DevicePropertiesRepository.DeviceInstanceId, baseDevice.DeviceInfo);

        baseDevice.DriverKey = _devicePropertyGetter
            .TryGetProperty<string>(DevicePropertiesRepository.DeviceDriver, baseDevice.DeviceInfo);

        // Manufacturer and version are requested as nullable strings, so either may be stored as
        // null.
        baseDevice.Manufacturer = _devicePropertyGetter
            .TryGetProperty<string?>(DevicePropertiesRepository.DeviceManufacturer, baseDevice.DeviceInfo);

        baseDevice.Version = _devicePropertyGetter
            .TryGetProperty<string?>(DevicePropertiesRepository.DeviceDriverVersion, baseDevice.DeviceInfo);
    }
}
