using Installer.Core.Services.Readers.DevicesReader.DeviceModels;

namespace Installer.Core.Services.Readers.DevicesReader.DeviceDrivers.BaseData;

/// <summary>
/// Loads one property that every device has.
/// </summary>
public interface IBaseLoader
{
    void LoadProperty(BaseDevice baseDevice);
}
