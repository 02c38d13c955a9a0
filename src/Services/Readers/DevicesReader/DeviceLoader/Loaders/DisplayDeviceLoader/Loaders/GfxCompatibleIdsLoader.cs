/*
 * Reads the device's compatible IDs and, when they are present, converts them to PCI identifiers
 * and stores them as CompatibleIds.
 */
using Installer.Core.Services.Readers.DevicesReader.DeviceHelpers.DeviceManagerApi;
using Installer.Core.Services.Readers.DevicesReader.DeviceDrivers.BaseData;
using Installer.Core.Services.Readers.DevicesReader.DeviceHelpers.StringToIdentifierConverter;
using Installer.Core.Services.Readers.DevicesReader.DeviceHelpers.DevicePropertyLoader;
using Installer.Core.Services.Readers.DevicesReader.DeviceModels;
using Installer.Core.Utilities.Logging;

namespace Installer.Core.Services.Readers.DevicesReader.DeviceLoader.Loaders.DisplayDeviceLoader.Loaders;

public class GfxCompatibleIdsLoader : IDisplayLoader
{
    private readonly IDevicePropertyGetter _devicePropertyGetter;
    private readonly IStringToIdentifierConverter _stringToIdentifierConverter;

    public GfxCompatibleIdsLoader(IDevicePropertyGetter devicePropertyGetter, IStringToIdentifierConverter stringToIdentifierConverter)
    {
        _devicePropertyGetter = devicePropertyGetter;
        _stringToIdentifierConverter = stringToIdentifierConverter;
    }

    public void Load(DisplayDevice displayDevice)
    {
        if (displayDevice == null)
        {
            throw new ArgumentNullException(nameof(displayDevice));
        }

        var deviceCompatibleIds = _devicePropertyGetter
            .TryGetProperty<IEnumerable<string>?>(
                DevicePropertiesRepository.DeviceCompatibleIds, displayDevice.DeviceInfo);

        // An absent property leaves CompatibleIds as it was.
        if (deviceCompatibleIds == null)
        {
            return;
        }

        // Strings the factory cannot turn into PCI identifiers are dropped, and the order is not
        // kept. Converter exceptions are logged there and propagate out of Load.
        displayDevice.CompatibleIds = _stringToIdentifierConverter.Convert(deviceCompatibleIds, Models.Enums.IdentifierType.PCI);
    }
}
