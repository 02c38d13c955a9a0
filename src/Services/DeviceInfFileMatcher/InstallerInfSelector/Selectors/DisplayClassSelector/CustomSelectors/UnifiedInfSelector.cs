/*
 * When the UnifiedDriverOnly switch is set, narrows display INF files to DCH-design files that the
 * purpose definer classifies as Unified.
 */
using System.Collections.Generic;
using System.Linq;

using Installer.Core.Models.Enums;
using Installer.Core.Services.CommandLineArgsParser;
using Installer.Core.Services.Readers.InfFilesReader.InfFileHelpers.GfxPurposeDefiner;
using Installer.Core.Services.Readers.InfFilesReader.InfFileModels;

namespace Installer.Core.Services.DeviceInfFileMatcher.InstallerInfSelector.Selectors.DisplayClassSelector.CustomSelectors;
public class UnifiedInfSelector : ICustomSelector
{
    private readonly IArgsParserService _argsParserService;
    private readonly IGfxDchPurposeDefiner _gfxPurposeDefiner;

    public UnifiedInfSelector(IArgsParserService argsParserService, IGfxDchPurposeDefiner gfxPurposeDefiner)
    {
        _argsParserService = argsParserService;
        _gfxPurposeDefiner = gfxPurposeDefiner;
    }

    /// <summary>
    /// Reads ParsedSwitches on every access, so the switch value at the time of the check decides
    /// whether this selector runs.
    /// </summary>
    public bool ConditionToRunSelector => _argsParserService.ParsedSwitches.UnifiedDriverOnly;

    public IEnumerable<DisplayInfFile> Select(IEnumerable<DisplayInfFile> infFiles)
    {
        // The design-type test comes first, and && short-circuits, so files that are not DCH never
        // reach Define. The filter is deferred until the result is enumerated.
        return infFiles.Where(i => i.DesignType == InfFileDesignType.Dch
            && _gfxPurposeDefiner.Define(i) == GfxDchInfFilePurpose.Unified);
    }
}
