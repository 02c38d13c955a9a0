/*
 * Maps a display INF file to one of five graphics driver purposes by comparing its bare file name,
 * ignoring case, with five names from Constants. A name matching none of them gives Unknown, and
 * so does any exception.
 */
using Installer.Core.Models.Enums;
using Installer.Core.Services.Readers.InfFilesReader.InfFileModels;
using Installer.Core.Utilities.Logging;

namespace Installer.Core.Services.Readers.InfFilesReader.InfFileHelpers.GfxPurposeDefiner;

/// <summary>
/// Tells what a graphics INF file is for by its file name.
/// </summary>
public class GfxDchPurposeDefiner : IGfxDchPurposeDefiner
{
    public GfxDchInfFilePurpose Define(DisplayInfFile infFile)
    {
        try
        {
            // A null infFile or path throws inside the try, since a null fileName cannot call
            // Equals; the exception is logged and the result is Unknown.
            var fileName = Path.GetFileName(infFile.InfFilePath);
            bool Is(string name) => fileName.Equals(name, StringComparison.OrdinalIgnoreCase);
            // The names are tested in this order, so if two constants held the same name, the
            // earlier purpose would win.
            return Is(Constants.GraphicsIntegratedDriverFileName) ? GfxDchInfFilePurpose.Integrated
                : Is(Constants.GraphicsDiscreteDriverFileName) ? GfxDchInfFilePurpose.Discrete
                : Is(Constants.GraphicsUnifiedDriverFileName) ? GfxDchInfFilePurpose.Unified
                : Is(Constants.GraphicsOneCoreDriverFileName) ? GfxDchInfFilePurpose.OneCore
                : Is(Constants.GraphicsLegacyDriverFileName) ? GfxDchInfFilePurpose.Legacy
                : GfxDchInfFilePurpose.Unknown;
        }
        catch (Exception e)
        {
            // The exception is logged, not rethrown, and control falls through to the Unknown
            // below.
            Logger.Exception(e, "Something went wrong while defining the purpose of the graphics INF file");
        }

        return GfxDchInfFilePurpose.Unknown;
    }
}
