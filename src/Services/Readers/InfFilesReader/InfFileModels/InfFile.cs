using Installer.Core.Models.InfFileApiModels.Sections.Manufacturer;
using Installer.Core.Services.Readers.InfFilesReader.InfFileHelpers;

namespace Installer.Core.Services.Readers.InfFilesReader.InfFileModels;

/// <summary>
/// A read INF file: where it is, whether the vendor makes it, and the devices its models sections list.
/// </summary>
public class InfFile : IInfFile
{
    public InfFile(string infFilePath)
    {
        InfFilePath = infFilePath;
    }

    public string InfFilePath { get; }

    public bool IsIntelManufacturer { get; set; }

    public ManufacturerSection ManufacturerSection { get; set; } = new();

    public InfFileInfoSet InfFileInfo { get; set; }
}
