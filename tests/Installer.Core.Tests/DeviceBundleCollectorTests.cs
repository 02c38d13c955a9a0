using Installer.Core.Extensions;
using Installer.Core.Services.Collectors.CommandLineArgsCollector;
using Installer.Core.Services.Collectors.DeviceBundleCollector;
using Installer.Core.Services.DeviceInfFileMatcher.CompatibilityValidator.Validators;
using Installer.Core.Services.DeviceInfFileMatcher.DriverStoreInfSelector;
using Installer.Core.Services.Readers.DevicesReader.DeviceModels;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Installer.Core.Tests;

public class DeviceBundleCollectorTests
{
    /// <summary>
    /// Fixes the OS at build 22631 so that OS-decorated models sections match the same way on any
    /// host.
    /// </summary>
    private sealed class ThisOsValidator : OperatingSystemInfValidator
    {
        protected override OperatingSystem UserOsOperatingSystem => new(PlatformID.Win32NT, new Version(10, 0, 22631));
    }

    /// <summary>
    /// dch sets DefaultDestDir to 13 rather than 11; %Vendor% and %Device% resolve through the
    /// [Strings] section.
    /// </summary>
    private static void WriteInf(string folder, string fileName, string hardwareId, string decoration = "NTamd64.10.0", bool dch = false)
    {
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, fileName), $@"[Version]
Class=Display
[DestinationDirs]
DefaultDestDir = {(dch ? 13 : 11)}
[Manufacturer]
%Vendor% = Models, {decoration}
[Models.{decoration}]
%Device% = Install, {hardwareId}
[Strings]
Vendor = ""Intel Corporation""
Device = ""Vendor graphics""
");
    }

    /// <summary>
    /// Each expected list is sorted by file name, to compare with Order(). iigd_dch_d.inf asks for
    /// build 99999 or later and iigd_dch_i.inf lists another device, so neither is ever expected.
    /// </summary>
    [Theory]
    [InlineData(null, new[] { "igdlh64.inf", "iigd_dch.inf", "iigd_oc.inf" })]
    [InlineData("-LegacyDriverOnly", new[] { "igdlh64.inf" })]
    [InlineData("/OneCoreDriverOnly", new[] { "iigd_oc.inf" })]
    [InlineData("--UnifiedDriverOnly", new[] { "iigd_dch.inf" })]
    public async Task PairsDevicesWithTheInfFilesThatSupportThem(string? driverSwitch, string[] expected)
    {
        // A unique folder under the test output directory; finally deletes it.
        var installer = Path.Combine(AppContext.BaseDirectory, Guid.NewGuid().ToString("N"));
        try
        {
            WriteInf(Path.Combine(installer, "legacy"), "igdlh64.inf", @"PCI\VEN_8086&DEV_56A0");
            // This ID carries a SUBSYS suffix, yet the file is still expected to match the 56A0
            // adapter.
            WriteInf(Path.Combine(installer, "onecore"), "iigd_oc.inf", @"PCI\VEN_8086&DEV_56A0&SUBSYS_10208086");
            WriteInf(Path.Combine(installer, "unified"), "iigd_dch.inf", @"PCI\VEN_8086&DEV_56A0", dch: true);
            WriteInf(Path.Combine(installer, "later"), "iigd_dch_d.inf", @"PCI\VEN_8086&DEV_56A0", "NTamd64.10.0...99999", true);
            WriteInf(Path.Combine(installer, "other"), "iigd_dch_i.inf", @"PCI\VEN_8086&DEV_9A49", dch: true);

            // SystemDrive is redirected so the driver store path resolves inside a temporary
            // directory.
            var systemDrive = TestEnvironment.CreateTempDirectory().FullName;
            TestEnvironment.Set("SystemDrive", systemDrive);
            var repository = Path.Combine(systemDrive, Constants.DriverStorePathWithoutSystemDirectory);
            WriteInf(Path.Combine(repository, "iigd_dch.inf_amd64_new"), "iigd_dch.inf", @"PCI\VEN_8086&DEV_56A0", dch: true);
            WriteInf(Path.Combine(repository, "iigd_dch.inf_amd64_old"), "iigd_dch.inf", @"PCI\VEN_8086&DEV_56A0", dch: true);
            // Only the _new copy is named in use through oem12.inf in [DriverStore], so the _old
            // copy should be the only unused driver.
            var driverInUse = Path.Combine(repository, "iigd_dch.inf_amd64_new", "iigd_dch.inf");

            // A second, non-display device, whose bundle is expected to have no INF files and no
            // driver in use.
            var audio = "\n[Device]\nClassGuid={4d36e96c-e325-11ce-bfc1-08002be10318}\nDeviceDesc=Audio\nManufacturer=Intel\nHardwareIds=HDAUDIO\\FUNC_01&DEV_2812\n";
            // Registrations added after AddInstallerCore win when one service is resolved, so the
            // fixed OS and the test arguments replace the defaults.
            var services = new ServiceCollection().AddInstallerCore()
                .AddSingleton<IOperatingSystemInfValidator, ThisOsValidator>()
                .AddSingleton<ICommandLineArgsCollector>(new ConsoleAndSwitchesTests.Args(driverSwitch is null ? [] : [driverSwitch]));
            TestEnvironment.Set("SETUPAPI_STANDIN_DEVICES", TestEnvironment.WriteTempFile(DevicesCollectorTests.DisplayAdapter("56A0") + audio + $"[DriverStore]\noem12.inf={driverInUse}\n"));
            SystemHelpersTests.UseRegistry("");
            var provider = services.BuildServiceProvider();
            var collector = provider.GetRequiredService<IDeviceBundleCollector>();

            var bundles = await collector.IntelDevicesWithMatchingInfFiles;

            var display = Assert.Single(bundles, b => b.Device is DisplayDevice);
            Assert.Equal(expected, display.MatchingInstallerInfFiles.Select(i => Path.GetFileName(i.InfFilePath)).Order());
            Assert.Equal(driverInUse, display.DriverInUse.InfFilePath);
            var unsupported = Assert.Single(bundles, b => b.Device is not DisplayDevice);
            Assert.Empty(unsupported.MatchingInstallerInfFiles);
            Assert.Null(unsupported.DriverInUse);
            // The unused-driver and re-read checks run only in the case without a switch.
            if (driverSwitch is not null)
            {
                return;
            }

            var unused = await provider.GetRequiredService<IDriverStoreInfFileSelector>().CollectUnusedIntelDriversForDeviceAsync(display.Device);
            Assert.Contains("iigd_dch.inf_amd64_old", Assert.Single(unused).InfFilePath);

            // With only the audio device left, Reset makes the collector read the devices again,
            // and a single bundle is expected.
            TestEnvironment.Set("SETUPAPI_STANDIN_DEVICES", TestEnvironment.WriteTempFile(audio));
            collector.Reset();
            Assert.Single(await collector.IntelDevicesWithMatchingInfFiles);
        }
        finally
        {
            Directory.Delete(installer, true);
        }
    }
}
