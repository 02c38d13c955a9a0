using System.Runtime.InteropServices;

namespace Installer.Core.WindowsApi.Advapi32Api;

/// <summary>
/// One failure action and the delay before it in milliseconds, as winsvc.h lays it out.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct SC_ACTION
{
	public int Type;
	public uint Delay;
}
