/*
 * Progress stages the installer can report, from uninstalling and installing drivers through
 * extras, firmware updates and cleanup. The values follow declaration order from zero.
 */
namespace Installer.Core.Models.Enums;

public enum InstallationStatus
{
    UninstallingGraphicsDriver = 0,
    UninstallingAudioDriver,
    InstallingNewGraphicsDriver,
    InstallingNewAudioDriver,
    PreparingDriverResources,
    InitializingInstallation,
    CollectingInfoAboutDrivers,
    RevertingDriverOperations,
    FinalizingDriverOperation,
    FinalizingInstallation,
    InstallingExtras,
    FirmwareUpdateInProgress,
    FWUpdateServiceStart,
    CleaningUpOldDrivers,
}
