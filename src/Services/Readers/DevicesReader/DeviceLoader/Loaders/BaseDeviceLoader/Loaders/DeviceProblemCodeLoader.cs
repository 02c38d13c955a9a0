/*
 * Reads the device's problem code as a uint and stores it as an int on the BaseDevice.
 */
using Installer.Core.Services.Readers.DevicesReader.DeviceHelpers.DeviceManagerApi;
using Installer.Core.Services.Readers.DevicesReader.DeviceDrivers.BaseData;
using Installer.Core.Services.Readers.DevicesReader.DeviceHelpers.DevicePropertyLoader;
using Installer.Core.Services.Readers.DevicesReader.DeviceModels;

namespace Installer.Core.Services.Readers.DevicesReader.DeviceLoader.Loaders.BaseDeviceLoader.Loaders;

public class DeviceProblemCodeLoader : IBaseLoader
{
    private readonly IDevicePropertyGetter _devicePropertyGetter;

    public DeviceProblemCodeLoader(IDevicePropertyGetter devicePropertyGetter)
    {
        _devicePropertyGetter = devicePropertyGetter;
    }

    public void LoadProperty(BaseDevice baseDevice)
    {
        if (baseDevice == null)
        {
            throw new ArgumentNullException(nameof(baseDevice));
        }

        // Convert.ToInt32(uint) throws OverflowException for any value above 2147483647 rather
        // than wrapping it to a negative number.
        baseDevice.DeviceProblemCode = Convert.ToInt32(
            _devicePropertyGetter.TryGetProperty<uint>(DevicePropertiesRepository.DeviceProblemCode, baseDevice.DeviceInfo));
    }
}
