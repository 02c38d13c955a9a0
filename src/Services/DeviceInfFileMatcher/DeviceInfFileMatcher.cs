/*
 * Awaits the installer INF files, then for each device asks the compatibility manager which of
 * them support it. It also asks the DriverStore selector which INF file the device uses now,
 * producing one bundle per device. Only display devices have their matching list narrowed further,
 * by SelectDisplayInfFiles.
 */
using Installer.Core.Models;
using Installer.Core.Services.Collectors.DriverCollector.InstallerDriverCollector;
using Installer.Core.Services.DeviceInfFileMatcher.CompatibilityValidator;
using Installer.Core.Services.DeviceInfFileMatcher.DriverStoreInfSelector;
using Installer.Core.Services.DeviceInfFileMatcher.InstallerInfSelector.Selectors.DisplayClassSelector.CustomSelectors;
using Installer.Core.Services.Readers.DevicesReader.DeviceModels;
using Installer.Core.Services.Readers.InfFilesReader.InfFileModels;
using Installer.Core.Utilities.Logging;

namespace Installer.Core.Services.DeviceInfFileMatcher;

/// <summary>
/// Pairs each device with the installer INF files that support it on this OS, narrowed for display devices by
/// every custom selector whose switch is set, and with the DriverStore INF file that it uses.
/// </summary>
public class DeviceInfFileMatcher : IDeviceInfFileMatcher
{
    private readonly IInstallerDriverCollector _installerDriverCollector;
    private readonly ICompatibilityValidationManager _compatibilityValidationManager;
    private readonly IEnumerable<ICustomSelector> _customSelectors;
    private readonly IDriverStoreInfFileSelector _driverStoreInfFileSelector;

    public DeviceInfFileMatcher(
        IInstallerDriverCollector installerDriverCollector,
        ICompatibilityValidationManager compatibilityValidationManager,
        IEnumerable<ICustomSelector> customSelectors,
        IDriverStoreInfFileSelector driverStoreInfFileSelector)
    {
        _installerDriverCollector = installerDriverCollector;
        _compatibilityValidationManager = compatibilityValidationManager;
        _customSelectors = customSelectors;
        _driverStoreInfFileSelector = driverStoreInfFileSelector;
    }

    public async Task<ICollection<DeviceDataBundle>> MatchDriversForDevicesAsync(IEnumerable<IDevice> devices)
    {
        var bundles = new List<DeviceDataBundle>();
        // A failure here or in any later step is caught below. The caller then gets the bundles
        // built so far instead of an exception; for example, a throw on the third device returns
        // two bundles.
        try
        {
            var installerInfFiles = await _installerDriverCollector.InstallerInfFiles;
            foreach (var device in devices)
            {
                var matchingInfFiles = _compatibilityValidationManager.SelectInfsThatSupportDevice(device, installerInfFiles);
                // Each device's DriverStore lookup is awaited before the next device starts, so
                // devices are handled one at a time and the bundles keep the input order.
                bundles.Add(new DeviceDataBundle
                {
                    Device = device,
                    MatchingInstallerInfFiles = device is DisplayDevice ? SelectDisplayInfFiles(matchingInfFiles) : matchingInfFiles,
                    DriverInUse = await _driverStoreInfFileSelector.CollectDriverInUseForDeviceAsync(device).ConfigureAwait(false)
                });
            }
        }
        catch (Exception e)
        {
            Logger.Exception(e, "Something went wrong while matching INF files for devices");
        }

        return bundles;
    }

    private ICollection<IInfFile> SelectDisplayInfFiles(ICollection<IInfFile> infFiles)
    {
        var displayInfFiles = infFiles.OfType<DisplayInfFile>();
        // Each enabled selector narrows the previous selector's output. With two enabled, the
        // result is only what both keep; with none enabled, the display INF files pass through
        // whole.
        foreach (var selector in _customSelectors.Where(s => s.ConditionToRunSelector))
        {
            displayInfFiles = selector.Select(displayInfFiles);
        }

        // Non-display INF files skip the selectors and come first, followed by the surviving
        // display files. The original order between the two kinds is therefore not kept.
        return infFiles.Where(i => i is not DisplayInfFile).Concat(displayInfFiles).ToList();
    }
}
