/*
 * Fills a BaseDevice by running every injected IBaseLoader on it in enumeration order. Each loader
 * sets its own properties on the same instance.
 */
using Installer.Core.Services.Readers.DevicesReader.DeviceDrivers.BaseData;
using Installer.Core.Services.Readers.DevicesReader.DeviceLoader.Loaders.BaseDeviceLoader.Loaders;
using Installer.Core.Services.Readers.DevicesReader.DeviceModels;
using Installer.Core.Utilities.Logging;

namespace Installer.Core.Services.Readers.DevicesReader.DeviceLoader.Loaders.BaseDeviceLoader;

public class BaseDeviceLoader : IBaseDeviceLoader
{
    private readonly IEnumerable<IBaseLoader> _baseLoaders;

    public BaseDeviceLoader(IEnumerable<IBaseLoader> baseLoaders)
    {
        _baseLoaders = baseLoaders;
    }

    public void Load(BaseDevice baseDevice)
    {
        try
        {
            foreach (var loader in _baseLoaders)
            {
                loader.LoadProperty(baseDevice);
            }
        }
        catch (Exception e)
        {
            Logger.Exception(e, "Something went wrong while loading \"BaseDevice\".");
            // The first loader that throws stops the remaining ones. Properties already set stay
            // set, and the exception is logged and rethrown.
            throw;
        }
    }
}
