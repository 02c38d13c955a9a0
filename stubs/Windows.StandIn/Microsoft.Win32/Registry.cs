// Stand-in for Microsoft.Win32.Registry on non-Windows hosts: the HKEY_LOCAL_MACHINE root and GetValue over the registry stand-in file.
namespace Microsoft.Win32;

public static class Registry
{
    public static readonly RegistryKey LocalMachine = new("HKEY_LOCAL_MACHINE");

    public static object GetValue(string keyName, string valueName, object defaultValue) =>
        RegistryFile.Values(keyName) is { } values ? values.GetValueOrDefault(valueName, defaultValue) : null;
}
