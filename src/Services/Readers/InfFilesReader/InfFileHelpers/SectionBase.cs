using Installer.Core.Models.InfFileApiModels.Directives;

namespace Installer.Core.Services.Readers.InfFilesReader.InfFileHelpers;

/// <summary>
/// One [section] of an INF file with its lines in file order.
/// </summary>
public class SectionBase
{
    public SectionBase(string name)
    {
        Name = name;
    }

    public string Name { get; }

    public IList<DirectiveBase> Lines { get; } = new List<DirectiveBase>();
}
