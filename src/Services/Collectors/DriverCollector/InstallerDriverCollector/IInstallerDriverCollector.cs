/*
 * Exposes installer INF files as a cached AsyncLazy collection, with no Reset member.
 */
using Installer.Core.Models;
using Installer.Core.Services.Readers.InfFilesReader.InfFileModels;

namespace Installer.Core.Services.Collectors.DriverCollector.InstallerDriverCollector;

public interface IInstallerDriverCollector
{
    AsyncLazy<ICollection<IInfFile>> InstallerInfFiles { get; }
}
