/*
 * Holds a raw service status structure, and wraps one SC_ACTION, exposing its type as ActionType
 * and its delay, read as milliseconds, as a TimeSpan.
 */
using System;

namespace Installer.Core.WindowsApi.Advapi32Api;

public class ServiceStatus
{
	public SERVICE_STATUS SERVICE_STATUS;
}

public class ServiceAction(SC_ACTION scAction)
{
	public ActionType ActionType => (ActionType)SERVICE_ACTION.Type;
	public TimeSpan ActionDelay => TimeSpan.FromMilliseconds(SERVICE_ACTION.Delay);

	private SC_ACTION SERVICE_ACTION { get; set; } = scAction;
}
