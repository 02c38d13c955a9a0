/*
 * Turns hardware ID text into a typed identifier. Trimmed text that starts with PCI\VEN_ and four
 * hex digits, in any case, becomes a PciIdentifier, and any other non-blank text becomes a
 * PnpIdentifier. Blank text, an unknown type or an exception gives null.
 */
using System.Text.RegularExpressions;
using Installer.Core.Models.Enums;
using Installer.Core.Models.InfFileApiModels.Sections.Models.Identifiers.IdentifierTypes;
using Installer.Core.Utilities.Logging;

namespace Installer.Core.Models.InfFileApiModels.Sections.Models.Identifiers.Factory;

public class IdentifierFactory : IIdentifierFactory
{
    private static readonly Regex PciIdentifierPattern = new(
        @"^PCI\\VEN_[0-9A-F]{4}",
        RegexOptions.IgnoreCase | RegexOptions.Compiled);

    public IIdentifier CreateIdentifier(string identifier, IdentifierType identifierType)
    {
        try
        {
            if (string.IsNullOrWhiteSpace(identifier))
            {
                return null;
            }

            // The PCI pattern is anchored at the start, so without trimming, " PCI\VEN_8086" would
            // fail it and fall through to PNP.
            identifier = identifier.Trim();
            return identifierType switch
            {
                IdentifierType.PCI => CreatePciIdentifier(identifier),
                IdentifierType.PNP => new PnpIdentifier(identifier),
                _ => null
            };
        }
        catch (Exception e)
        {
            Logger.Exception(e, $"Something went wrong while creating identifier from \"{identifier}\"");
        }

        return null;
    }

    public IIdentifier CreateIdentifier(string identifier)
    {
        // PCI is tried first. Because any non-blank text yields a PnpIdentifier, this returns null
        // only for null or blank input. For example, "ACPI\AMDI0061" fails the PCI pattern and
        // becomes a PnpIdentifier.
        return CreateIdentifier(identifier, IdentifierType.PCI) ?? CreateIdentifier(identifier, IdentifierType.PNP);
    }

    private static PciIdentifier CreatePciIdentifier(string identifier)
    {
        return PciIdentifierPattern.IsMatch(identifier) ? new PciIdentifier(identifier) : null;
    }
}
