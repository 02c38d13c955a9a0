namespace Installer.Core.Models.InfFileApiModels.Directives;

/// <summary>
/// One line of an INF section: the section it stands in, its key (the text before '=', empty when it has none)
/// and its comma-separated fields, with %strings% resolved.
/// </summary>
public class DirectiveBase
{
    public DirectiveBase(string sectionName, string key, List<string> values)
    {
        SectionName = sectionName;
        Key = key;
        Values = values ?? new List<string>();
    }

    public string SectionName { get; }

    public string Key { get; }

    public List<string> Values { get; }

    public string GetValue(int index) => index < Values.Count ? Values[index] : string.Empty;
}
