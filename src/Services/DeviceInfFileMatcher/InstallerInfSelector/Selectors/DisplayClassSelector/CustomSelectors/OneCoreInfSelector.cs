/*
 * When the OneCoreDriverOnly switch is set, narrows display INF files to those that the purpose
 * definer classifies as OneCore.
 */
using System.Collections.Generic;
using System.Linq;

using Installer.Core.Models.Enums;
using Installer.Core.Services.CommandLineArgsParser;
using Installer.Core.Services.Readers.InfFilesReader.InfFileHelpers.GfxPurposeDefiner;
using Installer.Core.Services.Readers.InfFilesReader.InfFileModels;

namespace Installer.Core.Services.DeviceInfFileMatcher.InstallerInfSelector.Selectors.DisplayClassSelector.CustomSelectors;
public class OneCoreInfSelector : ICustomSelector
{
    private readonly IArgsParserService _argsParserService;
    private readonly IGfxDchPurposeDefiner _gfxPurposeDefiner;

    public OneCoreInfSelector(IArgsParserService argsParserService, IGfxDchPurposeDefiner gfxDchPurposeDefiner)
    {
        _argsParserService = argsParserService;
        _gfxPurposeDefiner = gfxDchPurposeDefiner;
    }

    /// <summary>
    /// Reads ParsedSwitches on every access, so the switch value at the time of the check decides
    /// whether this selector runs.
    /// </summary>
    public bool ConditionToRunSelector => _argsParserService.ParsedSwitches.OneCoreDriverOnly;

    public IEnumerable<DisplayInfFile> Select(IEnumerable<DisplayInfFile> infFiles)
    {
        // The filter is deferred: Define runs for each file only when the result is enumerated,
        // and again on every enumeration.
        return infFiles.Where(i => _gfxPurposeDefiner.Define(i) == GfxDchInfFilePurpose.OneCore);
    }
}
