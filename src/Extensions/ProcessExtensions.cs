/*
 * Finds the parent of a process by asking ntdll's NtQueryInformationProcess for the process's
 * basic information, then opening the process whose ID is recorded as its creator.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Installer.Core.Utilities.Logging;

namespace Installer.Core.Extensions;

public static class ProcessExtensions
{
    [DllImport("ntdll.dll")]
    private static extern int NtQueryInformationProcess(IntPtr processHandle, int processInformationClass,
        ref ParentProcessUtilities processInformation, int processInformationLength, out int returnLength);

    public static Process GetParentProcess()
    {
        using var currentProcess = Process.GetCurrentProcess();
        return GetParentProcess(currentProcess.Handle);
    }

    public static Process GetParentProcess(int id)
    {
        using var process = Process.GetProcessById(id);
        return GetParentProcess(process.Handle);
    }

    public static Process Parent(this Process process)
    {
        using var sameProcess = Process.GetProcessById(process.Id);
        return GetParentProcess(sameProcess.Handle);
    }

    public static Process GetParentProcess(IntPtr handle)
    {
        ParentProcessUtilities pbi = new ParentProcessUtilities();
        int returnLength;
        // Class 0 requests ProcessBasicInformation, and a nonzero status raises a Win32Exception
        // carrying that value.
        int status = NtQueryInformationProcess(handle, 0, ref pbi,
            Marshal.SizeOf(pbi), out returnLength);
        if (status != 0)
        {
            throw new Win32Exception(status);
        }

        try
        {
            // The recorded parent ID can belong to a process that has already exited, and
            // GetProcessById then throws ArgumentException.
            return Process.GetProcessById(pbi.InheritedFromUniqueProcessId.ToInt32());
        }
        catch (ArgumentException)
        {
            // This process's own ID from the same structure is used only to name it in the
            // warning, and the caller receives null.
            using (Process currentProcess = Process.GetProcessById(
                (int)pbi.UniqueProcessId))
            {
                Logger.Warning("Could not find parent process for " + currentProcess.ProcessName);
                return null;
            }
        }
    }

    /// <summary>
    /// The field order and the pointer-sized types must stay exactly as they are, because
    /// Marshal.SizeOf and the native call both rely on this layout.
    /// </summary>
    public struct ParentProcessUtilities
    {
        // These members must match PROCESS_BASIC_INFORMATION
        internal IntPtr Reserved1;
        internal IntPtr PebBaseAddress;
        internal IntPtr Reserved2_0;
        internal IntPtr Reserved2_1;
        internal IntPtr UniqueProcessId;
        internal IntPtr InheritedFromUniqueProcessId;
    }
}
