/*
 * Enumerates every device in a device information set and keeps those it identifies as Intel,
 * first by hardware IDs and then by manufacturer name. It builds a device model for each through
 * the factory, with the builds running concurrently. The result is cached in IntelDevices. Reset
 * restarts that cache and opens a fresh device information set, so the next await sees the current
 * devices. Any failure is logged and yields an empty list.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Installer.Core.Models;
using Installer.Core.Services.Readers.DevicesReader;
using Installer.Core.Services.Readers.DevicesReader.DeviceHelpers.DeviceManagerApi;
using Installer.Core.Services.Readers.DevicesReader.DeviceHelpers.DevicePropertyLoader;
using Installer.Core.Services.Readers.DevicesReader.DeviceModels;
using Installer.Core.Services.Readers.Helpers.ManufacturerDefiner;
using Installer.Core.Utilities.Logging;

namespace Installer.Core.Services.Collectors.DeviceCollector
{
    public class DevicesCollector : IDevicesCollector
    {
        private readonly IDeviceFactory _deviceFactory;
        private readonly IManufacturerDefiner _manufacturerDefiner;
        private readonly IDevicePropertyGetter _devicePropertyGetter;
        /// <summary>
        /// Not readonly because Reset replaces it with a freshly opened set.
        /// </summary>
        private DeviceInfoSet _deviceInfoSet;

        public DevicesCollector(
            IDeviceFactory deviceFactory,
            IManufacturerDefiner manufacturerDefiner,
            IDevicePropertyGetter devicePropertyGetter)
        {
            _deviceFactory = deviceFactory;
            _manufacturerDefiner = manufacturerDefiner;
            _devicePropertyGetter = devicePropertyGetter;
            _deviceInfoSet = new DeviceInfoSet(allDevices: true);
            // Lazy: no enumeration happens until the first await of IntelDevices.
            IntelDevices = new AsyncLazy<ICollection<IDevice>>(GetIntelDevicesAsync);
        }

        public AsyncLazy<ICollection<IDevice>> IntelDevices { get; }

        public void Reset()
        {
            IntelDevices.Restart();
            // A new set is opened so the restarted load enumerates current devices and not the
            // snapshot taken at construction.
            _deviceInfoSet = new DeviceInfoSet(allDevices: true);
        }

        private async Task<ICollection<IDevice>> GetIntelDevicesAsync()
        {
            try
            {
                // The Intel filter runs synchronously on the caller's thread before any device
                // model is built.
                var devicesFromDeviceManager = (from device in _deviceInfoSet.Devices where IsIntelDevice(device) select device).ToList();

                if (devicesFromDeviceManager.Count == 0)
                {
                    Logger.Message("No Intel devices were found.");
                    return new List<IDevice>();
                }

                // A concurrent bag is used because the factory continuations may resume on
                // different thread-pool threads and add at the same time. As a result, the
                // returned order need not match device manager order.
                var intelDevices = new ConcurrentBag<IDevice>();
                // If any single factory call throws, WhenAll rethrows and the handler below
                // returns an empty list. Devices already built are discarded.
                await Task.WhenAll(devicesFromDeviceManager.Select(
                                       async deviceFromDeviceManager =>
                                       {
                                           var device = await _deviceFactory.CreateDeviceAsync(deviceFromDeviceManager)
                                                                            .ConfigureAwait(false);
                                           intelDevices.Add(device);
                                       }
                                   )).ConfigureAwait(false);

                return intelDevices.ToList();
            }
            catch (Exception e)
            {
                Logger.Exception(e, $"Something went wrong while collecting Intel devices from Device Manager");
            }

            return new List<IDevice>();
        }

        private bool IsIntelDevice(DeviceInfo deviceInfo)
        {
            // The hardware ID check comes first. A null, empty or non-Intel ID list falls through
            // to the manufacturer-name check.
            var hardwareIdValue = _devicePropertyGetter.TryGetProperty<ICollection<string>>(DevicePropertiesRepository.DeviceHardwareIds, deviceInfo);
            if (hardwareIdValue is not null && hardwareIdValue.Count > 0 && _manufacturerDefiner.IsIntelManufacturerId(hardwareIdValue))
            {
                return true;
            }

            // The name may be null; it is passed to the definer unchecked, so that method decides
            // the null case.
            string? manufacturerNameValue = _devicePropertyGetter.TryGetProperty<string>(DevicePropertiesRepository.DeviceManufacturer, deviceInfo);
            if (_manufacturerDefiner.IsIntelManufacturerName(manufacturerNameValue))
            {
                return true;
            }

            return false;
        }
    }
}
