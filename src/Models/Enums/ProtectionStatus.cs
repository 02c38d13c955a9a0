/*
 * Protection on, off or unknown, with explicit values 0 to 2.
 */
namespace Installer.Core.Models.Enums;

public enum ProtectionStatus
{
    PROTECTION_OFF = 0,
    PROTECTION_ON = 1,
    PROTECTION_UNKNOWN = 2
}
