/*
 * Writes minidumps of a process, through the dbghelp wrapper, into the directory of the log file.
 * Three entry points select the process by name, by a given Process object, or as the current
 * process. All of them build the target path the same way and log start and outcome. Each returns
 * true only when the wrapper reports success; exceptions are logged and yield false.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using Installer.Core.Services.Locators.LogFileLocator;
using Installer.Core.Utilities.Logging;
using Installer.Core.WindowsApi.DbghelpApi;

namespace Installer.Core.Services.Collectors.MemoryDumpCollector
{
    public class MemoryDumpCollector : IMemoryDumpCollector
    {
        private readonly IDbhelpApi _dbhelpApi;
        private readonly ILogFileLocator _logFileLocator;

        public MemoryDumpCollector(ILogFileLocator logFileLocator, IDbhelpApi dbhelpApi)
        {
            _logFileLocator = logFileLocator;
            _dbhelpApi = dbhelpApi;
        }

        /// <summary>
        /// Looks up the process by name, without the .exe extension as Process.GetProcessesByName
        /// expects, and dumps it.
        /// </summary>
        public bool CollectMemoryDump(string processName, MINIDUMP_TYPE dumpType)
        {
            try
            {
                var dumpFileTargetDirectory = GetDumpTargetDirectory();
                string dumpTargetFullName = GetDumpTargetFullName(processName, dumpFileTargetDirectory);
                Logger.Message($"Collecting memory dump file(type: {dumpType}, process: {processName}, location: \"{dumpTargetFullName}\").");

                using Process? process = Process.GetProcessesByName(processName).FirstOrDefault();
                // Null means no process has that name. When several match, only the first one
                // returned is dumped, and the using declaration above disposes it when the method
                // exits.
                if (process is null)
                {
                    Logger.Error("Collecting memory dump file - FAILED. \"" + processName + "\" process does not exist.");
                    return false;
                }

                // The outcome depends entirely on the wrapper's boolean result; a false result is
                // logged as an error without further detail.
                bool dumpCollected = _dbhelpApi.CollectMiniDump(process, dumpTargetFullName, dumpType);
                if (dumpCollected)
                {
                    Logger.Message("Collecting memory dump file - DONE.");
                    return true;
                }

                Logger.Error("Collecting memory dump file - FAILED.");
                return false;
            }
            catch (Exception e)
            {
                Logger.Exception(e, "Something went wrong while collecting memory dump.");
            }

            return false;
        }

        /// <summary>
        /// The caller keeps ownership of the process object; this overload does not dispose it.
        /// </summary>
        public bool CollectMemoryDump(Process process, MINIDUMP_TYPE dumpType)
        {
            try
            {
                if (process is null)
                {
                    // Caught by the handler below, so a null process returns false after logging.
                    throw new ArgumentNullException(nameof(process));
                }

                var dumpFileTargetDirectory = GetDumpTargetDirectory();
                string dumpTargetFullName = GetDumpTargetFullName(process.ProcessName, dumpFileTargetDirectory);
                Logger.Message($"Collecting memory dump file(type: {dumpType}, process: {process.ProcessName}, location: \"{dumpTargetFullName}\").");

                bool dumpCollected = _dbhelpApi.CollectMiniDump(process, dumpTargetFullName, dumpType);
                if (dumpCollected)
                {
                    Logger.Message("Collecting memory dump file - DONE.");
                    return true;
                }

                Logger.Error("Collecting memory dump file - FAILED.");
                return false;
            }
            catch (Exception e)
            {
                Logger.Exception(e, "Something went wrong while collecting memory dump.");
            }

            return false;
        }

        public bool CollectMemoryDumpForCurrentProcess(MINIDUMP_TYPE dumpType)
        {
            try
            {
                // The handle from GetCurrentProcess is disposed when the method exits.
                using var currentProcess = Process.GetCurrentProcess();
                var dumpFileTargetDirectory = GetDumpTargetDirectory();
                string dumpTargetFullName = GetDumpTargetFullName(currentProcess.ProcessName, dumpFileTargetDirectory);

                Logger.Message($"Collecting memory dump file(type: {dumpType}, process: {currentProcess.ProcessName}, location: \"{dumpTargetFullName}\").");

                bool dumpCollected = _dbhelpApi.CollectMiniDump(currentProcess, dumpTargetFullName, dumpType);
                if (dumpCollected)
                {
                    Logger.Message("Collecting memory dump file - DONE.");
                    return true;
                }

                Logger.Error("Collecting memory dump file - FAILED.");
                return false;
            }
            catch (Exception e)
            {
                Logger.Exception(e, "Something went wrong while collecting memory dump for current process.");
            }

            return false;
        }

        private static string GetDumpTargetFullName(string processName, DirectoryInfo dumpFileTargetDirectory)
        {
            // The name comes from the Constants template, filled with the process name and the
            // local time as year, month and day, a T, then hour, minute and second. Two dumps of
            // the same process within one second therefore get the same path.
            string dumpFileName = string.Format(CultureInfo.InvariantCulture, Constants.DefaultDumpFileNameTemplate, processName, DateTime.Now.ToString("yyyyMMddTHHmmss", CultureInfo.InvariantCulture));

            return Path.Combine(dumpFileTargetDirectory.FullName, dumpFileName);
        }

        private DirectoryInfo GetDumpTargetDirectory()
        {
            // The additional log file's location is preferred when it is set and the file exists;
            // otherwise the default log file path is used.
            string logFilePath = _logFileLocator.AdditionalLogFilePath != null && File.Exists(_logFileLocator.AdditionalLogFilePath) ? _logFileLocator.AdditionalLogFilePath : _logFileLocator.DefaultLogFilePath;
            if (File.Exists(logFilePath) && new FileInfo(logFilePath).Directory is not null)
            {
                var info = new FileInfo(logFilePath);
                // The null-forgiving operator relies on the Directory check in the condition
                // above.
                return info.Directory!;
            }

            // This is reached when the chosen log file does not exist. CreateDirectory also
            // succeeds, returning the existing directory, when the default directory is already
            // present.
            return Directory.CreateDirectory(_logFileLocator.DefaultLogFileDirectory);
        }
    }
}
