/*
 * Marks a display device as a workstation device when any hardware ID has, after "DEV_", a
 * four-character device ID containing "56B" followed by a digit. Failures are logged and
 * swallowed, leaving IsWorkStationDevice unchanged.
 */
using System.Text.RegularExpressions;
using Installer.Core.Services.Readers.DevicesReader.DeviceDrivers.BaseData;
using Installer.Core.Services.Readers.DevicesReader.DeviceModels;
using Installer.Core.Utilities.Logging;

namespace Installer.Core.Services.Readers.DevicesReader.DeviceLoader.Loaders.DisplayDeviceLoader.Loaders;

public class GfxWorkstationTypeLoader : IDisplayLoader
{
    private const string DeviceIdPrefix = "DEV_";
    private const string WorkstationDeviceIdPrefix = "56B";

    public void Load(DisplayDevice displayDevice)
    {
        try
        {
            // There is no null check on displayDevice. A NullReferenceException lands in the catch
            // and is only logged.
            var deviceIds = displayDevice.HardwareIds
                .Select(i => ExtractDeviceId(i.ToString()))
                .Where(i => !String.IsNullOrWhiteSpace(i))
                .ToList();

            displayDevice.IsWorkStationDevice = deviceIds.Any(i => IsDeviceIdWorkstation(i));
        }
        catch (Exception e)
        {
            Logger.Exception(e, "Something went wrong while loading whether device type is workstation");
        }
    }

    private static string ExtractDeviceId(string hardwareId)
    {
        // Captures the first four word characters after "DEV_", matched case-sensitively. For
        // example, "PCI\VEN_1234&DEV_56B1&REV_00" gives "56B1", and "dev_56b1" gives no match.
        const string pattern = DeviceIdPrefix + @"(\w{4})";
        Match match = Regex.Match(hardwareId, pattern);

        if (match.Success)
        {
            return match.Groups[1].Value;
        }

        // Empty results are filtered out before the workstation test.
        return string.Empty;
    }

    private bool IsDeviceIdWorkstation(string deviceId)
    {
        // The pattern is unanchored but needs four characters in total. "56B1" matches, while
        // "A56B" and "56BA" do not.
        const string pattern = WorkstationDeviceIdPrefix + "[0-9]";
        return Regex.IsMatch(deviceId, pattern);
    }
}
