/*
 * Why uninstallation failed: there was nothing to remove, or the removal itself failed.
 */
namespace Installer.Core.Models.Enums;

public enum UninstallerErrorType
{
    NoComponentToUninstall = 0,
    UninstallFailed,
}
