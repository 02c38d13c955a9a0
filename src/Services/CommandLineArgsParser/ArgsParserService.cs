/*
 * Parses the switches once, in the constructor, from the collector's argument list. ParsedSwitches
 * therefore never changes afterwards.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Installer.Core.Services.Collectors.CommandLineArgsCollector;
using Installer.Core.Utilities.Logging;

namespace Installer.Core.Services.CommandLineArgsParser;

/// <summary>
/// Sets each ParsedSwitches property named by an argument (-Name, --Name or /Name, any case); other arguments are ignored.
/// </summary>
public class ArgsParserService : IArgsParserService
{
    public ArgsParserService(ICommandLineArgsCollector commandLineArgsCollector)
    {
        ParsedSwitches = Parse(commandLineArgsCollector.GetCommandLineArgs());
    }

    public ParsedSwitches ParsedSwitches { get; }

    private static ParsedSwitches Parse(IEnumerable<string> args)
    {
        var switches = new ParsedSwitches();
        try
        {
            foreach (var arg in args ?? [])
            {
                // "--OutputFullLog" and "/outputfulllog" both yield a name, and the property
                // lookup below ignores case. A bare word such as "setup" yields null and is
                // skipped, and a lone "-" yields an empty name that matches no property.
                var name = arg.StartsWith("--") ? arg[2..] : arg.StartsWith('-') || arg.StartsWith('/') ? arg[1..] : null;
                var property = name is null ? null : typeof(ParsedSwitches).GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                // Only bool properties are set, and only to true, so a switch can't be turned off.
                // A non-bool or unknown name is ignored. If an exception stops the loop, the
                // switches set so far are kept.
                if (property?.PropertyType == typeof(bool))
                {
                    property.SetValue(switches, true);
                }
            }
        }
        catch (Exception e)
        {
            Logger.Exception(e, "Something went wrong while parsing command-line switches");
        }

        return switches;
    }
}
