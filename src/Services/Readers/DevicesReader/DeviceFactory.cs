using Installer.Core.Models.Enums;
using Installer.Core.Services.Readers.DevicesReader.DeviceDrivers.BaseData;
using Installer.Core.Services.Readers.DevicesReader.DeviceHelpers.DeviceManagerApi;
using Installer.Core.Services.Readers.DevicesReader.DeviceLoader.Loaders.BaseDeviceLoader;
using Installer.Core.Services.Readers.DevicesReader.DeviceModels;

namespace Installer.Core.Services.Readers.DevicesReader;

/// <summary>
/// Makes a device of Device Manager's: a DisplayDevice for the Display setup class, else a BaseDevice; loads what
/// every device has, then what the loader of its setup class adds.
/// </summary>
public class DeviceFactory : IDeviceFactory
{
    private static readonly Guid DisplayClassGuid = new("4d36e968-e325-11ce-bfc1-08002be10318");

    private readonly IBaseDeviceLoader _baseDeviceLoader;
    private readonly IEnumerable<ILoader> _loaders;

    public DeviceFactory(IBaseDeviceLoader baseDeviceLoader, IEnumerable<ILoader> loaders)
    {
        _baseDeviceLoader = baseDeviceLoader;
        _loaders = loaders;
    }

    public Task<IDevice> CreateDeviceAsync(DeviceInfo deviceInfo)
    {
        return Task.Run<IDevice>(() =>
        {
            var setupClass = deviceInfo.ClassGuid == DisplayClassGuid ? DeviceSetupClassType.Display : DeviceSetupClassType.Unknown;
            var device = setupClass == DeviceSetupClassType.Display ? new DisplayDevice(deviceInfo) : new BaseDevice(deviceInfo);

            _baseDeviceLoader.Load(device);
            _loaders.FirstOrDefault(l => l.LoaderTarget == setupClass)?.Load(device);
            return device;
        });
    }
}
