/*
 * Contract for naming the graphics driver purpose of a display INF file; GfxDchPurposeDefiner
 * implements it.
 */
using Installer.Core.Models.Enums;
using Installer.Core.Services.Readers.InfFilesReader.InfFileModels;

namespace Installer.Core.Services.Readers.InfFilesReader.InfFileHelpers.GfxPurposeDefiner;

public interface IGfxDchPurposeDefiner
{
    GfxDchInfFilePurpose Define(DisplayInfFile infFile);
}
