/*
 * Reads the device's driver INF path and, when one is returned, stores it and asks the driver
 * store locator to resolve the store location from that path.
 */
using Installer.Core.Services.Readers.DevicesReader.DeviceHelpers.DeviceManagerApi;
using Installer.Core.Services.Readers.DevicesReader.DeviceDrivers.BaseData;
using Installer.Core.Services.Readers.DevicesReader.DeviceHelpers.DeviceDriverStoreLocator;
using Installer.Core.Services.Readers.DevicesReader.DeviceHelpers.DevicePropertyLoader;
using Installer.Core.Services.Readers.DevicesReader.DeviceModels;

namespace Installer.Core.Services.Readers.DevicesReader.DeviceLoader.Loaders.BaseDeviceLoader.Loaders;

public class DriverStoreLocationPathLoader : IBaseLoader
{
    private readonly IDeviceDriverStoreLocator _deviceDriverStoreLocator;
    private readonly IDevicePropertyGetter _devicePropertyGetter;

    public DriverStoreLocationPathLoader(IDeviceDriverStoreLocator deviceDriverStoreLocator,
        IDevicePropertyGetter devicePropertyGetter)
    {
        _deviceDriverStoreLocator = deviceDriverStoreLocator;
        _devicePropertyGetter = devicePropertyGetter;
    }

    public void LoadProperty(BaseDevice baseDevice)
    {
        if (baseDevice == null)
        {
            throw new ArgumentNullException(nameof(baseDevice));
        }

        var devInfPath =
            _devicePropertyGetter
                .TryGetProperty<string>(DevicePropertiesRepository.DeviceDriverInfPath, baseDevice.DeviceInfo);
        
        // With no INF path, both DeviceDriverInfPath and DriverStoreLocationPath keep whatever
        // values they already had.
        if (devInfPath == null)
        {
            return;
        }

        baseDevice.DeviceDriverInfPath = devInfPath;
        // The INF path is assigned first. If Locate throws, DeviceDriverInfPath is already updated
        // but DriverStoreLocationPath is not.
        baseDevice.DriverStoreLocationPath = _deviceDriverStoreLocator.Locate(devInfPath);
    }
}
