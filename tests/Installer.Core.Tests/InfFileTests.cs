/*
 * Reads INF files through the factory. The tests cover manufacturer and decorated models sections
 * with string substitution, the design type of display INFs, the skipping of unreadable paths, and
 * the purpose chosen from a file name. Read builds a factory and returns one model for each file
 * it could read.
 */
using Installer.Core.Models.Enums;
using Installer.Core.Models.InfFileApiModels.Sections.Models.Identifiers.Factory;
using Installer.Core.Services.Readers.Helpers.ManufacturerDefiner;
using Installer.Core.Services.Readers.InfFilesReader;
using Installer.Core.Services.Readers.InfFilesReader.InfFileHelpers.GfxPurposeDefiner;
using Installer.Core.Services.Readers.InfFilesReader.InfFileModels;
using Xunit;

namespace Installer.Core.Tests;

public class InfFileTests
{
    private static Task<ICollection<IInfFile>> Read(params string[] paths) =>
        new InfFileFactory(new IdentifierFactory(), new ManufacturerDefiner()).CreateInfFilesFromPathsAsync(paths);

    [Fact]
    public async Task ReadsManufacturerAndDecoratedModelsSections()
    {
        // The text covers ; comments, %token% names resolved from [Strings] despite a different
        // letter case, a quoted description containing %%, a backslash line continuation and two
        // OS decorations on one Manufacturer line.
        var path = TestEnvironment.WriteTempFile("""
            ; a comment
            [Version]
            Signature="$WINDOWS NT$"

            [Manufacturer]
            %intel%=Gfx, NTamd64.10.0...16299, NTamd64.10.0.1.0.22000 ; two decorations

            [Gfx.NTamd64.10.0...16299]
            %Dev1% = Install_A, PCI\VEN_8086&DEV_56A0
            "100%% Quoted, Desc" = Install_B, \
                PCI\VEN_8086&DEV_56A1&SUBSYS_10208086&REV_08, PCI\CC_0300

            [Gfx.NTamd64.10.0.1.0.22000]
            %DEV1% = Install_C, PCI\VEN_8086&DEV_A780
            %Dev1% = Install_D

            [Strings]
            Intel = "Intel Corporation"
            dev1 = "Sample display adapter"
            """, ".inf");
        // The file is rewritten as UTF-16 with the same text, so the reader must handle that
        // encoding.
        File.WriteAllText(path, File.ReadAllText(path), System.Text.Encoding.Unicode);

        var entry = Assert.Single(Assert.Single(await Read(path)).ManufacturerSection.ManufacturerEntries);
        Assert.Equal(("Intel Corporation", "Gfx"), (entry.ManufacturerName, entry.ModelsSectionName));
        var sections = entry.ModelsSections.ToList();
        Assert.Equal(["Gfx.NTamd64.10.0...16299", "Gfx.NTamd64.10.0.1.0.22000"], sections.Select(s => s.Name));
        var os = sections[1].TargetOsVersion;
        // The decoration 10.0.1.0.22000 splits as major, minor, product type, suite mask and
        // build, so 10, 0, 1 and 22000 are asserted and the suite value 0 is not.
        Assert.Equal(["10", "0", "1", "22000"], [os.OSMajorVersion, os.OSMinorVersion, os.ProductType, os.BuildNumber]);
        // In 10.0...16299, the empty product type stays an empty string, while the build is still
        // 16299.
        Assert.Equal(("", "16299"), (sections[0].TargetOsVersion.ProductType, sections[0].TargetOsVersion.BuildNumber));

        // The continued entry's first id becomes its HardwareId, and PCI\CC_0300 after it does
        // not.
        Assert.Equal([@"PCI\VEN_8086&DEV_56A0", @"PCI\VEN_8086&DEV_56A1&SUBSYS_10208086&REV_08"], sections[0].ModelsEntries.Select(m => m.HardwareId.ToString()));
        // %Dev1% = Install_D has no hardware id and gives no entry, so one entry remains.
        Assert.Equal(@"PCI\VEN_8086&DEV_A780", Assert.Single(sections[1].ModelsEntries).HardwareId.ToString());
    }

    /// <summary>
    /// A 13 in any entry, whether the default or Copy_Sys, gives Dch, and 11 alone gives Dc.
    /// </summary>
    [Theory]
    [InlineData("DefaultDestDir = 13", InfFileDesignType.Dch)]
    [InlineData("DefaultDestDir = 11\nCopy_Sys = 13", InfFileDesignType.Dch)]
    [InlineData("DefaultDestDir = 11", InfFileDesignType.Dc)]
    public async Task ReadsDisplayInfDesignType(string destinationDirs, InfFileDesignType expected)
    {
        // Class=Display makes the factory return a DisplayInfFile. Only the DestinationDirs
        // content varies between cases.
        var path = TestEnvironment.WriteTempFile($"[Version]\nClass=Display\n[DestinationDirs]\n{destinationDirs}\n", ".inf");

        Assert.Equal(expected, Assert.IsType<DisplayInfFile>(Assert.Single(await Read(path))).DesignType);
    }

    [Fact]
    public async Task SkipsUnreadableFile()
    {
        var path = TestEnvironment.WriteTempFile("[Version]\nClass=Net\n", ".inf");

        // The .missing path does not exist and is left out. The Net class file comes back as the
        // one result.
        Assert.Equal(path, Assert.Single(await Read(path + ".missing", path)).InfFilePath);
    }

    [Theory]
    [InlineData(Constants.GraphicsIntegratedDriverFileName, GfxDchInfFilePurpose.Integrated)]
    [InlineData("IIGD_DCH_D.INF", GfxDchInfFilePurpose.Discrete)]
    [InlineData(Constants.GraphicsUnifiedDriverFileName, GfxDchInfFilePurpose.Unified)]
    [InlineData(Constants.GraphicsOneCoreDriverFileName, GfxDchInfFilePurpose.OneCore)]
    [InlineData(Constants.GraphicsLegacyDriverFileName, GfxDchInfFilePurpose.Legacy)]
    [InlineData("other.inf", GfxDchInfFilePurpose.Unknown)]
    public void DefinesGfxPurposeByFileName(string fileName, GfxDchInfFilePurpose expected)
    {
        // The path is never created, so the purpose comes from the file name alone. A name that
        // matches no constant gives Unknown.
        Assert.Equal(expected, new GfxDchPurposeDefiner().Define(new DisplayInfFile(Path.Combine(Path.GetTempPath(), fileName))));
    }
}
