using Installer.Core.Models.Enums;

namespace Installer.Core.Services.Readers.InfFilesReader.InfFileModels;

/// <summary>
/// An INF file of the Display class: Dch when it installs its files to the driver store (DIRID 13), else Dc.
/// </summary>
public class DisplayInfFile : InfFile
{
    public DisplayInfFile(string infFilePath) : base(infFilePath)
    {
    }

    public InfFileDesignType DesignType { get; set; }
}
