/*
 * Identifier kinds, PNP or PCI, that IIdentifierFactory accepts, with Unknown for anything else.
 */
namespace Installer.Core.Models.Enums;

public enum IdentifierType
{
    PNP = 0,
    PCI,
    Unknown
}
