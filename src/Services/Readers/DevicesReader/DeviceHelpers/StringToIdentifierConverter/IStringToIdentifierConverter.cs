/*
 * Declares the conversion of raw identifier strings of one given type into a list of identifier
 * objects.
 */
using Installer.Core.Models.Enums;
using Installer.Core.Models.InfFileApiModels.Sections.Models.Identifiers.IdentifierTypes;

namespace Installer.Core.Services.Readers.DevicesReader.DeviceHelpers.StringToIdentifierConverter;

public interface IStringToIdentifierConverter
{
    IList<IIdentifier> Convert(IEnumerable<string> identifiers, IdentifierType identifierType);
}
