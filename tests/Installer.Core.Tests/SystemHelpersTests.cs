/*
 * Tests the system checkers as a caller gets them, by resolving them from the container that
 * TestEnvironment.Services builds. Each test first seeds the registry and WMI data it needs as
 * .reg text through UseRegistry, then calls the checker. WMI data is written as registry keys
 * under the Wmi prefix: the namespace path, then the class, then one subkey per instance, with
 * properties as values. Two tests construct their helper or validator directly rather than
 * resolving it.
 */
using Installer.Core.Models.Enums;
using Installer.Core.Models.InfFileApiModels.Sections.Manufacturer;
using Installer.Core.Models.InfFileApiModels.Sections.Models;
using Installer.Core.Services.DeviceInfFileMatcher.CompatibilityValidator.Validators;
using Installer.Core.Services.Readers.DevicesReader.DeviceHelpers.GfxDeviceTypeDefiner;
using Installer.Core.Services.Readers.DevicesReader.DeviceModels;
using Installer.Core.Services.Readers.InfFilesReader.InfFileModels;
using Installer.Core.Services.SystemHelpers.BitlockerStatusChecker;
using Installer.Core.Services.SystemHelpers.MediaPlayerExistenceChecker;
using Installer.Core.Services.SystemHelpers.ProcessorClockChecker;
using Installer.Core.Services.SystemHelpers.SystemDeterminer;
using Installer.Core.Services.SystemHelpers.TestSigningChecker;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Installer.Core.Tests;

public class SystemHelpersTests
{
    /// <summary>
    /// The bracket opens a key path that is left unfinished; callers append the class, an instance
    /// name and the closing bracket.
    /// </summary>
    internal const string Wmi = @"[HKEY_LOCAL_MACHINE\SOFTWARE\WmiStandIn\root\cimv2\";

    /// <summary>
    /// Prepends the .reg header and a blank line, writes the result to a new temp file with a GUID
    /// name, and points WINDOWS_STANDIN_REGISTRY at it for both managed and native readers. Each
    /// call replaces the previous registry for the whole process.
    /// </summary>
    internal static string UseRegistry(string body)
    {
        var path = TestEnvironment.WriteTempFile("Windows Registry Editor Version 5.00\n\n" + body + "\n", ".reg");
        TestEnvironment.Set("WINDOWS_STANDIN_REGISTRY", path);
        return path;
    }

    /// <summary>
    /// The status text starts with a newline so that ProtectionStatus lands on its own line; an
    /// empty status leaves the volume without that value, which gives PROTECTION_UNKNOWN.
    /// </summary>
    [Theory]
    [InlineData("\n\"ProtectionStatus\"=dword:00000001", ProtectionStatus.PROTECTION_ON)]
    [InlineData("", ProtectionStatus.PROTECTION_UNKNOWN)]
    public void BitlockerStatusComesFromTheVolume(string status, ProtectionStatus expected)
    {
        UseRegistry(Wmi + @"Security\MicrosoftVolumeEncryption\Win32_EncryptableVolume\C]
""DeviceID""=""\\\\?\\Volume{1}\\""" + status);
        Assert.Equal(expected, TestEnvironment.Services().GetRequiredService<IBitlockerStatusChecker>().GetBitlockerStatus());
    }

    [Fact]
    public void ProcessorMaxClockIsTheLowestNonZero()
    {
        // 0xbb8 is 3000 and 0x960 is 2400, while CPU2 reports 0; the zero is skipped and the lower
        // of the rest, 2400, is expected.
        UseRegistry(Wmi + @"Win32_Processor\CPU0]
""MaxClockSpeed""=dword:00000bb8
" + Wmi + @"Win32_Processor\CPU1]
""MaxClockSpeed""=dword:00000960
" + Wmi + @"Win32_Processor\CPU2]
""MaxClockSpeed""=dword:00000000");
        Assert.Equal(2400u, TestEnvironment.Services().GetRequiredService<IProcessorClockChecker>().GetProcessorMaxClock());
    }

    [Theory]
    [InlineData("{22d6f312-b0f6-11d0-94ab-0080c74c7e95}", 1, true)]
    [InlineData("{6bf52a52-394a-11d3-b153-00c04f79faa6}", 1, true)]
    [InlineData("{6bf52a52-394a-11d3-b153-00c04f79faa6}", 0, false)]
    [InlineData("{00000000-0000-0000-0000-000000000000}", 1, false)]
    public void MediaPlayerExistsWhenAComponentIsInstalled(string component, int installed, bool expected)
    {
        // The x8 format writes the int as the eight hex digits that a dword value needs, so 1
        // becomes 00000001.
        UseRegistry($@"[HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Active Setup\Installed Components\{component}]
""IsInstalled""=dword:{installed:x8}");
        Assert.Equal(expected, TestEnvironment.Services().GetRequiredService<IMediaPlayerExistenceChecker>().MediaPlayerExists());
    }

    [Theory]
    [InlineData("Windows Server 2022 Datacenter", true)]
    [InlineData("Windows 10 Pro", false)]
    public void ServerIsToldByProductName(string product, bool expected)
    {
        UseRegistry($@"[HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion]
""ProductName""=""{product}""");
        Assert.Equal(expected, TestEnvironment.Services().GetRequiredService<ISystemDeterminer>().IsAnyWindowsServer());
    }

