using Installer.Core.Models.InfFileApiModels.Sections.Models.Identifiers.IdentifierTypes;

namespace Installer.Core.Models.InfFileApiModels.Sections.Models;

/// <summary>
/// One device of a models section: device-description = install-section-name, hw-id[, compatible-id...].
/// </summary>
public class ModelsEntry
{
    public string DeviceDescription { get; set; }

    public string InstallSectionName { get; set; }

    public IIdentifier HardwareId { get; set; }

    public IList<IIdentifier> CompatibleIds { get; set; } = new List<IIdentifier>();
}
