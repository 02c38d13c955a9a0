/*
 * Supplies the command-line arguments the app was started with.
 */
using System.Collections.Generic;

namespace Installer.Core.Services.Collectors.CommandLineArgsCollector;

public interface ICommandLineArgsCollector
{
    ICollection<string> GetCommandLineArgs();
}
