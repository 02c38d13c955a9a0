/*
 * Formats devices as one printable text block under a caller-given header.
 */
using Installer.Core.Services.Readers.DevicesReader.DeviceModels;

namespace Installer.Core.Services.Collectors.DeviceCollector;

public interface IDeviceDetailsPreparer
{
    string PrepareDetailedInfoAboutDevices(IEnumerable<IDevice> devices, string header);
}
