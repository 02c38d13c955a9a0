using Installer.Core.Models.Enums;
using Installer.Core.Services.Readers.DevicesReader.DeviceModels;

namespace Installer.Core.Services.Readers.DevicesReader.DeviceDrivers.BaseData;

/// <summary>
/// Loads what is particular to the devices of one setup class.
/// </summary>
public interface ILoader
{
    DeviceSetupClassType LoaderTarget { get; }

    void Load(IDevice device);
}
