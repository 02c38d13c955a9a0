/*
 * Purposes a GfxDch setup file can have, with Integrated as zero and Unknown last.
 */
namespace Installer.Core.Models.Enums;

public enum GfxDchInfFilePurpose
{
    Integrated = 0,
    Discrete,
    Unified,
    OneCore,
    Legacy,
    Unknown
}
