/*
 * Declares a loader that fills in the properties of a given base device.
 */
using Installer.Core.Services.Readers.DevicesReader.DeviceModels;

namespace Installer.Core.Services.Readers.DevicesReader.DeviceLoader.Loaders.BaseDeviceLoader;

public interface IBaseDeviceLoader
{
    void Load(BaseDevice baseDevice);
}
