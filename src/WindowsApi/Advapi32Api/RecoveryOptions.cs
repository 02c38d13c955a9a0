/*
 * Wraps service failure-action structures and exposes them as easier values. These are the reset
 * period as a TimeSpan, the restart delay, the flag for non-crash failures, and the first three
 * actions as first, second and subsequent failures.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Installer.Core.WindowsApi.Advapi32Api;

public class RecoveryOptions
{
	public RecoveryOptions(SERVICE_FAILURE_ACTIONS sc_failure_actions, SERVICE_FAILURE_ACTIONS_FLAG sc_failure_actions_flag, List<SC_ACTION> sc_actions)
	{
		SERVICE_FAILURE_ACTIONS = sc_failure_actions;
		SERVICE_FAILURE_ACTIONS_FLAG = sc_failure_actions_flag;
		SERVICE_ACTIONS = sc_actions;
	}

	public SERVICE_FAILURE_ACTIONS SERVICE_FAILURE_ACTIONS { get; }
	public SERVICE_FAILURE_ACTIONS_FLAG SERVICE_FAILURE_ACTIONS_FLAG { get; }
	public List<SC_ACTION> SERVICE_ACTIONS { get; }

	/// <summary>
	/// The reset period is read as seconds, so 86400 gives one day.
	/// </summary>
	public TimeSpan ResetFailCountAfter => TimeSpan.FromSeconds(SERVICE_FAILURE_ACTIONS.dwResetPeriod);
	/// <summary>
	/// Uses the delay of the first RESTART action in the list, read as milliseconds.
	/// </summary>
	public TimeSpan ResetServiceAfter => TimeSpan.FromMilliseconds(SERVICE_ACTIONS.FirstOrDefault(c => c.Type == (int)ActionType.RESTART)!.Delay);
	public bool EnableActionsForStopsWithErrors => SERVICE_FAILURE_ACTIONS_FLAG.fFailureActionsOnNonCrashFailures;
	/// <summary>
	/// Actions are taken by position 0, 1 and 2. A list of two gives null for subsequent failures,
	/// and an empty list gives null for all three.
	/// </summary>
	public ServiceAction? ActionOnFirstFailure => SERVICE_ACTIONS.Count > 0 ? new ServiceAction(SERVICE_ACTIONS.FirstOrDefault()!) : null;
	public ServiceAction? ActionOnSecondFailure => SERVICE_ACTIONS.Count > 1 ? new ServiceAction(SERVICE_ACTIONS.ElementAtOrDefault(1)!) : null;
	public ServiceAction? ActionOnSubsequentFailures => SERVICE_ACTIONS.Count > 2 ? new ServiceAction(SERVICE_ACTIONS.ElementAtOrDefault(2)!) : null;
}
