/*
 * Kinds of device operation the installer runs, with StartOver as zero.
 */
namespace Installer.Core.Models.Enums;

public enum DeviceOperationType
{
    StartOver = 0,
    Update,
    Repair,
    Uninstallation,
    ComponentsOnly,
}
