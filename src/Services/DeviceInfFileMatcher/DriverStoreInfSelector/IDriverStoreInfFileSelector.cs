using Installer.Core.Services.Readers.DevicesReader.DeviceModels;
using Installer.Core.Services.Readers.InfFilesReader.InfFileModels;

namespace Installer.Core.Services.DeviceInfFileMatcher.DriverStoreInfSelector;

public interface IDriverStoreInfFileSelector
{
    Task<IInfFile> CollectDriverInUseForDeviceAsync(IDevice device);

    Task<ICollection<IInfFile>> CollectUnusedIntelDriversForDeviceAsync(IDevice device);
}
