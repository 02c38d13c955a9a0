/*
 * Reads each INF path on the thread pool into an InfFile, or a DisplayInfFile when the Version
 * section names the Display class. Each file goes through the same steps: classify it, build the
 * Manufacturer section's entries and their models sections, then mark it as the vendor's. All INF
 * lookups go through Lines, so a missing section counts as empty. A file that throws is logged and
 * dropped, and the other files are still returned.
 */
using Installer.Core.Models.Enums;
using Installer.Core.Models.InfFileApiModels.Directives;
using Installer.Core.Models.InfFileApiModels.Sections.Manufacturer;
using Installer.Core.Models.InfFileApiModels.Sections.Models;
using Installer.Core.Models.InfFileApiModels.Sections.Models.Identifiers.Factory;
using Installer.Core.Services.Readers.Helpers.ManufacturerDefiner;
using Installer.Core.Services.Readers.InfFilesReader.InfFileHelpers;
using Installer.Core.Services.Readers.InfFilesReader.InfFileModels;
using Installer.Core.Utilities.Logging;

namespace Installer.Core.Services.Readers.InfFilesReader;

/// <summary>
/// Reads INF files into their manufacturers and models; a Display class file becomes a DisplayInfFile.
/// </summary>
public class InfFileFactory : IInfFileFactory
{
    private const string VersionSectionName = "Version";
    private const string ClassKey = "Class";
    private const string DisplayClassName = "Display";
    private const string ManufacturerSectionName = "Manufacturer";
    private const string DestinationDirsSectionName = "DestinationDirs";
    private const string DriverStoreDirId = "13";

    private readonly IIdentifierFactory _identifierFactory;
    private readonly IManufacturerDefiner _manufacturerDefiner;

    public InfFileFactory(IIdentifierFactory identifierFactory, IManufacturerDefiner manufacturerDefiner)
    {
        _identifierFactory = identifierFactory;
        _manufacturerDefiner = manufacturerDefiner;
    }

    public async Task<ICollection<IInfFile>> CreateInfFilesFromPathsAsync(IEnumerable<string> infFilePaths)
    {
        try
        {
            // Each file runs as its own task, and WhenAll keeps the results in input order.
            // CreateInfFile catches its own exceptions and returns null, so one bad file does not
            // fault the whole batch.
            var infFiles = await Task.WhenAll(infFilePaths.Select(p => Task.Run(() => CreateInfFile(p)))).ConfigureAwait(false);
            return infFiles.Where(i => i is not null).ToList();
        }
        catch (Exception e)
        {
            Logger.Exception(e, "Something went wrong while reading the INF files");
        }

        // This path is reached when the outer try catches an exception, for example when
        // infFilePaths is null. The caller then gets an empty list, never null.
        return new List<IInfFile>();
    }

    private IInfFile CreateInfFile(string infFilePath)
    {
        try
        {
            var infFileInfo = new InfFileInfoSet(infFilePath);
            // Both the Class key and the Display value are compared case-insensitively, so "class
            // = display" also counts.
            bool isDisplay = Lines(infFileInfo, VersionSectionName).Any(l => l.Key.Equals(ClassKey, StringComparison.OrdinalIgnoreCase)
                                                                             && l.GetValue(0).Equals(DisplayClassName, StringComparison.OrdinalIgnoreCase));
            // The Dch check needs a DestinationDirs line whose first value is exactly "13",
            // compared ordinally.
            InfFile infFile = isDisplay
                ? new DisplayInfFile(infFilePath)
                {
                    DesignType = Lines(infFileInfo, DestinationDirsSectionName).Any(l => l.GetValue(0) == DriverStoreDirId) ? InfFileDesignType.Dch : InfFileDesignType.Dc
                }
                : new InfFile(infFilePath);

            infFile.InfFileInfo = infFileInfo;
            infFile.ManufacturerSection = new ManufacturerSection
            {
                ManufacturerEntries = Lines(infFileInfo, ManufacturerSectionName).Select(l => CreateManufacturerEntry(infFileInfo, l.Key, l.Values)).ToList()
            };
            var entries = infFile.ManufacturerSection.ManufacturerEntries;
            // The check stops early when any manufacturer name matches. Only then are the hardware
            // ids of every models section checked for the vendor id.
            infFile.IsIntelManufacturer = entries.Any(e => _manufacturerDefiner.IsIntelManufacturerName(e.ManufacturerName))
                                          || _manufacturerDefiner.IsIntelManufacturerId(entries.SelectMany(e => e.ModelsSections)
                                                                                               .SelectMany(s => s.ModelsEntries)
                                                                                               .Select(m => m.HardwareId.ToString()));
            return infFile;
        }
        catch (Exception e)
        {
            Logger.Exception(e, $"Something went wrong while reading the INF file \"{infFilePath}\"");
        }

        return null;
    }

    private ManufacturerEntry CreateManufacturerEntry(InfFileInfoSet infFileInfo, string key, List<string> values)
    {
        // For "Key = Models, NTamd64", the models section is "Models". With no values at all, the
        // key itself names the models section.
        var modelsSectionName = values.Count > 0 ? values[0] : key;
        var entry = new ManufacturerEntry { ManufacturerName = key.Length > 0 ? key : modelsSectionName, ModelsSectionName = modelsSectionName };
        // The undecorated section is added only when the file has it. Decorated sections below are
        // always added, and a missing one stays empty.
        if (infFileInfo.GetSection(modelsSectionName) is not null)
        {
            entry.ModelsSections.Add(CreateModelsSection(infFileInfo, modelsSectionName, null));
        }

        // Blank decorations are skipped. With values ["Models", "", "NTamd64"], only "Models"
        // joined by the separator to "NTamd64" is added.
        foreach (var decoration in values.Skip(1).Where(d => d.Length > 0))
        {
            entry.ModelsSections.Add(CreateModelsSection(infFileInfo, $"{modelsSectionName}{Constants.TargetOsVersionSeparator}{decoration}", new TargetOSVersion(decoration)));
        }

        return entry;
    }

    private ModelsSection CreateModelsSection(InfFileInfoSet infFileInfo, string name, TargetOSVersion targetOsVersion)
    {
        var modelsSection = new ModelsSection { Name = name, TargetOsVersion = targetOsVersion };
        foreach (var line in Lines(infFileInfo, name))
        {
            // The value at index 1 is taken as the hardware id. A line the identifier factory
            // returns null for adds no entry.
            var hardwareId = _identifierFactory.CreateIdentifier(line.GetValue(1));
            if (hardwareId is not null)
            {
                modelsSection.ModelsEntries.Add(new ModelsEntry { HardwareId = hardwareId });
            }
        }

        return modelsSection;
    }

    private static IEnumerable<DirectiveBase> Lines(InfFileInfoSet infFileInfo, string sectionName) =>
        infFileInfo.GetSection(sectionName)?.Lines ?? [];
}
