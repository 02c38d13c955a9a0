/*
 * A read-only view of an INF file, which InfFile implements with settable properties.
 */
using Installer.Core.Models.InfFileApiModels.Sections.Manufacturer;

namespace Installer.Core.Services.Readers.InfFilesReader.InfFileModels;

public interface IInfFile
{
    string InfFilePath { get; }

    bool IsIntelManufacturer { get; }

    ManufacturerSection ManufacturerSection { get; }
}
