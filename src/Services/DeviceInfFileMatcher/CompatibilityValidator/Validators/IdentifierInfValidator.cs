/*
 * Picks the models entry from an INF section that matches one of a device's hardware IDs. The
 * exact pass compares whole IDs without regard to case and prefers the device's longest ID. Only
 * if that finds nothing does the partial pass run, which accepts an entry whose ID occurs inside a
 * device ID and prefers the longest entry ID. Errors are logged and give null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Installer.Core.Models.InfFileApiModels.Sections.Models;
using Installer.Core.Models.InfFileApiModels.Sections.Models.Identifiers.IdentifierTypes;
using Installer.Core.Services.Readers.DevicesReader.DeviceModels;
using Installer.Core.Utilities.Logging;

namespace Installer.Core.Services.DeviceInfFileMatcher.CompatibilityValidator.Validators;
public class IdentifierInfValidator : IIdentifierInfValidator
{
    public ModelsEntry EstimateModelsEntryForDevice(IDevice device, ModelsSection modelsSection)
    {
        try
        {
            ThrowExceptionIfDeviceIsNull(device);
            ThrowExceptionIfModelSectionIsNullOrEmpty(modelsSection);

            // Exact matches take priority. The substring fallback runs only when no device ID
            // equals any entry ID.
            return FindTheLongestSupportedIdentifier(device.HardwareIds, modelsSection.ModelsEntries)
                ?? FindTheLongestPartlySupportedIdentifier(device.HardwareIds, modelsSection.ModelsEntries);
        }
        catch (Exception e)
        {
            Logger.Exception(e, $"Something went wrong while estimating models section entry for device = \"{device?.DisplayName ?? "NULL"}\".");
        }

        return null;
    }

    private static ModelsEntry FindTheLongestSupportedIdentifier(IEnumerable<IIdentifier> devicePciIdentifiers, IEnumerable<ModelsEntry> infSupportedIdentifiers)
    {
        // Longer device IDs are tried first, so the most specific form wins. Example: for device
        // IDs A&B&C and A&B, with the INF listing both, the entry for A&B&C is returned.
        foreach (string deviceId in devicePciIdentifiers.OrderByDescending(d => d.ToString().Length).Select(d => d.ToString()))
        {
            // Entries with a null HardwareId sort as length 0 and are skipped by the check below.
            foreach (ModelsEntry modelsEntry in infSupportedIdentifiers.OrderByDescending(i => i.HardwareId?.ToString().Length ?? 0))
            {
                if (deviceId is not null && modelsEntry.HardwareId is not null
                    && deviceId.Equals(modelsEntry.HardwareId.ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    return modelsEntry;
                }
            }
        }

        return null;
    }

    private static ModelsEntry FindTheLongestPartlySupportedIdentifier(IEnumerable<IIdentifier> devicePciIdentifiers, IEnumerable<ModelsEntry> infSupportedIdentifiers)
    {
        var modelsEntries = infSupportedIdentifiers.OrderByDescending(i => i.HardwareId?.ToString().Length ?? 0);

        // Matches when an entry ID is a substring of any device ID. Example: entry A&B matches
        // device ID A&B&C. Sorting by length first makes the longest such entry win.
        return modelsEntries.FirstOrDefault(modelsEntry =>
            modelsEntry.HardwareId is not null && devicePciIdentifiers.Any(deviceId =>
                deviceId.ToString().Contains(modelsEntry.HardwareId.ToString(), StringComparison.OrdinalIgnoreCase)));
    }

    private static void ThrowExceptionIfDeviceIsNull(IDevice device)
    {
        if (device is null)
        {
            throw new ArgumentNullException(nameof(device));
        }
    }

    private static void ThrowExceptionIfModelSectionIsNullOrEmpty(ModelsSection modelsSection)
    {
        // An empty section throws here. The throw is caught in EstimateModelsEntryForDevice,
        // logged, and gives null.
        if (modelsSection is null || modelsSection.ModelsEntries.Count == 0)
        {
            throw new ArgumentException($"The specified {nameof(ModelsSection)}");
        }
    }
}
