/*
 * Contract for writing a process's minidump of the given type to a file.
 */
using System.Diagnostics;

namespace Installer.Core.WindowsApi.DbghelpApi;

public interface IDbhelpApi
{
    bool CollectMiniDump(Process process, string dumpFileFullName, MINIDUMP_TYPE dumpType);
}
