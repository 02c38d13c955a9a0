namespace Installer.Core.Models.InfFileApiModels.Sections.Models.Identifiers.IdentifierTypes;

/// <summary>
/// Any other Plug and Play identifier, such as ACPI\AMDI0061\AMDGPIO: the enumerator and the rest as text.
/// </summary>
public class PnpIdentifier : IIdentifier
{
    private readonly string _identifier;

    public PnpIdentifier(string identifier)
    {
        _identifier = identifier;
    }

    public string Enumerator => _identifier.Contains('\\') ? _identifier[.._identifier.IndexOf('\\')] : string.Empty;

    public override string ToString() => _identifier;
}
