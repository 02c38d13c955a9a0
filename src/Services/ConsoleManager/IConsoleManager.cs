/*
 * Writes lines, flagging full-log ones, and attaches or detaches a console.
 */
namespace Installer.Core.Services.ConsoleManager;

public interface IConsoleManager
{
    void WriteLine(string text, bool isPartOfFullLog = false);

    void AttachConsole();

    void DetachConsole();
}
