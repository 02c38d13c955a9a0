/*
 * Checks the process-wide logger: level tags and per-file routing, a start and end banner each
 * written once, caller name lookup, and the INF list format. Each test prepares the logger with a
 * new file before writing, then reads that file back in full.
 */
using System.Text.RegularExpressions;
using Installer.Core.Services.Collectors.DriverCollector.Helpers;
using Installer.Core.Services.Readers.InfFilesReader.InfFileModels;
using Installer.Core.Utilities.Logging;
using Xunit;

namespace Installer.Core.Tests;

// Logger and LoggerHelpers are process-wide: each test adds its own file and reads only that file.
public class LoggingTests
{
    private static string NewLogFile() => Path.Combine(TestEnvironment.CreateTempDirectory().FullName, "test.log");

    private static string Read(string path)
    {
        // Opening with FileShare.ReadWrite lets the file be read even if a writer still has it
        // open.
        using var reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
        return reader.ReadToEnd();
    }

    [Fact]
    public void LoggerWritesEachLevelToItsFiles()
    {
        string first = NewLogFile(), second = NewLogFile();
        // Only first is registered here, so second receives only what is logged after
        // AddNewLoggingFile.
        Logger.PrepareLogger(null, null, [first]);

        Logger.Message("a message");
        Logger.Warning("a warning");
        Logger.Error("an error");
        Logger.Exception(new InvalidOperationException("boom"), "while testing");
        Logger.AddNewLoggingFile(second);
        Logger.Message("after adding");

        var log = Read(first);
        Assert.Contains("|INFO|a message", log);
        Assert.Contains("|WARN|a warning", log);
        Assert.Contains("|ERROR|an error", log);
        // An exception entry is an ERROR line holding the given text, a period, a newline, then
        // Details followed by the exception's text.
        Assert.Contains("|ERROR|while testing.\nDetails: System.InvalidOperationException: boom", log);
        Assert.Contains("|INFO|after adding", log);
        Assert.Contains("|INFO|after adding", Read(second));
        Assert.DoesNotContain("a message", Read(second));
    }

    [Fact]
    public void StartIsLoggedOnceAndEndOnlyOnce()
    {
        var file = NewLogFile();
        Logger.PrepareLogger(null, null, [file]);

        LoggerHelpers.AddMessageWithLoggingStart();
        // The second start call writes nothing more, while a second end call throws
        // InvalidOperationException.
        LoggerHelpers.AddMessageWithLoggingStart();
        LoggerHelpers.AddMessageWithLoggingEnd();
        Assert.Throws<InvalidOperationException>(LoggerHelpers.AddMessageWithLoggingEnd);

        var log = Read(file);
        Assert.Single(Regex.Matches(log, "Logging started on"));
        Assert.Single(Regex.Matches(log, "Logging completed on"));
    }

    [Fact]
    public void CallingMethodAndClassAreTheCallersOwn()
    {
        // Both helpers return the method and class that called them, not the helper's own.
        Assert.Equal(nameof(CallingMethodAndClassAreTheCallersOwn), LoggerHelpers.GetCallingMethodName());
        Assert.Equal(nameof(LoggingTests), LoggerHelpers.GetCallingClassName());
    }

    [Fact]
    public void InfFileLoggerListsTheInfFilesUnderItsHeader()
    {
        var file = NewLogFile();
        Logger.PrepareLogger(null, null, [file]);

        new InfFileLogger().Log("INF files in installer location:", [new InfFile("/pkg/a.inf"), new InfFile("/pkg/b.inf")]);

        // The header is followed by a brace block with one tab-indented, quoted path per line,
        // each with a trailing comma. CRLF is changed to LF so the match works with either line
        // ending.
        Assert.Contains("INF files in installer location:\n{\n\t\"/pkg/a.inf\",\n\t\"/pkg/b.inf\",\n}", Read(file).Replace("\r\n", "\n"));
    }
}
