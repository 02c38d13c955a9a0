/*
 * Helpers around Logger. Start and end banners are written once each, guarded by plain static
 * flags with no locking. A repeated start banner is silently skipped, while a second end banner
 * throws InvalidOperationException. Stack walking finds the first frame outside the logging code.
 * GetFinalMessageForLogging is the formatting step that Logger applies before writing.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using Installer.Core.Helpers;

namespace Installer.Core.Utilities.Logging;

public static class LoggerHelpers
{
	private static bool _logStartMessageAlreadyAdded = false;
	private static bool _logCompleteMessageAlreadyAdded = false;

	public static void AddMessageWithLoggingStart()
	{
		if (_logStartMessageAlreadyAdded) return;
		var dateTimeNow = GeneralHelpers.GetCurrentDateTime();
		var message = $"Logging started on {dateTimeNow}";
		Logger.Message(message);
		_logStartMessageAlreadyAdded = true;
	}

	public static void AddMessageWithLoggingEnd()
	{
		if (_logCompleteMessageAlreadyAdded)
		{
			throw new InvalidOperationException("Message with logging complete has been already added to the log");
		}
		var dateTimeNow = GeneralHelpers.GetCurrentDateTime();
		var message = $"Logging completed on {dateTimeNow}" + "\n";
		Logger.Message(message);
		_logCompleteMessageAlreadyAdded = true;
	}

	public static StackFrame? GetStackFrameWithLogGetLogCaller()
	{
		// The captured frames start at this method. LoggerHelpers frames are rejected by the
		// filter, so the first match is the nearest caller outside the logging types.
		var stackTrace = new StackTrace();
		var stackFrames = stackTrace.GetFrames().ToList();
		return stackFrames.FirstOrDefault(IsStackFrameWithNonLogger);
	}

	public static bool IsStackFrameWithNonLogger(StackFrame? stackFrame)
	{
		if (stackFrame == null) return false;
		var type = stackFrame.GetMethod()?.DeclaringType;
		// Rejects frames whose declaring type implements ILoggerFactory or is LoggerHelpers
		// itself.
		if (typeof(ILoggerFactory).IsAssignableFrom(type) || type == typeof(LoggerHelpers)) return false;
		// Also rejects any type named Logger in any namespace, ignoring case. A frame with no
		// declaring type passes the filter.
		return !(type?.Name.Equals("Logger", StringComparison.OrdinalIgnoreCase) ?? false);
	}

	public static MethodBase? GetLogCallingMethod()
	{
		var frame = GetStackFrameWithLogGetLogCaller();
		return frame?.GetMethod();
	}

	/// <summary>
	/// Gives an empty string when no qualifying frame or method is found. GetCallingClassName below
	/// does the same.
	/// </summary>
	public static string GetCallingMethodName()
	{
		return GetLogCallingMethod()?.Name ?? string.Empty;
	}

	public static string GetCallingClassName()
	{
		return GetLogCallingMethod()?.DeclaringType?.Name ?? string.Empty;
	}

	public static string GetFinalMessageForLogging(string message)
	{
		// Returns the message unchanged, so the logged text equals the input.
		return message;
	}
}
