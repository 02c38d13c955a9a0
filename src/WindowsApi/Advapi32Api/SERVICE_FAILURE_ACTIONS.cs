using System.Runtime.InteropServices;

namespace Installer.Core.WindowsApi.Advapi32Api;

/// <summary>
/// What the service controller does when a service fails, as winsvc.h lays it out.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
public struct SERVICE_FAILURE_ACTIONS
{
	public uint dwResetPeriod;
	public string lpRebootMsg;
	public string lpCommand;
	public uint cActions;
	public IntPtr lpsaActions;
}
