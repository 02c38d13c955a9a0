using System.Text.RegularExpressions;
using Installer.Core.Models.Enums;
using Installer.Core.Models.InfFileApiModels.Sections.Models.Identifiers.IdentifierTypes;
using Installer.Core.Utilities.Logging;

namespace Installer.Core.Models.InfFileApiModels.Sections.Models.Identifiers.Factory;

public class IdentifierFactory : IIdentifierFactory
{
    private static readonly Regex PciIdentifierPattern = new(
        @"^PCI\\VEN_(?<ven>[0-9A-F]{4})(&DEV_(?<dev>[0-9A-F]{4}))?(&SUBSYS_(?<subsys>[0-9A-F]{8}))?(&REV_(?<rev>[0-9A-F]{2}))?",
        RegexOptions.IgnoreCase | RegexOptions.Compiled);

    public IIdentifier CreateIdentifier(string identifier, IdentifierType identifierType)
    {
        try
        {
            if (string.IsNullOrWhiteSpace(identifier))
            {
                return null;
            }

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
        return CreateIdentifier(identifier, IdentifierType.PCI) ?? CreateIdentifier(identifier, IdentifierType.PNP);
    }

    private static PciIdentifier CreatePciIdentifier(string identifier)
    {
        Match match = PciIdentifierPattern.Match(identifier);
        if (!match.Success)
        {
            return null;
        }

        string Part(string name) => match.Groups[name].Success ? match.Groups[name].Value : null;
        return new PciIdentifier(identifier, Part("ven"), Part("dev"), Part("subsys"), Part("rev"));
    }
}
