/*
 * Exposes a lazily and asynchronously built collection of devices paired with setup files, plus a
 * Reset call.
 */
using System.Collections.Generic;
using Installer.Core.Models;

namespace Installer.Core.Services.Collectors.DeviceBundleCollector;

public interface IDeviceBundleCollector
{
    AsyncLazy<ICollection<DeviceDataBundle>> IntelDevicesWithMatchingInfFiles { get; }

    void Reset();
}
