/*
 * Exposes the switches parsed from the program's command line.
 */
namespace Installer.Core.Services.CommandLineArgsParser;

public interface IArgsParserService
{
    ParsedSwitches ParsedSwitches { get; }
}
