/*
 * Covers model helpers: the device details text, the creation of PCI and other identifiers from
 * strings, and the vendor checks by name and by hardware id. Each test builds its object directly.
 */
using Installer.Core.Models.InfFileApiModels.Sections.Models.Identifiers.Factory;
using Installer.Core.Models.InfFileApiModels.Sections.Models.Identifiers.IdentifierTypes;
using Installer.Core.Services.Collectors.DeviceCollector;
using Installer.Core.Services.Readers.DevicesReader.DeviceModels;
using Installer.Core.Services.Readers.Helpers.ManufacturerDefiner;
using Xunit;

namespace Installer.Core.Tests;

public class ModelsTests
{
    [Fact]
    public void DeviceDetailsPreparer_DescribesDevices_SkipsNulls_AndAnEmptyList()
    {
        var preparer = new DeviceDetailsPreparer();
        // The null entry in the middle checks that nulls are skipped and the text for later
        // devices is still written.
        var devices = new IDevice[]
        {
            new BaseDevice(null) { DisplayName = "Graphics", Version = "31.0.1", DeviceInstancePath = @"PCI\VEN_8086", Manufacturer = "Intel" },
            null,
            new BaseDevice(null) { DisplayName = "Audio" },
        };

        var text = preparer.PrepareDetailedInfoAboutDevices(devices, "Devices:");
        Assert.Contains("Device detected: Graphics", text);
        Assert.Contains("Version: 31.0.1", text);
        Assert.Contains("Device detected: Audio", text);
        // Audio has no version set, so NULL is printed in its place, and an empty array yields
        // text containing EMPTY.
        Assert.Contains("Version: NULL", text);
        Assert.Contains("EMPTY", preparer.PrepareDetailedInfoAboutDevices(Array.Empty<IDevice>(), "Devices:"));
    }

    [Fact]
    public void IdentifierFactory_KnowsPciIds_KeepsOtherIdsAsPnp_AndGivesNullForNull()
    {
        var factory = new IdentifierFactory();

        // A PCI id with subsystem and revision comes back unchanged from ToString.
        var pci = Assert.IsType<PciIdentifier>(factory.CreateIdentifier(@"PCI\VEN_8086&DEV_56A0&SUBSYS_10208086&REV_08"));
        Assert.Equal(@"PCI\VEN_8086&DEV_56A0&SUBSYS_10208086&REV_08", pci.ToString());

        // A non-PCI id becomes a PnpIdentifier whose Enumerator is the part before the first
        // backslash.
        var pnp = Assert.IsType<PnpIdentifier>(factory.CreateIdentifier(@"ACPI\AMDI0061\AMDGPIO"));
        Assert.Equal("ACPI", pnp.Enumerator);
        // Asking for the PCI type on a non-PCI string gives null, as does a null string.
        Assert.Null(factory.CreateIdentifier(@"ACPI\AMDI0061", Models.Enums.IdentifierType.PCI));
        Assert.Null(factory.CreateIdentifier(null!));
    }

    [Theory]
    [InlineData("Intel", true)]
    [InlineData("Other Vendor", false)]
    [InlineData(null, false)]
    public void ManufacturerDefiner_KnowsTheVendorName(string? name, bool expected)
    {
        // A null name is accepted and counts as not the vendor's.
        Assert.Equal(expected, new ManufacturerDefiner().IsIntelManufacturerName(name));
    }

    [Fact]
    public void ManufacturerDefiner_KnowsTheVendorId()
    {
        var definer = new ManufacturerDefiner();
        // One matching id among several is enough, and a list with only the other vendor's id
        // fails.
        Assert.True(definer.IsIntelManufacturerId(new[] { @"PCI\VEN_10DE&DEV_1", @"PCI\VEN_8086&DEV_56A0" }));
        Assert.False(definer.IsIntelManufacturerId(new[] { @"PCI\VEN_10DE&DEV_1" }));
    }
}
