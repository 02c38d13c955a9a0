using System.Runtime.InteropServices;

namespace Installer.Core.Services.Readers.DevicesReader.DeviceHelpers.DeviceManagerApi;

/// <summary>
/// A device property key as Windows lays it out: the property set and the property's id within it.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct DEVPROPKEY
{
    public Guid fmtid;
    public uint pid;

    public DEVPROPKEY(Guid formatId, uint propertyId)
    {
        fmtid = formatId;
        pid = propertyId;
    }
}
