/*
 * Exposes DriverStore INF files as an AsyncLazy collection computed on first await, plus Reset.
 */
using Installer.Core.Models;
using Installer.Core.Services.Readers.InfFilesReader.InfFileModels;

namespace Installer.Core.Services.Collectors.DriverCollector;

public interface IDriverStoreDriverCollector
{
    AsyncLazy<ICollection<IInfFile>> IntelInfFiles { get; }

    void Reset();
}
