namespace Installer.Core.Models.InfFileApiModels.Sections.Models.Identifiers.IdentifierTypes;

/// <summary>
/// A PCI identifier such as PCI\VEN_8086&amp;DEV_56A0&amp;SUBSYS_10208086&amp;REV_08: the PCI enumerator and the rest as text.
/// </summary>
public class PciIdentifier : IIdentifier
{
    private readonly string _identifier;

    public PciIdentifier(string identifier)
    {
        _identifier = identifier;
    }

    public string Enumerator => "PCI";

    public override string ToString() => _identifier;
}
