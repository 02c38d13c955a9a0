/*
 * Exposes devices as an AsyncLazy collection, computed on first await, plus Reset.
 */
using Installer.Core.Models;
using Installer.Core.Services.Readers.DevicesReader.DeviceModels;

namespace Installer.Core.Services.Collectors.DeviceCollector;

public interface IDevicesCollector
{
    AsyncLazy<ICollection<IDevice>> IntelDevices { get; }

    void Reset();
}
