/*
 * Kinds of DDInstall section in a setup file, with Unknown last.
 */
namespace Installer.Core.Models.Enums;

public enum DDInstallSectionType
{
    Main = 0,
    Components,
    Events,
    HW,
    Interfaces,
    Services,
    Software,
    WMI,
    Unknown
}
