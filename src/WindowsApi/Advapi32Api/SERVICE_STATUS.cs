using System.Runtime.InteropServices;

namespace Installer.Core.WindowsApi.Advapi32Api;

/// <summary>
/// A service's status, as winsvc.h lays it out.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct SERVICE_STATUS
{
	public uint dwServiceType;
	public uint dwCurrentState;
	public uint dwControlsAccepted;
	public uint dwWin32ExitCode;
	public uint dwServiceSpecificExitCode;
	public uint dwCheckPoint;
	public uint dwWaitHint;
}
