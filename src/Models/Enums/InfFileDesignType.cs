/*
 * Design of a setup file, Dc or Dch, with Unknown as zero.
 */
namespace Installer.Core.Models.Enums;

public enum InfFileDesignType
{
    Unknown = 0,
    Dc,
    Dch
}
