namespace Installer.Core.Services.CommandLineArgsParser;

/// <summary>
/// The switches that the program was started with.
/// </summary>
public class ParsedSwitches
{
    public bool OutputFullLog { get; set; }

    public bool LegacyDriverOnly { get; set; }

    public bool OneCoreDriverOnly { get; set; }

    public bool UnifiedDriverOnly { get; set; }
}
