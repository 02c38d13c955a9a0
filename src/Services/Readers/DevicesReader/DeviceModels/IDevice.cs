using Installer.Core.Models.InfFileApiModels.Sections.Models.Identifiers.IdentifierTypes;

namespace Installer.Core.Services.Readers.DevicesReader.DeviceModels;

/// <summary>
/// A device from Device Manager with the properties that the loaders read for it.
/// </summary>
public interface IDevice
{
    Guid ClassGuid { get; }

    string DisplayName { get; }

    string Version { get; }

    string Manufacturer { get; }

    string DeviceInstancePath { get; }

    string DriverKey { get; }

    int DeviceProblemCode { get; }

    string DeviceDriverInfPath { get; }

    string DriverStoreLocationPath { get; }

    IList<IIdentifier> HardwareIds { get; }
}
