namespace Installer.Core.Models.InfFileApiModels.Sections.Models;

/// <summary>
/// A models section: its name, the OS its decoration targets (null when it is undecorated) and its devices.
/// </summary>
public class ModelsSection
{
    public string Name { get; set; }

    public TargetOSVersion TargetOsVersion { get; set; }

    public ICollection<ModelsEntry> ModelsEntries { get; set; } = new List<ModelsEntry>();
}
