/*
 * Pairs the Intel devices found by the devices collector with the INF drivers that match them, and
 * caches the pairs in a lazily started asynchronous value. The constructor binds that value to
 * GetIntelDevicesWithMatchingInfFilesAsync. That method awaits the device collector's own cached
 * device list and passes it to the INF matcher. Reset restarts both caches, so the next await
 * reads devices again and matches them again.
 */
using System;
using System.Collections.Generic;
using Installer.Core.Models;
using Installer.Core.Services.Collectors.DeviceCollector;
using Installer.Core.Services.DeviceInfFileMatcher;
using System.Threading.Tasks;
using Installer.Core.Utilities.Logging;

namespace Installer.Core.Services.Collectors.DeviceBundleCollector
{
    public class DeviceBundleCollector : IDeviceBundleCollector
    {
        private readonly IDevicesCollector _devicesCollector;
        private readonly IDeviceInfFileMatcher _deviceInfFileMatcher;
        public AsyncLazy<ICollection<DeviceDataBundle>> IntelDevicesWithMatchingInfFiles { get; }

        public DeviceBundleCollector(IDevicesCollector devicesCollector, IDeviceInfFileMatcher deviceInfFileMatcher)
        {

            _devicesCollector = devicesCollector ?? throw new ArgumentNullException(nameof(devicesCollector));
            _deviceInfFileMatcher = deviceInfFileMatcher ?? throw new ArgumentNullException(nameof(deviceInfFileMatcher));
            // Nothing runs here; the first await of the property starts the matching, and later
            // awaits reuse its result until Restart.
            IntelDevicesWithMatchingInfFiles = new AsyncLazy<ICollection<DeviceDataBundle>>(GetIntelDevicesWithMatchingInfFilesAsync);
        }

        public void Reset()
        {
            IntelDevicesWithMatchingInfFiles.Restart();
            // The device collector is reset too, because a restart of this cache alone would
            // re-match the stale device list still cached there.
            _devicesCollector.Reset();
        }

        public async Task<ICollection<DeviceDataBundle>> GetIntelDevicesWithMatchingInfFilesAsync()
        {
            try
            {
                // This awaits the collector's shared lazy value, so device enumeration runs at
                // most once per reset, however many consumers there are.
                var intelDevices = await _devicesCollector.IntelDevices;
                return await _deviceInfFileMatcher.MatchDriversForDevicesAsync(intelDevices)
                                                  .ConfigureAwait(false);
            }
            catch (Exception e)
            {
                Logger.Exception(e, "Something went wrong while searching for Display and Other devices supported by the installer.");
            }

            // Any failure in collecting or matching is logged, and the caller gets an empty list
            // instead of an exception.
            return new List<DeviceDataBundle>();
        }
    }
}
