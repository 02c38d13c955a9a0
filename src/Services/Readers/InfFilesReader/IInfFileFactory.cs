using Installer.Core.Services.Readers.InfFilesReader.InfFileModels;

namespace Installer.Core.Services.Readers.InfFilesReader;

public interface IInfFileFactory
{
    /// <summary>
    /// Reads the INF files at the paths; a file that cannot be read is logged and left out.
    /// </summary>
    Task<ICollection<IInfFile>> CreateInfFilesFromPathsAsync(IEnumerable<string> infFilePaths);
}
