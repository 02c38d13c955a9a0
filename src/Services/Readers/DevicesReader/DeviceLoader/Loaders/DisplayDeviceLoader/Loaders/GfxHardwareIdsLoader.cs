/*
 * Re-parses the device's existing HardwareIds as PCI identifiers by passing each one through
 * ToString and then the converter.
 */
using Installer.Core.Services.Readers.DevicesReader.DeviceHelpers.StringToIdentifierConverter;
using Installer.Core.Services.Readers.DevicesReader.DeviceDrivers.BaseData;
using Installer.Core.Services.Readers.DevicesReader.DeviceModels;

namespace Installer.Core.Services.Readers.DevicesReader.DeviceLoader.Loaders.DisplayDeviceLoader.Loaders;

public class GfxHardwareIdsLoader : IDisplayLoader
{
    private readonly IStringToIdentifierConverter _stringToIdentifierConverter;

    public GfxHardwareIdsLoader(IStringToIdentifierConverter stringToIdentifierConverter)
    {
        _stringToIdentifierConverter = stringToIdentifierConverter;
    }

    public void Load(DisplayDevice displayDevice)
    {
        if (displayDevice == null)
        {
            throw new ArgumentNullException(nameof(displayDevice));
        }

        // Select is lazy, so ToString runs during Convert. A null HardwareIds list throws
        // ArgumentNullException here.
        var hardwareIds = displayDevice.HardwareIds.Select(i => i.ToString());
        // IDs that do not convert to PCI identifiers are removed from the list.
        displayDevice.HardwareIds = _stringToIdentifierConverter.Convert(hardwareIds, Models.Enums.IdentifierType.PCI);
    }
}
