using Installer.Core.Models.InfFileApiModels.Sections.Models;

namespace Installer.Core.Models.InfFileApiModels.Sections.Manufacturer;

/// <summary>
/// One line of the [Manufacturer] section: manufacturer-name = models-section-name[, decoration...], with the
/// models sections that it names.
/// </summary>
public class ManufacturerEntry
{
    public string ManufacturerName { get; set; }

    public string ModelsSectionName { get; set; }

    public ICollection<ModelsSection> ModelsSections { get; set; } = new List<ModelsSection>();
}
