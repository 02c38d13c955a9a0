using Installer.Core.Models.Enums;
using Installer.Core.Models.InfFileApiModels.Sections.Models.Identifiers.IdentifierTypes;
using Installer.Core.Services.Readers.DevicesReader.DeviceHelpers.DeviceManagerApi;

namespace Installer.Core.Services.Readers.DevicesReader.DeviceModels;

/// <summary>
/// A device of the Display class, with what the display loaders add.
/// </summary>
public class DisplayDevice : BaseDevice
{
    public DisplayDevice(DeviceInfo deviceInfo) : base(deviceInfo)
    {
    }

    public IList<IIdentifier> CompatibleIds { get; set; } = new List<IIdentifier>();

    public IIdentifier MatchingDeviceId { get; set; }

    public GfxDeviceType GraphicsDeviceType { get; set; }

    public bool IsWorkStationDevice { get; set; }
}
