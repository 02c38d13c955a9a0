/*
 * Holds one device's Device Manager properties, which the loaders fill in through the setters
 * after the device is constructed from its DeviceInfo.
 */
using Installer.Core.Models.InfFileApiModels.Sections.Models.Identifiers.IdentifierTypes;
using Installer.Core.Services.Readers.DevicesReader.DeviceHelpers.DeviceManagerApi;

namespace Installer.Core.Services.Readers.DevicesReader.DeviceModels;

public class BaseDevice : IDevice
{
    public BaseDevice(DeviceInfo deviceInfo)
    {
        DeviceInfo = deviceInfo;
    }

    public DeviceInfo DeviceInfo { get; }

    /// <summary>
    /// With no DeviceInfo, this yields Guid.Empty instead of throwing.
    /// </summary>
    public Guid ClassGuid => DeviceInfo?.ClassGuid ?? Guid.Empty;

    public string DisplayName { get; set; }

    public string Version { get; set; }

    public string Manufacturer { get; set; }

    public string DeviceInstancePath { get; set; }

    public string DriverKey { get; set; }

    public int DeviceProblemCode { get; set; }

    public string DeviceDriverInfPath { get; set; }

    public string DriverStoreLocationPath { get; set; }

    /// <summary>
    /// Starts as an empty list, so callers can add to it without a null check unless it is
    /// replaced.
    /// </summary>
    public IList<IIdentifier> HardwareIds { get; set; } = new List<IIdentifier>();
}
