namespace Installer.Core.Models.InfFileApiModels.Sections.Manufacturer;

/// <summary>
/// The [Manufacturer] section of an INF file.
/// </summary>
public class ManufacturerSection
{
    public ICollection<ManufacturerEntry> ManufacturerEntries { get; set; } = new List<ManufacturerEntry>();
}
