namespace Installer.Core.Services.Readers.InfFilesReader.InfFileHelpers;

/// <summary>
/// The sections of a read INF file, found by name regardless of case.
/// </summary>
public class InfFileInfoSet
{
    public InfFileInfoSet(string infFilePath)
    {
        InfFilePath = infFilePath;
    }

    public string InfFilePath { get; }

    public IDictionary<string, SectionBase> Sections { get; } = new Dictionary<string, SectionBase>(StringComparer.OrdinalIgnoreCase);

    public SectionBase GetSection(string name) => Sections.TryGetValue(name, out var section) ? section : null;
}
