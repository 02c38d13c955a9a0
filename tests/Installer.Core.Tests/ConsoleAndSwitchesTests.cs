/*
 * Tests command-line switch parsing and the ConsoleManager's output and console attach and detach.
 * The real parser and manager run on fixed arguments supplied by Args. Output captures console
 * text by redirecting Console.Out while the Logger writes through the manager.
 */
using Installer.Core.Models.Enums;
using Installer.Core.Services.AppStartupDefiner;
using Installer.Core.Services.Collectors.CommandLineArgsCollector;
using Installer.Core.Services.CommandLineArgsParser;
using Installer.Core.Services.ConsoleManager;
using Installer.Core.Utilities.Logging;
using Installer.Core.WindowsApi.Kernel32Api;
using Xunit;

namespace Installer.Core.Tests;

public class ConsoleAndSwitchesTests
{
    /// <summary>
    /// A fixed argument list for ArgsParserService; DeviceBundleCollectorTests uses it too.
    /// </summary>
    internal sealed class Args(params string[] args) : ICommandLineArgsCollector
    {
        public ICollection<string> GetCommandLineArgs() => args;
    }

    private static ConsoleManager Manager(params string[] args) => new(new AppStartupTypeDefiner(), new ArgsParserService(new Args(args)));

    // Runs the action with the Logger writing through the manager, and returns what reached the console.
    private static string Output(ConsoleManager manager, Action action)
    {
        var console = Console.Out;
        using var output = new StringWriter();
        Console.SetOut(output);
        Logger.PrepareLogger(null, manager, []);
        try
        {
            action();
        }
        finally
        {
            Logger.PrepareLogger(null, null, []);
            Console.SetOut(console);
        }

        return output.ToString();
    }

    [Fact]
    public void SwitchesAreParsedFromArguments()
    {
        // The test expects the prefixes -, -- and / in any case to count as switches, an unknown
        // switch to be ignored, and UnifiedDriverOnly without a prefix not to be taken as one.
        var switches = new ArgsParserService(new Args("-outputfulllog", "--LegacyDriverOnly", "/ONECOREDRIVERONLY", "-Unknown", "UnifiedDriverOnly")).ParsedSwitches;

        Assert.True(switches.OutputFullLog && switches.LegacyDriverOnly && switches.OneCoreDriverOnly);
        Assert.False(switches.UnifiedDriverOnly);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void FullLogLinesAreWrittenOnlyWithOutputFullLog(bool outputFullLog)
    {
        // When outputFullLog is false, the manager gets one empty argument rather than none.
        var manager = Manager(outputFullLog ? "/OutputFullLog" : "");

        var output = Output(manager, () =>
        {
            manager.WriteLine("plain line");
            manager.WriteLine("full-log line", true);
        });

        // Full-log mode is expected to print only the lines flagged true and drop plain lines;
        // without it, the reverse holds.
        Assert.Equal(!outputFullLog, output.Contains("plain line"));
        Assert.Equal(outputFullLog, output.Contains("full-log line"));
    }

    [Fact]
    public void StartUpIsUndefinedHereSoAttachingIsSkipped()
    {
        var definer = new AppStartupTypeDefiner();
        // Under the test runner the start-up type is Undefined and IsBootstrapper is true, so
        // AttachConsole is expected only to log SKIPPED.
        Assert.Equal(StartUpType.Undefined, definer.StartUpMode);
        Assert.True(definer.IsBootstrapper());

        var manager = Manager();
        Assert.Contains("Attaching console to parent process - SKIPPED.", Output(manager, manager.AttachConsole));
    }

    [Fact]
    public void DetachingAndDisposingFreeTheConsole()
    {
        var manager = Manager();

        var output = Output(manager, () =>
        {
            // The console is freed first, so the next DetachConsole is expected to log FAILED; the
            // last one, after re-attaching, is expected to log DONE.
            Kernel32Api.SafeFreeConsole();
            manager.DetachConsole();
            Assert.True(Kernel32Api.SafeAttachConsole(Environment.ProcessId));
            manager.Dispose();
            Assert.True(Kernel32Api.SafeAttachConsole(Environment.ProcessId));
            manager.DetachConsole();
        });

        // The pattern requires FAILED to appear before DONE.
        Assert.Matches(@"Detaching console - FAILED\.[\s\S]*Detaching console - DONE", output);
    }
}
