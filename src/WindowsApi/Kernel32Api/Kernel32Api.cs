using System.Runtime.InteropServices;

namespace Installer.Core.WindowsApi.Kernel32Api;

/// <summary>
/// Attaches this process to the console of another process and frees it again.
/// </summary>
public static class Kernel32Api
{
    [DllImport("kernel32.dll", SetLastError = true)]
    private static extern bool AttachConsole(int dwProcessId);

    [DllImport("kernel32.dll", SetLastError = true)]
    private static extern bool FreeConsole();

    public static bool SafeAttachConsole(int processId) => AttachConsole(processId);

    public static bool SafeFreeConsole() => FreeConsole();
}
