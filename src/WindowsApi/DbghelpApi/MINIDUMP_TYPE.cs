/*
 * Bit flags that choose what a minidump holds. Members combine with |, and MiniDumpNormal is zero,
 * so it adds nothing to a combination.
 */
namespace Installer.Core.WindowsApi.DbghelpApi;

/// <summary>
/// The kinds of information a minidump holds, as dbghelp.h declares them.
/// </summary>
[Flags]
public enum MINIDUMP_TYPE : uint
{
    MiniDumpNormal = 0x00000000,
    MiniDumpWithDataSegs = 0x00000001,
    MiniDumpWithFullMemory = 0x00000002,
    /// <summary>
    /// For example, MiniDumpWithFullMemory | MiniDumpWithHandleData is 0x2 | 0x4 = 0x6.
    /// </summary>
    MiniDumpWithHandleData = 0x00000004,
    MiniDumpFilterMemory = 0x00000008,
    MiniDumpScanMemory = 0x00000010,
    MiniDumpWithUnloadedModules = 0x00000020,
    MiniDumpWithIndirectlyReferencedMemory = 0x00000040,
    MiniDumpFilterModulePaths = 0x00000080,
    MiniDumpWithProcessThreadData = 0x00000100,
    MiniDumpWithPrivateReadWriteMemory = 0x00000200,
    MiniDumpWithoutOptionalData = 0x00000400,
    MiniDumpWithFullMemoryInfo = 0x00000800,
    MiniDumpWithThreadInfo = 0x00001000,
    MiniDumpWithCodeSegs = 0x00002000,
}
