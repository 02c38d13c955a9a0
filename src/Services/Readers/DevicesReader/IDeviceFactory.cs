/*
 * Declares asynchronous creation of a device model from the DeviceInfo that Device Manager
 * reports.
 */
using Installer.Core.Services.Readers.DevicesReader.DeviceHelpers.DeviceManagerApi;
using Installer.Core.Services.Readers.DevicesReader.DeviceModels;

namespace Installer.Core.Services.Readers.DevicesReader;

public interface IDeviceFactory
{
    Task<IDevice> CreateDeviceAsync(DeviceInfo deviceInfo);
}
