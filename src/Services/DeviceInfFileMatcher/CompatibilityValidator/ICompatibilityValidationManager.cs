/*
 * Decides which INF files support a device in four ways. It can filter a list of files, test one
 * file, return the models entry that matched the device, or return that entry together with its
 * models section.
 */
using Installer.Core.Models.InfFileApiModels.Sections.Models;
using Installer.Core.Services.Readers.DevicesReader.DeviceModels;
using Installer.Core.Services.Readers.InfFilesReader.InfFileModels;

namespace Installer.Core.Services.DeviceInfFileMatcher.CompatibilityValidator;

public interface ICompatibilityValidationManager
{
    ICollection<IInfFile> SelectInfsThatSupportDevice(IDevice device, IEnumerable<IInfFile> searchableList);

    bool IsDeviceSupportedByInf(IDevice device, IInfFile infFile);

    ModelsEntry MatchingModelsEntryForDevice(IDevice device, IInfFile infFile);

    (ModelsEntry matchingModelsEntry, ModelsSection matchingModelsSection) MatchingModelsEntryForDeviceWithModelSection(IDevice device, IInfFile infFile);
}
