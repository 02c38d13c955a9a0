/*
 * Writes a minidump of a running process into a file, which it creates or overwrites, by calling
 * MiniDumpWriteDump with no exception, user-stream or callback data. It returns true on success.
 * Otherwise it logs the Win32 error or the exception and returns false.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using Installer.Core.Utilities.Logging;
using Microsoft.Win32.SafeHandles;

namespace Installer.Core.WindowsApi.DbghelpApi;

/// <summary>
/// Writes a process's minidump to a file through dbghelp's MiniDumpWriteDump.
/// </summary>
public class DbghelpApi : IDbhelpApi
{
    [DllImport("dbghelp.dll", SetLastError = true)]
    private static extern bool MiniDumpWriteDump(IntPtr hProcess, uint processId, SafeFileHandle hFile, MINIDUMP_TYPE dumpType,
        IntPtr exceptionParam, IntPtr userStreamParam, IntPtr callbackParam);

    public bool CollectMiniDump(Process process, string dumpFileFullName, MINIDUMP_TYPE dumpType)
    {
        try
        {
            // FileMode.Create truncates an existing file, so a failed write can leave an empty or
            // partial dump; the using statement closes the handle once the method returns.
            using var dumpFile = new FileStream(dumpFileFullName, FileMode.Create, FileAccess.ReadWrite);
            if (MiniDumpWriteDump(process.Handle, (uint)process.Id, dumpFile.SafeFileHandle, dumpType, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero))
            {
                return true;
            }

            // GetLastWin32Error gives the dbghelp error here only because the import declares
            // SetLastError = true.
            Logger.Error($"Writing memory dump of process {process.Id} to \"{dumpFileFullName}\" - FAILED. Win32 error: {Marshal.GetLastWin32Error()}.");
        }
        catch (Exception e)
        {
            Logger.Exception(e, "Something went wrong while writing memory dump");
        }

        return false;
    }
}
