/*
 * Logs a set of INF files under a header naming the collection.
 */
using Installer.Core.Services.Readers.InfFilesReader.InfFileModels;

namespace Installer.Core.Services.Collectors.DriverCollector.Helpers;

public interface IInfFileLogger
{
    void Log(string collectionHeader, ICollection<IInfFile> infFiles);
}