    /// <summary>
    /// The leading space and doubled space check that TESTSIGNING is found among the tokens; with
    /// no SystemStartOptions value at all, the result is null rather than false.
    /// </summary>
    [Theory]
    [InlineData("\n\"SystemStartOptions\"=\" NOEXECUTE=OPTIN  TESTSIGNING\"", true)]
    [InlineData("\n\"SystemStartOptions\"=\" NOEXECUTE=OPTIN\"", false)]
    [InlineData("", null)]
    public void TestSigningIsReadFromStartOptions(string options, bool? expected)
    {
        UseRegistry(@"[HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control]" + options);
        Assert.Equal(expected, TestEnvironment.Services().GetRequiredService<ITestSigningChecker>().IsTestSigningEnabled());
    }

    /// <summary>
    /// Both 0 and a missing value give Integrated, 1 gives Discrete, and any other value such as 2
    /// gives Unknown.
    /// </summary>
    [Theory]
    [InlineData("\n\"InstallDrvType\"=dword:00000000", GfxDeviceType.Integrated)]
    [InlineData("", GfxDeviceType.Integrated)]
    [InlineData("\n\"InstallDrvType\"=dword:00000001", GfxDeviceType.Discrete)]
    [InlineData("\n\"InstallDrvType\"=dword:00000002", GfxDeviceType.Unknown)]
    public void GfxDeviceTypeComesFromTheDriverKey(string value, GfxDeviceType expected)
    {
        // The driver key is relative to Control\Class, which is where the test writes
        // InstallDrvType.
        const string driverKey = @"{4d36e968-e325-11ce-bfc1-08002be10318}\0001";
        UseRegistry($@"[HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Class\{driverKey}]" + value);
        Assert.Equal(expected, new GfxDeviceTypeDefiner().Define(new DisplayDevice(null) { DriverKey = driverKey }));
    }

    [Theory]
    [InlineData("NTamd64.10.0.1", true)]
    [InlineData("NTamd64.10.0.3", false)]
    public void OsValidatorKeepsOnlyTheMachinesProductType(string decoration, bool kept)
    {
        // Decorations follow the INF form architecture.major.minor.productType, so ".1" matches
        // the seeded ProductType of 1 and ".3" does not.
        UseRegistry(Wmi + @"Win32_OperatingSystem\0]
""ProductType""=dword:00000001");
        var section = new ModelsSection { Name = "Models." + decoration, TargetOsVersion = new TargetOSVersion(decoration) };
        var inf = new InfFile("a.inf");
        // The validator finds sections through manufacturer entries, so the section is reachable
        // only through this entry.
        inf.ManufacturerSection.ManufacturerEntries.Add(new ManufacturerEntry { ModelsSections = { section } });
        Assert.Equal(kept, new Windows10Validator().GetModelsSectionsSupportingOs(inf).Contains(section));
    }

    /// <summary>
    /// Pins the user's OS to 10.0.19045, so only the product type, not the host machine's version,
    /// decides which sections are kept.
    /// </summary>
    private sealed class Windows10Validator : OperatingSystemInfValidator
    {
        protected override OperatingSystem UserOsOperatingSystem => new(PlatformID.Win32NT, new Version(10, 0, 19045));
    }
}
