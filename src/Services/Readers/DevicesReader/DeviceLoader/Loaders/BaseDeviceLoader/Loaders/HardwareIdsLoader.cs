/*
 * Reads the device's hardware ID strings, converts each one through the identifier factory in
 * parallel, and stores the non-null results as HardwareIds. The factory is called without an
 * identifier type here, unlike the typed conversion in StringToIdentifierConverter.
 */
using System.Collections.Concurrent;
using Installer.Core.Services.Readers.DevicesReader.DeviceHelpers.DeviceManagerApi;
using Installer.Core.Services.Readers.DevicesReader.DeviceDrivers.BaseData;
using Installer.Core.Services.Readers.DevicesReader.DeviceHelpers.DevicePropertyLoader;
using Installer.Core.Services.Readers.DevicesReader.DeviceModels;
using Installer.Core.Models.InfFileApiModels.Sections.Models.Identifiers.Factory;
using Installer.Core.Models.InfFileApiModels.Sections.Models.Identifiers.IdentifierTypes;
using Installer.Core.Utilities.Logging;

namespace Installer.Core.Services.Readers.DevicesReader.DeviceLoader.Loaders.BaseDeviceLoader.Loaders;

public class HardwareIdsLoader : IBaseLoader
{
    private readonly IDevicePropertyGetter _devicePropertyGetter;
    private readonly IIdentifierFactory _identifierFactory;

    public HardwareIdsLoader(IDevicePropertyGetter devicePropertyGetter, IIdentifierFactory identifierFactory)
    {
        _devicePropertyGetter = devicePropertyGetter;
        _identifierFactory = identifierFactory;
    }

    public void LoadProperty(BaseDevice baseDevice)
    {
        try
        {
            // The null check sits inside the try, so an ArgumentNullException is also logged
            // before being rethrown.
            if (baseDevice == null)
            {
                throw new ArgumentNullException(nameof(baseDevice));
            }
            
            var deviceHardwareIds = _devicePropertyGetter
                .TryGetProperty<IEnumerable<string>>(DevicePropertiesRepository.DeviceHardwareIds, baseDevice.DeviceInfo);

            // A missing property becomes an empty list, so HardwareIds is set to an empty list
            // rather than left untouched or set to null.
            deviceHardwareIds ??= new List<string>();
            
            // Workers add concurrently, so the resulting list order need not match the property's
            // order.
            var specificIds = new ConcurrentBag<IIdentifier>();
            Parallel.ForEach(deviceHardwareIds, id =>
            {
                var identifier = _identifierFactory.CreateIdentifier(id);

                if (identifier != null)
                {
                    specificIds.Add(identifier);
                }
            }); 

            // Replaces any previously loaded list.
            baseDevice.HardwareIds = specificIds.ToList();
        }
        catch(Exception e)
        {
            Logger.Exception(e, "Something went wrong while loading HardwareIds property.");
            throw;
        }
    }
}
