using Installer.Core.Services.Readers.InfFilesReader.InfFileModels;

namespace Installer.Core.Services.DeviceInfFileMatcher.InstallerInfSelector.Selectors.DisplayClassSelector.CustomSelectors;

public interface ICustomSelector
{
    bool ConditionToRunSelector { get; }

    IEnumerable<DisplayInfFile> Select(IEnumerable<DisplayInfFile> infFiles);
}
