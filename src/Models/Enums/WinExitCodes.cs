/*
 * Process exit codes with explicit values, where 0 is success. Value 14 matches REBOOT_REQUIRED in
 * MupExitCodes, while 15 means different things in the two enums.
 */
using System;

namespace Installer.Core.Models.Enums;

[Flags]
public enum WinExitCodes
{
    SUCCESS = 0,
    ERROR = 1,
    REBOOTING_SYSTEM = 2,
    PLATFORM_UNSUPPORTED = 5,
    CLOSED_BY_USER = 6,
    ERROR_BAD_COMMAND = 7,
    DRIVER_FILE_NOT_FOUND = 8,
    DRIVER_DIGITAL_SIGNATURE_MISSING = 9,
    EXTRAS_DIGITAL_SIGNATURE_MISSING = 10,
    INSUFFICIENT_DISK_SPACE = 11,
    REBOOT_REQUIRED_BEFORE_SETUP = 13,
    REBOOT_REQUIRED = 14,
    CLOSE_PROCESSES_BEFORE_CONTINUATION = 15,
    OTHER_INSTALLATION_IN_PROGRESS = 16
}
