/*
 * Device Manager problem codes, numbered as Windows reports them, where 0 means no problem.
 */
namespace Installer.Core.Models.Enums;

public enum DeviceManagerErrorCodes
{
    DeviceNoProblemCode = 0,
    CannotFindEnoughFreeResources = 12,
    DeviceRebootRequiredCode = 14,
}
