using Installer.Core.Services.Readers.DevicesReader.DeviceModels;

namespace Installer.Core.Services.Readers.DevicesReader.DeviceDrivers.BaseData;

/// <summary>
/// Loads one property of a display device.
/// </summary>
public interface IDisplayLoader
{
    void Load(DisplayDevice displayDevice);
}
