using System.Runtime.InteropServices;
using System.Text;

namespace Installer.Core.Services.Readers.DevicesReader.DeviceHelpers.DeviceManagerApi;

/// <summary>
/// The setupapi.dll calls through which Device Manager's devices and their properties are read.
/// </summary>
internal static class SetupApi
{
    private const string SetupApiDll = "setupapi.dll";

    public const int ErrorInsufficientBuffer = 122;

    public const uint DigcfPresent = 0x00000002;
    public const uint DigcfAllClasses = 0x00000004;

    public const uint DevPropTypeUint32 = 0x00000007;
    public const uint DevPropTypeGuid = 0x0000000D;
    public const uint DevPropTypeString = 0x00000012;
    public const uint DevPropTypeStringList = 0x00002012;

    [StructLayout(LayoutKind.Sequential)]
    public struct SP_DEVINFO_DATA
    {
        public uint cbSize;
        public Guid ClassGuid;
        public uint DevInst;
        public IntPtr Reserved;
    }

    [DllImport(SetupApiDll, EntryPoint = "SetupDiGetClassDevsW", CharSet = CharSet.Unicode, SetLastError = true)]
    public static extern IntPtr SetupDiGetClassDevs(IntPtr classGuid, string enumerator, IntPtr hwndParent, uint flags);

    [DllImport(SetupApiDll, EntryPoint = "SetupDiEnumDeviceInfo", SetLastError = true)]
    public static extern bool SetupDiEnumDeviceInfo(IntPtr deviceInfoSet, uint memberIndex, ref SP_DEVINFO_DATA deviceInfoData);

    [DllImport(SetupApiDll, EntryPoint = "SetupDiGetDevicePropertyW", CharSet = CharSet.Unicode, SetLastError = true)]
    public static extern bool SetupDiGetDeviceProperty(IntPtr deviceInfoSet, ref SP_DEVINFO_DATA deviceInfoData, ref DEVPROPKEY propertyKey,
        out uint propertyType, byte[] propertyBuffer, uint propertyBufferSize, out uint requiredSize, uint flags);

    [DllImport(SetupApiDll, EntryPoint = "SetupDiDestroyDeviceInfoList", SetLastError = true)]
    public static extern bool SetupDiDestroyDeviceInfoList(IntPtr deviceInfoSet);

    [DllImport(SetupApiDll, EntryPoint = "SetupGetInfDriverStoreLocationW", CharSet = CharSet.Unicode, SetLastError = true)]
    public static extern bool SetupGetInfDriverStoreLocation(string fileName, IntPtr alternatePlatformInfo, string localeName,
        StringBuilder returnBuffer, uint returnBufferSize, out uint requiredSize);
}
