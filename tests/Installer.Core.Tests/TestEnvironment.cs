using System.Runtime.InteropServices;
using Installer.Core.Extensions;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

// The stand-ins read their machine from files named by environment variables, which are shared by the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Installer.Core.Tests;

/// <summary>
/// Points a stand-in at its file: for managed code through Environment, for native code through libc's setenv,
/// since Environment.SetEnvironmentVariable does not reach getenv on Linux.
/// </summary>
public static class TestEnvironment
{
    [DllImport("libc", EntryPoint = "setenv")]
    private static extern int SetNativeEnvironmentVariable(string name, string value, int overwrite);

    public static void Set(string name, string value)
    {
        Environment.SetEnvironmentVariable(name, value);
        if (!OperatingSystem.IsWindows())
        {
            SetNativeEnvironmentVariable(name, value, 1);
        }
    }

    public static string WriteTempFile(string content, string extension = ".txt")
    {
        var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + extension);
        File.WriteAllText(path, content);
        return path;
    }

    /// <summary>The library as a caller composes it.</summary>
    public static IServiceProvider Services() => new ServiceCollection().AddInstallerCore().BuildServiceProvider();

    public static DirectoryInfo CreateTempDirectory() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")));
}
