/*
 * How the app was started, with Undefined last rather than as the zero value.
 */
namespace Installer.Core.Models.Enums;

public enum StartUpType
{
    DebugVisualStudio = 0,
    WindowsExplorer,
    CommandLinePrompt,
    WindowsPowerShell,
    Undefined
}
