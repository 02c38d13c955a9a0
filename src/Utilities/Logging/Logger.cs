/*
 * Static logging facade that sends each message to NLog file targets through a
 * Microsoft.Extensions.Logging factory, and also to the console manager. PrepareLogger must run
 * first: it registers one file target per path, builds the factory from the shared configuration
 * and sets IsLoggerPrepared. Before that, file logging silently does nothing, and console output
 * happens only if a console manager is set. AddNewLoggingFile later extends the same configuration
 * and reapplies it to the factory. If writing through the factory throws, the error goes to the
 * console and the Windows event log instead.
 */
using Installer.Core.Helpers;
using Installer.Core.Services.CommandLineArgsParser;
using Installer.Core.Services.ConsoleManager;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using NLog.Config;
using NLog.Extensions.Logging;
using NLog.Targets;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Installer.Core.Utilities.Logging;

public static class Logger
{
	/// <summary>
	/// Shared by every file target. PrepareLogger reads it when building the factory, and
	/// AddNewLoggingFile reapplies it after adding a target.
	/// </summary>
	private static LoggingConfiguration _loggingConfiguration = new();
	/// <summary>
	/// Its count drives target names, so each path is added only after its name has been computed.
	/// </summary>
	private static IList<string> LogFilePaths { get; set; } = [];
	private static IArgsParserService? _argsParserService;
	private static IConsoleManager? _consoleManager;
	public static bool IsLoggerPrepared { get; private set; }
	private static ILoggerFactory? LoggerFactory { get; set; }

	public static void PrepareLogger(IArgsParserService argsParserService, IConsoleManager consoleManager, IEnumerable<string> logFilePaths)
	{
		_argsParserService = argsParserService;
		_consoleManager = consoleManager;

		foreach (var logFilePath in logFilePaths)
		{
			// The name is taken before the path is added, so the first path becomes logfile1 and
			// the second logfile2.
			AddLogFileToLogConfiguration(GetNextFileTargetName(), logFilePath);
			LogFilePaths.Add(logFilePath);
		}
		// If the factory cannot be resolved this throws, and IsLoggerPrepared stays false.
		LoggerFactory = BuildDi().GetService<ILoggerFactory>() ?? throw new InvalidOperationException("Cannot continue preparing logger. The ILoggerFactory service is NULL.");
		IsLoggerPrepared = true;
	}

	public static void AddNewLoggingFile(string filePath)
	{
		AddLogFileToLogConfiguration(GetNextFileTargetName(), filePath);
		LogFilePaths.Add(filePath);
		// Requires PrepareLogger to have run first; otherwise LoggerFactory is null and this call
		// throws.
		LoggerFactory!.ConfigureNLog(_loggingConfiguration);
	}

	public static void Exception(Exception exception)
	{
		if (exception == null) return;
		var logMessage = exception.ToString();
		LogMessageToILogger(logMessage, LogLevel.Error);
		LogMessageToConsole(logMessage);
	}

	public static void Exception(Exception exception, string additionalMessage)
	{
		if (exception == null) return;
		// With an empty additional message only exception.Message is logged, without the stack
		// trace. Otherwise the full exception text follows the message.
		var message = string.IsNullOrEmpty(additionalMessage)
					 ? $"{exception.Message}"
					 : $"{additionalMessage}.\nDetails: {exception}.";
		LogMessageToILogger(message, LogLevel.Error);
		LogMessageToConsole(message);
	}

	public static void Message(string message)
	{
		LogMessageToILogger(message, LogLevel.Information);
		LogMessageToConsole(message);
	}

	public static void Error(string message)
	{
		LogMessageToILogger(message, LogLevel.Error);
		LogMessageToConsole(message);
	}

	public static void Warning(string message)
	{
		LogMessageToILogger(message, LogLevel.Warning);
		LogMessageToConsole(message);
	}

	private static IServiceProvider BuildDi()
	{
		// Builds a new service provider whose only logging provider is NLog over the shared
		// configuration. The minimum level is Trace, so filtering is left to the NLog rules.
		return new ServiceCollection()
			.AddLogging(loggingBuilder =>
			{
				loggingBuilder.ClearProviders(); // Pozbycie się domyślnych providerów, takich jak Console
				loggingBuilder.AddNLog(_loggingConfiguration); // NLog jako provider dla ILogger
				loggingBuilder.SetMinimumLevel(LogLevel.Trace); // Ustaw najniższy poziom logowania
			})
			.BuildServiceProvider();
	}

	private static void AddLogFileToLogConfiguration(string logName, string logFilePath)
	{
		// The file is kept open, concurrent writes are allowed, and existing content is not
		// deleted at startup, so new runs append to old logs.
		var fileTarget = new FileTarget(logName)
		{
			FileName = logFilePath,
			Layout = @"${date}|${level:uppercase=true}|${message} ${exception}|${logger}|${all-event-properties}",
			DeleteOldFileOnStartup = false,
			KeepFileOpen = true,
			ConcurrentWrites = true
		};
		_loggingConfiguration.AddTarget(fileTarget);
		// Each file target receives every level from Trace through Fatal.
		_loggingConfiguration.AddRule(NLog.LogLevel.Trace, NLog.LogLevel.Fatal, logName);
	}

	/// <summary>
	/// With two paths already registered the next name is logfile3.
	/// </summary>
	private static string GetNextFileTargetName() => $"logfile{LogFilePaths.Count + 1}";

	private static void LogMessageToILogger(string message, LogLevel logLevel = LogLevel.Information)
	{
		try
		{
			// Before PrepareLogger completes, messages are dropped here without error.
			if (message == null || LoggerFactory == null || !IsLoggerPrepared) return;
			var finalMessage = LoggerHelpers.GetFinalMessageForLogging(message);
			// All messages use an empty category name.
			LoggerFactory.CreateLogger(string.Empty).Log(logLevel, finalMessage);
		}
		catch (Exception ex)
		{
			// Write failures are reported only to the console and event log, never back through
			// the factory, so a broken file target cannot recurse into this method.
			var errorMessage = "Something went wrong while writing message to log file. " +
							   $"\nMessage: \"{message}\"" +
							   $"\nError details: \"{ex.Message}\"";
			_consoleManager?.WriteLine(errorMessage);
			LogMessageToEventLog(errorMessage, EventLogEntryType.Error);
		}
	}

	private static void LogMessageToConsole(string message)
	{
		_consoleManager?.WriteLine(message);
	}

	private static void LogMessageToEventLog(string message, EventLogEntryType eventLogEntryType)
	{
		// Uses the channel and source names from Constants. Any exception here is not caught and
		// reaches whoever called the logging method.
		using var eventLog = new EventLog(Constants.EventLogChannelName)
		{
			Source = Constants.EventLogSourceAppName
		};
		eventLog?.WriteEntry(message, eventLogEntryType);
	}
}
