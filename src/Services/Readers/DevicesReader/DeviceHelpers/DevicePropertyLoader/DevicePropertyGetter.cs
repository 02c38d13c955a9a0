using System.Runtime.InteropServices;
using System.Text;
using Installer.Core.Services.Readers.DevicesReader.DeviceHelpers.DeviceManagerApi;
using Installer.Core.Utilities.Logging;

namespace Installer.Core.Services.Readers.DevicesReader.DeviceHelpers.DevicePropertyLoader;

/// <summary>
/// Reads device properties through SetupDiGetDevicePropertyW: a string, a string list (as string[]), a uint32 or
/// a GUID, as the property's type says.
/// </summary>
public class DevicePropertyGetter : IDevicePropertyGetter
{
    public T TryGetProperty<T>(DEVPROPKEY propertyKey, DeviceInfo deviceInfo)
    {
        try
        {
            if (deviceInfo is null)
            {
                throw new ArgumentNullException(nameof(deviceInfo));
            }

            if (!SetupApi.SetupDiGetDeviceProperty(deviceInfo.DeviceInfoSet.Handle, ref deviceInfo.DeviceInfoData, ref propertyKey,
                    out _, null, 0, out uint requiredSize, 0) && Marshal.GetLastWin32Error() != SetupApi.ErrorInsufficientBuffer)
            {
                return default;
            }

            var buffer = new byte[requiredSize];
            if (!SetupApi.SetupDiGetDeviceProperty(deviceInfo.DeviceInfoSet.Handle, ref deviceInfo.DeviceInfoData, ref propertyKey,
                    out uint propertyType, buffer, requiredSize, out _, 0))
            {
                return default;
            }

            return ConvertValue(propertyType, buffer) is T value ? value : default;
        }
        catch (Exception e)
        {
            Logger.Exception(e, $"Something went wrong while reading device property {propertyKey.fmtid} {propertyKey.pid}");
        }

        return default;
    }

    private static object ConvertValue(uint propertyType, byte[] buffer)
    {
        return propertyType switch
        {
            SetupApi.DevPropTypeString => Encoding.Unicode.GetString(buffer).TrimEnd('\0'),
            SetupApi.DevPropTypeStringList => Encoding.Unicode.GetString(buffer).Split('\0', StringSplitOptions.RemoveEmptyEntries),
            SetupApi.DevPropTypeUint32 => BitConverter.ToUInt32(buffer, 0),
            SetupApi.DevPropTypeGuid => new Guid(buffer),
            _ => null
        };
    }
}
