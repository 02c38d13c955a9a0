/*
 * Checks the two INF collectors and the location checker on real temporary folders. WriteInf
 * writes a minimal INF whose one models entry carries the given PCI vendor id, and that id decides
 * whether a collector treats the file as the vendor's. The installer collector is tested for how
 * deep below its root it searches. The driver store collector is tested for which folders and
 * vendors it keeps, and the checker for paths in the user profile.
 */
using Installer.Core.Models.InfFileApiModels.Sections.Models.Identifiers.Factory;
using Installer.Core.Services.Collectors.DriverCollector;
using Installer.Core.Services.Collectors.DriverCollector.Helpers;
using Installer.Core.Services.Collectors.DriverCollector.InstallerDriverCollector;
using Installer.Core.Services.Locators.DriverStoreLocator;
using Installer.Core.Services.Locators.FileLocator;
using Installer.Core.Services.Locators.InstallerLocator;
using Installer.Core.Services.MupHelpers.MupFileExistenceChecker;
using Installer.Core.Services.Readers.Helpers.ManufacturerDefiner;
using Installer.Core.Services.Readers.InfFilesReader;
using Installer.Core.Services.Security.PathSecureLocationChecker;
using Xunit;

namespace Installer.Core.Tests;

public class DriverCollectorTests
{
    private static readonly InfFileFactory Factory = new(new IdentifierFactory(), new ManufacturerDefiner());

    private static void WriteInf(string directory, string fileName, string vendorId)
    {
        Directory.CreateDirectory(directory);
        // The [Manufacturer] line points at section M, whose single entry has a hardware id built
        // from vendorId.
        File.WriteAllText(Path.Combine(directory, fileName), $"[Manufacturer]\nVendor=M\n[M]\nDevice = S, PCI\\VEN_{vendorId}&DEV_0001\n");
    }

    [Theory]
    [InlineData(false, new[] { "four.inf" })]
    [InlineData(true, new[] { "five.inf", "four.inf" })]
    public async Task InstallerCollectorFindsInfFilesDownToItsDepth(bool withMupFile, string[] expected)
    {
        // A fresh, uniquely named folder under the application directory keeps runs apart, and the
        // filter below keeps only files from it.
        var root = Path.Combine(AppContext.BaseDirectory, Guid.NewGuid().ToString("N"));
        try
        {
            WriteInf(Path.Combine(root, "a", "b", "c"), "four.inf", "8086");
            WriteInf(Path.Combine(root, "a", "b", "c", "d"), "five.inf", "8086");
            if (withMupFile)
            {
                // With this file at the root, five.inf one folder deeper (a/b/c/d) is found too.
                // Without it, the search returns only four.inf in a/b/c.
                File.WriteAllText(Path.Combine(root, Constants.MupFileName), "<mup/>");
            }

            var collector = new InstallerDriverCollector(new InfFileLogger(), new PathSecureLocationChecker(), Factory, new FileLocator(),
                new InstallerLocator(), new MupFileExistenceChecker(new InstallerLocator(), new FileLocator()));

            // Names are sorted before comparing, so the expected arrays list them alphabetically.
            var found = (await collector.InstallerInfFiles).Where(i => i.InfFilePath.StartsWith(root)).Select(i => Path.GetFileName(i.InfFilePath));
            Assert.Equal(expected, found.Order());
        }
        finally
        {
            Directory.Delete(root, true);
        }
    }

    [Fact]
    public async Task DriverStoreCollectorKeepsVendorInfFiles()
    {
        var systemDrive = TestEnvironment.CreateTempDirectory().FullName;
        // The driver store repository path below is built from this folder, so all INF files
        // written for the test lie inside it.
        TestEnvironment.Set("SystemDrive", systemDrive);
        var repository = Path.Combine(systemDrive, Constants.DriverStorePathWithoutSystemDirectory);
        WriteInf(Path.Combine(repository, "vendor_1"), "vendor.inf", "8086");
        WriteInf(Path.Combine(repository, "other_1"), "other.inf", "10DE");
        WriteInf(Path.Combine(repository, "vendor_2", "sub"), "deep.inf", "8086");

        var collector = new DriverStoreDriverCollector(new DriverStoreLocator(), new FileLocator(), Factory, new InfFileLogger());

        // other.inf is dropped for its vendor id 10DE. deep.inf, two folders below the repository,
        // is not returned, so vendor.inf is the only result.
        Assert.Equal("vendor.inf", Path.GetFileName(Assert.Single(await collector.IntelInfFiles).InfFilePath));
    }

    [Fact]
    public void PathSecureLocationCheckerRejectsUserProfileItself()
    {
        var checker = new PathSecureLocationChecker();

        // A file in a temp folder passes, while a file directly in the user profile folder fails.
        Assert.True(checker.IsSafeLocation(Path.Combine(TestEnvironment.CreateTempDirectory().FullName, "x.inf")));
        Assert.False(checker.IsSafeLocation(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "x.inf")));

        // Here the vendor's Program Files folder is the relative "Intel", so "Intel/../x.inf" is a file of the working folder.
        var workingFolder = Environment.CurrentDirectory;
        // The working folder is process-wide, so the finally block restores it whatever the
        // assertion does.
        Environment.CurrentDirectory = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
        try
        {
            Assert.False(checker.IsSafeLocation(Path.Combine("Intel", "..", "x.inf")));
        }
        finally
        {
            Environment.CurrentDirectory = workingFolder;
        }
    }
}
