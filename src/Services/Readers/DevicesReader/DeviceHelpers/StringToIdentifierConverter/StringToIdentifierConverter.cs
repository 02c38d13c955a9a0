/*
 * Turns raw identifier strings into IIdentifier objects of one requested type by calling the
 * injected factory for each string in parallel. Strings for which the factory returns null are
 * dropped.
 */
using System.Collections.Concurrent;
using Installer.Core.Models.Enums;
using Installer.Core.Models.InfFileApiModels.Sections.Models.Identifiers.Factory;
using Installer.Core.Models.InfFileApiModels.Sections.Models.Identifiers.IdentifierTypes;
using Installer.Core.Utilities.Logging;

namespace
    Installer.Core.Services.Readers.DevicesReader.DeviceHelpers.StringToIdentifierConverter;

public class StringToIdentifierConverter : IStringToIdentifierConverter
{
    private readonly IIdentifierFactory _identifierFactory;

    public StringToIdentifierConverter(IIdentifierFactory identifierFactory)
    {
        _identifierFactory = identifierFactory;
    }

    public IList<IIdentifier> Convert(IEnumerable<string> identifiers, IdentifierType identifierType)
    {
        try
        {
            // A ConcurrentBag is used because workers add at the same time. Input order is not
            // kept, so ["A","B"] may come back as [B, A].
            var specificIds = new ConcurrentBag<IIdentifier>();
            
            Parallel.ForEach(identifiers, (id) =>
            {
                var identifier = _identifierFactory.CreateIdentifier(id, identifierType);

                if (identifier != null)
                {
                    specificIds.Add(identifier);
                }
            }); 


            return specificIds.ToList();
        }
        catch (Exception e)
        {
            Logger.Exception(e, "Something went wrong while converting string to pci identifier.");
            // Parallel.ForEach wraps worker failures in an AggregateException, which is logged
            // here and rethrown.
            throw;
        }
    }
}
