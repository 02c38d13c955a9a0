// Stand-in for System.Management's ManagementObjectSearcher on non-Windows hosts: WQL "SELECT <props or *> FROM <Class>" over the
// instances kept in the registry stand-in; the scope is the WMI namespace (root\cimv2 when not given).
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace System.Management;

public class ManagementObjectSearcher(string scope, string query) : IDisposable
{
    public ManagementObjectSearcher(string query) : this(null, query)
    {
    }

    public ManagementObjectCollection Get()
    {
        var match = Regex.Match(query, @"^\s*select\s+(.+?)\s+from\s+(\w+)\s*$", RegexOptions.IgnoreCase);
        if (!match.Success)
        {
            throw new ArgumentException($"Unsupported query: {query}");
        }

        var names = match.Groups[1].Value.Split(',', StringSplitOptions.TrimEntries);
        return new([.. Instances(scope, match.Groups[2].Value, p => names is ["*"] || names.Contains(p, StringComparer.OrdinalIgnoreCase))]);
    }

    public void Dispose()
    {
    }

    internal static IEnumerable<ManagementObject> Instances(string scope, string className, Func<string, bool> selected) =>
        RegistryFile.SubKeys($@"HKEY_LOCAL_MACHINE\SOFTWARE\WmiStandIn\{scope ?? @"root\cimv2"}\{className}").Select(k => new ManagementObject(k.Key,
            k.Value.Where(v => selected(v.Key)).ToDictionary(v => v.Key, v => v.Value is int i ? (uint)i : v.Value, StringComparer.OrdinalIgnoreCase)));
}
