using Installer.Core.Utilities.Logging;

namespace Installer.Core.Services.Readers.Helpers.ManufacturerDefiner;

/// <summary>
/// Tells the vendor's devices and files apart: by the vendor id in a hardware id, or by one of the vendor's names.
/// </summary>
public class ManufacturerDefiner : IManufacturerDefiner
{
    public bool IsIntelManufacturerId(IEnumerable<string> hardwareIds)
    {
        try
        {
            return hardwareIds?.Any(id => id?.Contains(Constants.IntelManufacturerId, StringComparison.OrdinalIgnoreCase) == true) == true;
        }
        catch (Exception e)
        {
            Logger.Exception(e, "Something went wrong while checking the manufacturer of hardware ids");
        }

        return false;
    }

    public bool IsIntelManufacturerName(string manufacturerName)
    {
        return manufacturerName is not null
               && Constants.IntelManufacturerNames.Any(n => n.Equals(manufacturerName.Trim(), StringComparison.OrdinalIgnoreCase));
    }
}
