using Installer.Core.Models.InfFileApiModels.Directives;

namespace Installer.Core.Models.InfFileApiModels.Sections.DirectivesSections.Registry.AddRegistry;

/// <summary>
/// One line of an add-registry section, reg-root, [subkey], [value-entry-name], [flags], [value]: the subkey and the value's name.
/// </summary>
public class AddRegistryEntry
{
    public AddRegistryEntry(DirectiveBase directive)
    {
        SubKey = directive.GetValue(1);
        ValueEntryName = directive.GetValue(2);
    }

    public string SubKey { get; }

    public string ValueEntryName { get; }
}
