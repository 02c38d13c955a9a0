/*
 * Device setup classes that are told apart, with Unknown as the zero default.
 */
namespace Installer.Core.Models.Enums;

public enum DeviceSetupClassType
{
    Unknown = 0,
    General,
    Display,
    Media,
    Extension,
    System,
    SoftwareComponent,
    USBDevice,
}
