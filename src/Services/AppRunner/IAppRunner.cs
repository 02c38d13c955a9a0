/*
 * Starts the program at a path and reports whether that succeeded.
 */
namespace Installer.Core.Services.AppRunner;

public interface IAppRunner
{
    bool Run(string path);
}
