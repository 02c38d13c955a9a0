// Stand-in for Microsoft.Win32.RegistryKey on non-Windows hosts: an open key of the registry stand-in file, read at each call.
namespace Microsoft.Win32;

public sealed class RegistryKey : IDisposable
{
    private readonly string _name;

    internal RegistryKey(string name) => _name = name;

    public RegistryKey OpenSubKey(string name) => RegistryFile.Values($@"{_name}\{name}") is null ? null : new($@"{_name}\{name}");

    public object GetValue(string name) => GetValue(name, null);

    public object GetValue(string name, object defaultValue) =>
        RegistryFile.Values(_name) is { } values ? values.GetValueOrDefault(name, defaultValue) : defaultValue;

    public void Dispose()
    {
    }
}
