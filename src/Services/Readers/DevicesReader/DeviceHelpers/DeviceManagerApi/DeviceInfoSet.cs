using System.Runtime.InteropServices;
using Installer.Core.Utilities.Logging;

namespace Installer.Core.Services.Readers.DevicesReader.DeviceHelpers.DeviceManagerApi;

/// <summary>
/// The devices of every setup class that Device Manager knows, read once when the set is made: all of them, or
/// only those present. The list is released when the set is collected.
/// </summary>
public class DeviceInfoSet
{
    private static readonly IntPtr InvalidHandleValue = new(-1);

    public DeviceInfoSet(bool allDevices)
    {
        uint flags = allDevices ? SetupApi.DigcfAllClasses : SetupApi.DigcfAllClasses | SetupApi.DigcfPresent;
        Handle = SetupApi.SetupDiGetClassDevs(IntPtr.Zero, null, IntPtr.Zero, flags);
        Devices = Handle == InvalidHandleValue ? new List<DeviceInfo>() : EnumerateDevices();
    }

    ~DeviceInfoSet()
    {
        if (Handle != InvalidHandleValue)
        {
            SetupApi.SetupDiDestroyDeviceInfoList(Handle);
        }
    }

    internal IntPtr Handle { get; }

    public ICollection<DeviceInfo> Devices { get; }

    private List<DeviceInfo> EnumerateDevices()
    {
        var devices = new List<DeviceInfo>();
        try
        {
            var deviceInfoData = new SetupApi.SP_DEVINFO_DATA { cbSize = (uint)Marshal.SizeOf<SetupApi.SP_DEVINFO_DATA>() };
            for (uint index = 0; SetupApi.SetupDiEnumDeviceInfo(Handle, index, ref deviceInfoData); index++)
            {
                devices.Add(new DeviceInfo(this, deviceInfoData));
            }
        }
        catch (Exception e)
        {
            Logger.Exception(e, "Something went wrong while enumerating devices of Device Manager");
        }

        return devices;
    }
}
