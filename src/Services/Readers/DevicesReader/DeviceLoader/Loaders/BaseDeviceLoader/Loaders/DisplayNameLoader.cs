/*
 * Sets DisplayName from the device's friendly name, falling back to the device description when no
 * friendly name is returned.
 */
using Installer.Core.Services.Readers.DevicesReader.DeviceHelpers.DeviceManagerApi;
using Installer.Core.Services.Readers.DevicesReader.DeviceDrivers.BaseData;
using Installer.Core.Services.Readers.DevicesReader.DeviceHelpers.DevicePropertyLoader;
using Installer.Core.Services.Readers.DevicesReader.DeviceModels;

namespace Installer.Core.Services.Readers.DevicesReader.DeviceLoader.Loaders.BaseDeviceLoader.Loaders;

public class DisplayNameLoader : IBaseLoader
{
    private readonly IDevicePropertyGetter _devicePropertyGetter;

    public DisplayNameLoader(IDevicePropertyGetter devicePropertyGetter)
    {
        _devicePropertyGetter = devicePropertyGetter;
    }


    public void LoadProperty(BaseDevice baseDevice)
    {
        if (baseDevice == null)
        {
            throw new ArgumentNullException(nameof(baseDevice));
        }


        var friendlyName = _devicePropertyGetter
            .TryGetProperty<string?>(DevicePropertiesRepository.DeviceFriendlyName, baseDevice.DeviceInfo);


        // Only null triggers the fallback. An empty friendly name is kept as the display name.
        if (friendlyName == null)
        {
            var description = _devicePropertyGetter
                .TryGetProperty<string>(DevicePropertiesRepository.DeviceDesc, baseDevice.DeviceInfo);
            
                // The description is assigned without a check, so DisplayName ends up null when
                // both reads return null.
                baseDevice.DisplayName = description;
                return;
        }

        baseDevice.DisplayName = friendlyName; 
    }
}
