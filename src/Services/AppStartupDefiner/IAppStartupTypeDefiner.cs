/*
 * Tells how the app was started, and finds a console process in a process's tree.
 */
using System.Diagnostics;
using Installer.Core.Models.Enums;

namespace Installer.Core.Services.AppStartupDefiner;

public interface IAppStartupTypeDefiner
{
    StartUpType StartUpMode { get; }

    bool IsBootstrapper();

    Process FindConsoleProcessInTree(Process currentProcess);
}
