/*
 * Kinds of device corruption found, with NoCorruption as the healthy case.
 */
namespace Installer.Core.Models.Enums;

public enum DeviceCorruptionType
{
    RegistryKeyCorruption = 0,
    FilesCorruption,
    RebootRequired,
    NoCorruption,
}
