/*
 * Maps the parent process's name (cmd, powershell, explorer or devenv, in any case) to a
 * StartUpType. The result is computed once and cached for the object's lifetime, which, as a
 * registered singleton, means once per provider. FindConsoleProcessInTree climbs further up the
 * ancestry to locate the nearest shell.
 */
using System;
using System.Diagnostics;
using Installer.Core.Extensions;
using Installer.Core.Models.Enums;
using Installer.Core.Utilities.Logging;

namespace Installer.Core.Services.AppStartupDefiner;

/// <summary>
/// Tells how the app was started from its parent process's name; any failure answers Undefined.
/// </summary>
public class AppStartupTypeDefiner : IAppStartupTypeDefiner
{
    /// <summary>
    /// Stays null until StartUpMode is first read. An Undefined result is cached like any other
    /// value, so a failed lookup is never retried.
    /// </summary>
    private StartUpType? _startUpMode;

    public StartUpType StartUpMode => _startUpMode ??= DefineStartUpMode();

    /// <summary>
    /// True when the app was not started from a shell, Explorer or Visual Studio.
    /// </summary>
    public bool IsBootstrapper() => StartUpMode == StartUpType.Undefined;

    public Process FindConsoleProcessInTree(Process currentProcess)
    {
        try
        {
            // Starts at the parent, not the current process, and stops at the first cmd or
            // powershell ancestor, passing over explorer or devenv ones. Returns null when the
            // chain ends first or a lookup throws.
            for (var process = currentProcess.Parent(); process != null; process = process.Parent())
            {
                if (FromProcessName(process.ProcessName) is StartUpType.CommandLinePrompt or StartUpType.WindowsPowerShell)
                {
                    return process;
                }
            }
        }
        catch (Exception e)
        {
            Logger.Exception(e, "Something went wrong while finding the console process in the process tree");
        }

        return null;
    }

    private static StartUpType DefineStartUpMode()
    {
        try
        {
            using var parent = ProcessExtensions.GetParentProcess();
            return parent is null ? StartUpType.Undefined : FromProcessName(parent.ProcessName);
        }
        catch (Exception e)
        {
            Logger.Exception(e, "Something went wrong while defining the app's start-up type");
        }

        return StartUpType.Undefined;
    }

    private static StartUpType FromProcessName(string processName) => processName.ToLowerInvariant() switch
    {
        "cmd" => StartUpType.CommandLinePrompt,
        "powershell" => StartUpType.WindowsPowerShell,
        "explorer" => StartUpType.WindowsExplorer,
        "devenv" => StartUpType.DebugVisualStudio,
        _ => StartUpType.Undefined
    };
}
