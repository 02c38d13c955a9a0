/*
 * Returns the process's command-line arguments without the first element, which .NET fills with
 * the program's name, or an empty list if reading them throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Installer.Core.Utilities.Logging;

namespace Installer.Core.Services.Collectors.CommandLineArgsCollector;

public class CommandLineArgsCollector : ICommandLineArgsCollector
{
    public ICollection<string> GetCommandLineArgs()
    {
        try
        {
            return Environment.GetCommandLineArgs().Skip(1).ToList();
        }
        catch (Exception e)
        {
            Logger.Exception(e, "Something went wrong while collecting command-line arguments");
        }

        return new List<string>();
    }
}
