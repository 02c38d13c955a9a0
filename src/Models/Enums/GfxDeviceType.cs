/*
 * Gfx device kinds, with Unknown as the zero default.
 */
namespace Installer.Core.Models.Enums;

public enum GfxDeviceType
{
    Unknown = 0,
    Discrete,
    Integrated
}
