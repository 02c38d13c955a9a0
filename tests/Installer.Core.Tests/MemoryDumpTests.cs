/*
 * Checks that the memory dump collector writes a minidump into the folder of the additional log
 * file. The dump is taken for the current process, for a process found by name and for a Process
 * object, and the collector must fail for an unknown name. Collector sets the log path on the
 * locator of a new provider before resolving the collector from that same provider.
 */
using System.Diagnostics;
using System.Text;
using Installer.Core.Services.Collectors.MemoryDumpCollector;
using Installer.Core.Services.Locators.LogFileLocator;
using Installer.Core.WindowsApi.DbghelpApi;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Installer.Core.Tests;

public class MemoryDumpTests
{
    /// <summary>
    /// These flags are checked later as the Flags value in the dump header.
    /// </summary>
    private const MINIDUMP_TYPE DumpType = MINIDUMP_TYPE.MiniDumpWithDataSegs | MINIDUMP_TYPE.MiniDumpWithThreadInfo;

    private static IMemoryDumpCollector Collector(string additionalLogFile)
    {
        var services = TestEnvironment.Services();
        services.GetRequiredService<ILogFileLocator>().AdditionalLogFilePath = additionalLogFile;
        return services.GetRequiredService<IMemoryDumpCollector>();
    }

    [Theory]
    [InlineData("current")]
    [InlineData("name")]
    [InlineData("process")]
    public void DumpIsWrittenBesideTheAdditionalLogFile(string target)
    {
        var logFile = Path.Combine(TestEnvironment.CreateTempDirectory().FullName, "additional.log");
        File.WriteAllText(logFile, "");
        var collector = Collector(logFile);
        using var current = Process.GetCurrentProcess();

        Assert.True(target switch
        {
            "current" => collector.CollectMemoryDumpForCurrentProcess(DumpType),
            "name" => collector.CollectMemoryDump(current.ProcessName, DumpType),
            _ => collector.CollectMemoryDump(current, DumpType)
        });

        // The log folder is fresh, so exactly one .dmp file is expected there.
        var dump = File.ReadAllBytes(Assert.Single(Directory.GetFiles(Path.GetDirectoryName(logFile), "*.dmp")));
        Assert.Equal("MDMP", Encoding.ASCII.GetString(dump, 0, 4));
        // A minidump header starts with the MDMP signature. Its 64-bit Flags field sits at offset
        // 24, after six 32-bit fields.
        Assert.Equal((ulong)DumpType, BitConverter.ToUInt64(dump, 24));
    }

    [Fact]
    public void DumpFailsForAProcessNameNoProcessHas()
    {
        // A random GUID suffix makes the name match no running process.
        Assert.False(Collector(TestEnvironment.WriteTempFile("")).CollectMemoryDump("absent" + Guid.NewGuid().ToString("N"), DumpType));
    }
}
