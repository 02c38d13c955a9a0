/*
 * Writes a minidump of the given type for a process given by name, by Process object, or for the
 * current process, returning a bool.
 */
using System.Diagnostics;
using Installer.Core.WindowsApi.DbghelpApi;

namespace Installer.Core.Services.Collectors.MemoryDumpCollector;

public interface IMemoryDumpCollector
{
    bool CollectMemoryDump(string processName, MINIDUMP_TYPE dumpType);

    bool CollectMemoryDump(Process process, MINIDUMP_TYPE dumpType);

    bool CollectMemoryDumpForCurrentProcess(MINIDUMP_TYPE dumpType);
}
