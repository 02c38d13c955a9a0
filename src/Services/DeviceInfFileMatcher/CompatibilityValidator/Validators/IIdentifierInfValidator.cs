/*
 * Estimates which entry of a single given models section matches a given device.
 */
using Installer.Core.Models.InfFileApiModels.Sections.Models;
using Installer.Core.Services.Readers.DevicesReader.DeviceModels;

namespace Installer.Core.Services.DeviceInfFileMatcher.CompatibilityValidator.Validators;

public interface IIdentifierInfValidator
{
    ModelsEntry EstimateModelsEntryForDevice(IDevice device, ModelsSection modelsSection);
}
