/*
 * What a driver operation does: install, uninstall or roll back.
 */
namespace Installer.Core.Models.Enums;

public enum DriverOperationType
{
    Installation = 0,
    Uninstallation,
    Rollback
}
