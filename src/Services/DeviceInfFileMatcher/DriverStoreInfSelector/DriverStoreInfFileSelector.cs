/*
 * Finds the driver-store INF that a device currently uses and the other store copies of that INF.
 * The in-use INF is the entry in the collector's IntelInfFiles whose path equals the device's
 * DriverStoreLocationPath, compared without regard to case. The unused copies are entries with the
 * same file name but a different full path. Both methods log errors and return null or an empty
 * collection instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using Installer.Core.Services.Collectors.DriverCollector;
using Installer.Core.Services.Readers.DevicesReader.DeviceModels;
using Installer.Core.Services.Readers.InfFilesReader.InfFileModels;
using Installer.Core.Utilities.Logging;

namespace Installer.Core.Services.DeviceInfFileMatcher.DriverStoreInfSelector;
public class DriverStoreInfFileSelector : IDriverStoreInfFileSelector
{
    private readonly IDriverStoreDriverCollector _driverStoreDriverCollector;

    public DriverStoreInfFileSelector(IDriverStoreDriverCollector driverStoreDriverCollector)
    {
        _driverStoreDriverCollector = driverStoreDriverCollector;
    }

    public async Task<IInfFile> CollectDriverInUseForDeviceAsync(IDevice device)
    {
        try
        {
            ThrowExceptionIfDeviceIsNull(device);

            if (device.Version is null)  // Device is not using any driver, meaning that it has no intel driver installed
            {
                return null;
            }

            string deviceDriverStoreLocationPath = device.DriverStoreLocationPath;

            // A device with a version but no store path also yields null.
            if (deviceDriverStoreLocationPath is null)
            {
                return null;
            }

            // IntelInfFiles is a task and is awaited each time. The first entry whose path
            // matches, ignoring case, is the driver in use.
            IInfFile driverInStore = (await _driverStoreDriverCollector.IntelInfFiles).FirstOrDefault(inf =>
                inf.InfFilePath.Equals(deviceDriverStoreLocationPath, StringComparison.OrdinalIgnoreCase));

            return driverInStore;
        }
        catch (Exception e)
        {
            Logger.Exception(e, $"Something went wrong while searching for a driver in the device's use, device: {device?.DisplayName ?? "NULL"}.");
        }

        return null;
    }

    public async Task<ICollection<IInfFile>> CollectUnusedIntelDriversForDeviceAsync(IDevice device)
    {
        try
        {
            IInfFile driverInUse = await CollectDriverInUseForDeviceAsync(device).ConfigureAwait(false);

            if (driverInUse is null)
            {
                // Without an in-use driver there is nothing to compare names against, so the
                // result is empty.
                return [];
            }

            // Example: if the device uses folderA\x.inf, an entry at folderB\x.inf is returned.
            // The second filter compares the full paths with an exact, case-sensitive comparison.
            ICollection<IInfFile> unusedIntelDrivers = (await _driverStoreDriverCollector.IntelInfFiles)
                .Where(i => Path.GetFileName(i.InfFilePath).Equals(Path.GetFileName(driverInUse.InfFilePath), StringComparison.OrdinalIgnoreCase))
                .Where(i => !i.InfFilePath.Equals(driverInUse.InfFilePath))
                .ToList();

            return unusedIntelDrivers;
        }
        catch (Exception e)
        {
            Logger.Exception(e, "Something went wrong while collecting unused drivers for device.");
        }

        // Returned when anything above throws.
        return [];
    }

    private static void ThrowExceptionIfDeviceIsNull(IDevice device)
    {
        if (device is null)
        {
            throw new ArgumentNullException(nameof(device));
        }
    }
}
