/*
 * Returns an INF file's models sections whose decoration suits the running OS.
 */
using Installer.Core.Models.InfFileApiModels.Sections.Models;
using Installer.Core.Services.Readers.InfFilesReader.InfFileModels;

namespace Installer.Core.Services.DeviceInfFileMatcher.CompatibilityValidator.Validators;

public interface IOperatingSystemInfValidator
{
    ICollection<ModelsSection> GetModelsSectionsSupportingOs(IInfFile infFile);
}
