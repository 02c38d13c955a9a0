/*
 * Builds an IIdentifier from its string, either with a given IdentifierType or without one.
 */
using Installer.Core.Models.Enums;
using Installer.Core.Models.InfFileApiModels.Sections.Models.Identifiers.IdentifierTypes;

namespace Installer.Core.Models.InfFileApiModels.Sections.Models.Identifiers.Factory;

public interface IIdentifierFactory
{
    IIdentifier CreateIdentifier(string identifier, IdentifierType identifierType);

    IIdentifier CreateIdentifier(string identifier);

}
