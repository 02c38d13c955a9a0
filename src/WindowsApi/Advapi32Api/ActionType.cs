namespace Installer.Core.WindowsApi.Advapi32Api;

/// <summary>
/// SC_ACTION_TYPE: what the service controller does on a failure.
/// </summary>
public enum ActionType
{
	NONE = 0,
	RESTART = 1,
	REBOOT = 2,
	RUN_COMMAND = 3
}
