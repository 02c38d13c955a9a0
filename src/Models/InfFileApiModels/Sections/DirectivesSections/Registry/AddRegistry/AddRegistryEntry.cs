using Installer.Core.Models.InfFileApiModels.Directives;

namespace Installer.Core.Models.InfFileApiModels.Sections.DirectivesSections.Registry.AddRegistry;

/// <summary>
/// One line of an add-registry section: reg-root, [subkey], [value-entry-name], [flags], [value].
/// </summary>
public class AddRegistryEntry
{
    public AddRegistryEntry(DirectiveBase directive)
    {
        RegistryRoot = directive.GetValue(0);
        SubKey = directive.GetValue(1);
        ValueEntryName = directive.GetValue(2);
        Flags = directive.GetValue(3);
        Value = directive.GetValue(4);
    }

    public string RegistryRoot { get; }

    public string SubKey { get; }

    public string ValueEntryName { get; }

    public string Flags { get; }

    public string Value { get; }
}
