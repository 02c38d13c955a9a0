using Installer.Core.Models;
using Installer.Core.Services.Readers.DevicesReader.DeviceModels;

namespace Installer.Core.Services.DeviceInfFileMatcher;

public interface IDeviceInfFileMatcher
{
    Task<ICollection<DeviceDataBundle>> MatchDriversForDevicesAsync(IEnumerable<IDevice> devices);
}
