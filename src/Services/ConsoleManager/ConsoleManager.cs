/*
 * Writes text to the console of the command prompt or PowerShell window that started the process,
 * attaching to that console lazily on the first write. WriteLine triggers AttachConsole at most
 * once per attach cycle; the startup definer finds the console process in the process tree and
 * Kernel32Api attaches to it by process id. DetachConsole frees the console and clears both flags,
 * so the next write tries to attach again. Dispose frees the console only on an explicit call.
 * Output is filtered by the full-log switch.
 */
using System;
using System.Diagnostics;

using Installer.Core.Models.Enums;
using Installer.Core.Services.AppStartupDefiner;
using Installer.Core.Services.CommandLineArgsParser;
using Installer.Core.Utilities.Logging;
using Installer.Core.WindowsApi.Kernel32Api;

namespace Installer.Core.Services.ConsoleManager;
public class ConsoleManager : IConsoleManager, IDisposable
{
    private readonly IAppStartupTypeDefiner _appStartupTypeDefiner;
    private readonly IArgsParserService _argsParserService;

    public ConsoleManager(IAppStartupTypeDefiner appStartupTypeDefiner, IArgsParserService argsParserService)
    {
        _appStartupTypeDefiner = appStartupTypeDefiner;
        _argsParserService = argsParserService;
    }

    private bool _isAttached;
    /// <summary>
    /// Set even when attaching fails or is skipped, so a failed attach is not retried on every
    /// write until DetachConsole resets it.
    /// </summary>
    private bool _wasAttemptToAttach;
    private bool _disposedValue;

    public void WriteLine(string text, bool isPartOfFullLog = false)
    {
        if (!_isAttached && !_wasAttemptToAttach)
        {
            AttachConsole();
        }

        // Lines flagged as full-log print only when OutputFullLog is true, and unflagged lines
        // only when it is not. For example, with OutputFullLog true a plain WriteLine("x") returns
        // here. A null parser or null switches counts as not true.
        if (isPartOfFullLog && _argsParserService?.ParsedSwitches?.OutputFullLog != true
            || isPartOfFullLog is false && _argsParserService?.ParsedSwitches?.OutputFullLog == true)
        {
            return;
        }

        Console.WriteLine(text);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (!_disposedValue)
        {
            if (disposing)
            {
                Kernel32Api.SafeFreeConsole();
            }

            _disposedValue = true;
        }
    }

    public void AttachConsole()
    {
        _wasAttemptToAttach = true;

        // Any other startup mode skips attaching but still leaves _wasAttemptToAttach true.
        if ((_appStartupTypeDefiner.StartUpMode == StartUpType.CommandLinePrompt) ||
            (_appStartupTypeDefiner.StartUpMode == StartUpType.WindowsPowerShell))
        {
            // Both process objects are disposed at the end of this block, after the attach call
            // has used the id.
            using var currentProcess = Process.GetCurrentProcess();

            using Process cliProc = _appStartupTypeDefiner.FindConsoleProcessInTree(currentProcess);

            if (Kernel32Api.SafeAttachConsole(cliProc.Id))
            {
                _isAttached = true;
                Logger.Message("Attaching console to parent process - DONE");
            }
            else
            {
                Logger.Error("Attaching console to parent process - FAILED");
            }
        }
        else
        {
            Logger.Message("Attaching console to parent process - SKIPPED.");
        }
    }

    public void DetachConsole()
    {
        Logger.Message("Detaching console...");

        if (Kernel32Api.SafeFreeConsole())
        {
            _isAttached = false;
            _wasAttemptToAttach = false;
            Logger.Message("Detaching console - DONE");
        }
        else
        {
            Logger.Error("Detaching console - FAILED.");
        }
    }

    public void Dispose()
    {
        Dispose(true);

        GC.SuppressFinalize(this);
    }
}
