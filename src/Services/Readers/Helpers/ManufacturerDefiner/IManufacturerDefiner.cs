/*
 * Declares the checks that tell the vendor's hardware ids and manufacturer names apart.
 */
namespace Installer.Core.Services.Readers.Helpers.ManufacturerDefiner;

public interface IManufacturerDefiner
{
    bool IsIntelManufacturerId(IEnumerable<string> hardwareIds);

    bool IsIntelManufacturerName(string manufacturerName);
}
