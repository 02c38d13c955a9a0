using Installer.Core.Services.Readers.DevicesReader.DeviceModels;
using Installer.Core.Services.Readers.InfFilesReader.InfFileModels;

namespace Installer.Core.Models;

/// <summary>
/// A device, the installer INF files that support it, and the DriverStore INF file it uses (null when none).
/// </summary>
public class DeviceDataBundle
{
    public IDevice Device { get; set; }

    public ICollection<IInfFile> MatchingInstallerInfFiles { get; set; } = new List<IInfFile>();

    public IInfFile DriverInUse { get; set; }
}
