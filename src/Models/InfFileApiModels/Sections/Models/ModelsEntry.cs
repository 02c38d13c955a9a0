using Installer.Core.Models.InfFileApiModels.Sections.Models.Identifiers.IdentifierTypes;

namespace Installer.Core.Models.InfFileApiModels.Sections.Models;

/// <summary>
/// One device of a models section, device-description = install-section-name, hw-id[, compatible-id...]: its hardware ID.
/// </summary>
public class ModelsEntry
{
    public IIdentifier HardwareId { get; set; }
}
