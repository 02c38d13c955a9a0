/*
 * Kinds of failure or warning the installer handles and reports, from platform and system checks
 * through signature, disk-space, reboot and downgrade problems, with WrongPlatform as the zero
 * default.
 */
namespace Installer.Core.Models.Enums;

public enum HandledExceptionType
{
    WrongPlatform = 0,
    WrongOperatingSystem,
    FreshInstallationFailed,
    InstallationFailed,
    RepairFailed,
    ExtrasComponentInstallationFailed,
    UninstallationFailed,
    NoDriverToInstallFound,
    NoDriverToUninstallFound,
    DriverDigitalSignatureError,
    ExtrasDigitalSignatureError,
    InsufficientDiskSpace,
    AutoRebootRequired,
    RebootRequired,
    DriverTypeDowngradeError,
    DriverLegacy4IdToDchError,
    DriverLegacy4IdToDchWarning,
    OtherDriverInstallationIsInProgress,
}
