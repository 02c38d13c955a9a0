/*
 * Filters INF files down to those that can drive a given device, or finds the matching entry
 * inside one INF. An INF supports a device when any models section that the OS validator accepts
 * for the running Windows yields a models entry from the identifier validator. Every method
 * catches and logs exceptions and returns an empty result instead of throwing, so one unreadable
 * INF does not abort a search.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Installer.Core.Models.InfFileApiModels.Sections.Models;
using Installer.Core.Services.DeviceInfFileMatcher.CompatibilityValidator.Validators;
using Installer.Core.Services.Readers.DevicesReader.DeviceModels;
using Installer.Core.Services.Readers.InfFilesReader.InfFileModels;
using Installer.Core.Utilities.Logging;

namespace Installer.Core.Services.DeviceInfFileMatcher.CompatibilityValidator;
public class CompatibilityValidationManager : ICompatibilityValidationManager
{
    private readonly IOperatingSystemInfValidator _operatingSystemValidator;
    private readonly IIdentifierInfValidator _identifierValidator;

    public CompatibilityValidationManager(
        IOperatingSystemInfValidator operatingSystemInfValidator,
        IIdentifierInfValidator identifierInfValidator)
    {
        _operatingSystemValidator = operatingSystemInfValidator;
        _identifierValidator = identifierInfValidator;
    }

    public ICollection<IInfFile> SelectInfsThatSupportDevice(IDevice device, IEnumerable<IInfFile> searchableList)
    {
        ConcurrentBag<IInfFile> filteredList = [];

        // Each INF is checked on its own thread-pool worker. The ConcurrentBag makes the
        // concurrent adds safe, but the returned list does not keep the input order.
        Parallel.ForEach(searchableList, inf =>
        {
            if (IsDeviceSupportedByInf(device, inf))
            {
                filteredList.Add(inf);
            }
        });

        return filteredList.ToList();
    }

    public bool IsDeviceSupportedByInf(IDevice device, IInfFile infFile)
    {
        try
        {
            // Any stops at the first OS-compatible section that yields an entry.
            return _operatingSystemValidator.GetModelsSectionsSupportingOs(infFile)
                .Any(sec => _identifierValidator.EstimateModelsEntryForDevice(device, sec) is not null);
        }
        catch (Exception e)
        {
            Logger.Exception(e);
        }

        return false;
    }

    public ModelsEntry MatchingModelsEntryForDevice(IDevice device, IInfFile infFile)
    {
        try
        {
            // The first section that yields an entry wins, in whatever order the OS validator
            // returns the sections.
            foreach (ModelsSection modelsSection in _operatingSystemValidator.GetModelsSectionsSupportingOs(infFile))
            {
                ModelsEntry matchingModelsEntry = _identifierValidator.EstimateModelsEntryForDevice(device, modelsSection);

                if (matchingModelsEntry is not null)
                {
                    return matchingModelsEntry;
                }
            }
        }
        catch (Exception e)
        {
            Logger.Exception(e);
        }

        return null;
    }

    public (ModelsEntry matchingModelsEntry, ModelsSection matchingModelsSection) MatchingModelsEntryForDeviceWithModelSection(IDevice device, IInfFile infFile)
    {
        try
        {
            foreach (ModelsSection modelsSection in _operatingSystemValidator.GetModelsSectionsSupportingOs(infFile))
            {
                ModelsEntry matchingModelsEntry = _identifierValidator.EstimateModelsEntryForDevice(device, modelsSection);

                if (matchingModelsEntry is not null)
                {
                    return (matchingModelsEntry, modelsSection);
                }
            }
        }
        catch (Exception e)
        {
            Logger.Exception(e);
        }

        // Both are null when nothing matched or when an exception was logged.
        return (null, null);
    }
}
