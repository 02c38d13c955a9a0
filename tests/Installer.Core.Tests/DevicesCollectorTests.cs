/*
 * Checks that the device collector keeps only the vendor's devices from a device description file,
 * and reads that file again after Reset. DisplayAdapter builds one device block. UseMachine points
 * the collector at that text plus registry content, then builds the service provider the test
 * resolves from. The display block's Driver value equals the registry key written in the test, and
 * its InfPath names the entry that the [DriverStore] section maps to a store path.
 */
using Installer.Core.Models.Enums;
using Installer.Core.Models.InfFileApiModels.Sections.Models.Identifiers.IdentifierTypes;
using Installer.Core.Services.Collectors.DeviceCollector;
using Installer.Core.Services.Readers.DevicesReader.DeviceModels;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Installer.Core.Tests;

public class DevicesCollectorTests
{
    /// <summary>
    /// Used twice, as the device's Driver value and inside the registry key path, so both sources
    /// describe the same driver.
    /// </summary>
    internal const string DisplayDriverKey = @"{4d36e968-e325-11ce-bfc1-08002be10318}\0001";

    /// <summary>
    /// Doubled braces in the interpolated verbatim string come out as single braces in ClassGuid.
    /// deviceId feeds every PCI id, and infPath must match a [DriverStore] line for
    /// DriverStoreLocationPath to be filled.
    /// </summary>
    internal static string DisplayAdapter(string deviceId = "56B0", string infPath = "oem12.inf") => $@"
[Device]
ClassGuid={{4d36e968-e325-11ce-bfc1-08002be10318}}
InstanceId=PCI\VEN_8086&DEV_{deviceId}&SUBSYS_10208086&REV_08\6&1234&0&00080008
DeviceDesc=Display adapter
FriendlyName=Vendor graphics
Manufacturer=Intel Corporation
Driver={DisplayDriverKey}
DriverVersion=31.0.101.5186
InfPath={infPath}
MatchingDeviceId=PCI\VEN_8086&DEV_{deviceId}
HardwareIds=PCI\VEN_8086&DEV_{deviceId}&SUBSYS_10208086&REV_08;PCI\VEN_8086&DEV_{deviceId}
CompatibleIds=PCI\VEN_8086&DEV_{deviceId}&REV_08;PCI\VEN_8086&CC_030000
ProblemCode=0
";

    /// <summary>
    /// The device file and the registry content are both set before a new provider is built.
    /// </summary>
    internal static IServiceProvider UseMachine(string devices, string registry = "")
    {
        TestEnvironment.Set("SETUPAPI_STANDIN_DEVICES", TestEnvironment.WriteTempFile(devices));
        SystemHelpersTests.UseRegistry(registry);
        return TestEnvironment.Services();
    }

    [Fact]
    public async Task CollectsTheVendorsDevicesWithTheirProperties_AndReadsAgainOnReset()
    {
        var devicesFile = DisplayAdapter() + @"
[Device]
ClassGuid={4d36e96c-e325-11ce-bfc1-08002be10318}
InstanceId=HDAUDIO\FUNC_01&DEV_2812\5&1
DeviceDesc=Display audio
Manufacturer=Intel(R) Corporation
HardwareIds=HDAUDIO\FUNC_01&DEV_2812
ProblemCode=28

[Device]
ClassGuid={4d36e968-e325-11ce-bfc1-08002be10318}
InstanceId=PCI\VEN_10DE&DEV_1234\1
Manufacturer=Other Vendor
HardwareIds=PCI\VEN_10DE&DEV_1234

[DriverStore]
oem12.inf=/store/iigd_dch.inf_amd64_1/iigd_dch.inf
";
        var collector = UseMachine(devicesFile, $@"[HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Class\{DisplayDriverKey}]
""InstallDrvType""=dword:00000001").GetRequiredService<IDevicesCollector>();

        // Of the three blocks, the third carries Manufacturer=Other Vendor and VEN_10DE and is
        // left out, so two remain. The audio block stays in despite ProblemCode=28.
        var devices = await collector.IntelDevices;

        Assert.Equal(2, devices.Count);
        var display = Assert.IsType<DisplayDevice>(Assert.Single(devices, d => d is DisplayDevice));
        Assert.Equal(("Vendor graphics", "31.0.101.5186", DisplayDriverKey, 0), (display.DisplayName, display.Version, display.DriverKey, display.DeviceProblemCode));
        Assert.StartsWith(@"PCI\VEN_8086&DEV_56B0&SUBSYS_10208086&REV_08\6", display.DeviceInstancePath);
        Assert.Equal(2, display.HardwareIds.Count);
        Assert.All(display.HardwareIds.Concat(display.CompatibleIds), id => Assert.IsType<PciIdentifier>(id));
        Assert.Equal(2, display.CompatibleIds.Count);
        Assert.Equal(@"PCI\VEN_8086&DEV_56B0", display.MatchingDeviceId.ToString());
        Assert.True(display.IsWorkStationDevice);
        Assert.Equal(GfxDeviceType.Discrete, display.GraphicsDeviceType);
        // oem12.inf, the default InfPath, is looked up in [DriverStore] to give this path.
        Assert.Equal("/store/iigd_dch.inf_amd64_1/iigd_dch.inf", display.DriverStoreLocationPath);

        var audio = Assert.Single(devices, d => d is not DisplayDevice);
        Assert.Equal(("Display audio", 28), (audio.DisplayName, audio.DeviceProblemCode));

        // The rewritten file has no [Device] block. Only after Reset does the awaited list reflect
        // it and come back empty.
        TestEnvironment.Set("SETUPAPI_STANDIN_DEVICES", TestEnvironment.WriteTempFile("[DriverStore]\n"));
        collector.Reset();
        Assert.Empty(await collector.IntelDevices);
    }
}
