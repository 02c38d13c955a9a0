/*
 * Reads the device's matching device ID string and turns it into a single PCI identifier.
 */
using Installer.Core.Services.Readers.DevicesReader.DeviceHelpers.DeviceManagerApi;
using Installer.Core.Services.Readers.DevicesReader.DeviceDrivers.BaseData;
using Installer.Core.Services.Readers.DevicesReader.DeviceHelpers.DevicePropertyLoader;
using Installer.Core.Services.Readers.DevicesReader.DeviceModels;
using Installer.Core.Models.InfFileApiModels.Sections.Models.Identifiers.Factory;

namespace Installer.Core.Services.Readers.DevicesReader.DeviceLoader.Loaders.DisplayDeviceLoader.Loaders;

public class GfxMatchingDeviceIdLoader : IDisplayLoader
{
    private readonly IDevicePropertyGetter _devicePropertyGetter;
    private readonly IIdentifierFactory _identifierFactory;

    public GfxMatchingDeviceIdLoader(IDevicePropertyGetter devicePropertyGetter, IIdentifierFactory identifierFactory)
    {
        _devicePropertyGetter = devicePropertyGetter;
        _identifierFactory = identifierFactory;
    }

    public void Load(DisplayDevice displayDevice)
    {
        if (displayDevice == null)
        {
            throw new ArgumentNullException(nameof(displayDevice));
        }

        // No null check is made. Whatever the getter returns goes straight to the factory.
        var matchingDeviceId = _devicePropertyGetter.TryGetProperty<string>(DevicePropertiesRepository.DeviceMatchingDeviceId, displayDevice.DeviceInfo);
        // The factory result is stored as is, including null.
        displayDevice.MatchingDeviceId = _identifierFactory.CreateIdentifier(matchingDeviceId, Models.Enums.IdentifierType.PCI);
    }
}
