using System.Runtime.InteropServices;

namespace Installer.Core.WindowsApi.Advapi32Api;

/// <summary>
/// Whether failure actions also run when a service stops with an error, as winsvc.h lays it out.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct SERVICE_FAILURE_ACTIONS_FLAG
{
	[MarshalAs(UnmanagedType.Bool)]
	public bool fFailureActionsOnNonCrashFailures;
}
