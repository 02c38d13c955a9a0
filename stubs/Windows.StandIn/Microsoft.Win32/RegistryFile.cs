// Stand-in for the Windows registry's store on non-Windows hosts: the keys and values of the .reg file named by WINDOWS_STANDIN_REGISTRY.
using System.Text;

namespace Microsoft.Win32;

internal static class RegistryFile
{
    private const string Header = "Windows Registry Editor Version 5.00";
    private static readonly Lock Gate = new();
    private static string _path;
    private static DateTime _stamp;
    private static Dictionary<string, Dictionary<string, object>> _keys = Load(null);

    internal static Dictionary<string, object> Values(string key) => Keys().GetValueOrDefault(key);

    internal static List<KeyValuePair<string, Dictionary<string, object>>> SubKeys(string parent) =>
        Keys().Where(k => k.Key.StartsWith(parent + "\\", StringComparison.OrdinalIgnoreCase) && k.Key.IndexOf('\\', parent.Length + 1) < 0).ToList();

    internal static void SetValue(string key, string name, object value)
    {
        lock (Gate)
        {
            var keys = Load(_path = Environment.GetEnvironmentVariable("WINDOWS_STANDIN_REGISTRY"));
            Open(keys, key)[name] = value;
            // A byte array or string array is written here as its ToString text, while
            // RegistryKey.SetValue in Microsoft.Win32 stores them as binary and multi-string
            // values.
            File.WriteAllLines(_path, [Header, .. keys.SelectMany(k => new[] { "", $"[{k.Key}]" }
                .Concat(k.Value.Select(v => $"{Quote(v.Key)}={Format(v.Value)}")))]);
            (_keys, _stamp) = (keys, File.GetLastWriteTimeUtc(_path));
        }
    }

    private static Dictionary<string, Dictionary<string, object>> Keys()
    {
        lock (Gate)
        {
            var path = Environment.GetEnvironmentVariable("WINDOWS_STANDIN_REGISTRY");
            var stamp = File.Exists(path) ? File.GetLastWriteTimeUtc(path) : default;
            if (path != _path || stamp != _stamp)
            {
                (_keys, _path, _stamp) = (Load(path), path, stamp);
            }

            return _keys;
        }
    }

    private static Dictionary<string, Dictionary<string, object>> Load(string path)
    {
        var keys = new Dictionary<string, Dictionary<string, object>>(StringComparer.OrdinalIgnoreCase);
        Dictionary<string, object> current = null;
        foreach (var line in (File.Exists(path) ? File.ReadAllLines(path) : []).Select(l => l.Trim()))
        {
            if (line.StartsWith('[') && line.EndsWith(']'))
            {
                current = Open(keys, line[1..^1]);
            }
            else if (current is not null && line.StartsWith('"'))
            {
                int i = 0;
                var name = ReadQuoted(line, ref i);
                var data = line[(i + 1)..];
                i = 0;
                // Only quoted strings and dword: values are kept. Lines starting with @=, and hex
                // or other value types, are dropped, unlike the Windows registry, which holds them
                // all.
                object value = data.StartsWith('"') ? ReadQuoted(data, ref i)
                    : data.StartsWith("dword:", StringComparison.OrdinalIgnoreCase) ? (int)Convert.ToUInt32(data[6..], 16)
                    : null;
                if (value is not null)
                {
                    current[name] = value;
                }
            }
        }

        return keys;
    }

    private static Dictionary<string, object> Open(Dictionary<string, Dictionary<string, object>> keys, string key)
    {
        for (int i = key.IndexOf('\\'); i > 0; i = key.IndexOf('\\', i + 1))
        {
            keys.TryAdd(key[..i], new(StringComparer.OrdinalIgnoreCase));
        }

        return keys.TryGetValue(key, out var values) ? values : keys[key] = new(StringComparer.OrdinalIgnoreCase);
    }

    private static string ReadQuoted(string s, ref int i)
    {
        var text = new StringBuilder();
        for (i++; s[i] != '"'; i++)
        {
            text.Append(s[i] == '\\' ? s[++i] : s[i]);
        }

        i++;
        return text.ToString();
    }

    private static string Quote(string s) => $"\"{s.Replace(@"\", @"\\").Replace("\"", "\\\"")}\"";

    private static string Format(object value) => value switch
    {
        int i => $"dword:{i:x8}",
        _ => Quote(value.ToString()),
    };
}
