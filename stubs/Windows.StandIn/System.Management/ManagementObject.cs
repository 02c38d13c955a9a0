// Stand-in for System.Management's ManagementObject on non-Windows hosts: a WMI instance kept as a key of the registry stand-in
// (HKEY_LOCAL_MACHINE\SOFTWARE\WmiStandIn\<namespace>\<Class>\<instance>), found by an object path Class.Key="value" (a backslash escapes the next character of the value).
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace System.Management;

public class ManagementObject : ManagementBaseObject
{
    private static readonly string[] StartModes = ["Boot", "System", "Auto", "Manual", "Disabled"];
    private readonly string _key;

    public ManagementObject(string path) : this(null, path, null)
    {
    }

    public ManagementObject(string scope, string path, ObjectGetOptions options) : this(Find(scope, path))
    {
    }

    internal ManagementObject(string key, Dictionary<string, object> properties) : base(properties) => _key = key;

    private ManagementObject(ManagementObject found) : this(found._key, found.Properties)
    {
    }

    /// <summary>
    /// Out-parameters are not copied back into args, as System.Management does.
    /// </summary>
    public object InvokeMethod(string methodName, object[] args) => Invoke(methodName, args?.FirstOrDefault())["ReturnValue"];

    /// <summary>
    /// Only the first in-parameter's value is used, whatever its name, and options are ignored,
    /// while System.Management passes each in-parameter by name.
    /// </summary>
    public ManagementBaseObject InvokeMethod(string methodName, ManagementBaseObject inParams, InvokeMethodOptions options) =>
        Invoke(methodName, inParams?.Properties.Values.FirstOrDefault());

    private static ManagementObject Find(string scope, string path)
    {
        var match = Regex.Match(path, @"^(\w+)\.(\w+)=([""'])(.*)\3$");
        return ManagementObjectSearcher.Instances(scope, match.Groups[1].Value, _ => true).FirstOrDefault(o => match.Success
            && string.Equals(o[match.Groups[2].Value]?.ToString(), Regex.Replace(match.Groups[4].Value, @"\\(.)", "$1"), StringComparison.OrdinalIgnoreCase))
            ?? throw new InvalidOperationException($"Not found: {path}");
    }

    private ManagementBaseObject Invoke(string methodName, object arg)
    {
        var result = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase) { ["ReturnValue"] = 0u };
        if (methodName.Equals("ChangeStartMode", StringComparison.OrdinalIgnoreCase))
        {
            var mode = "Automatic".Equals(arg as string, StringComparison.OrdinalIgnoreCase) ? "Auto"
                : StartModes.FirstOrDefault(m => m.Equals(arg as string, StringComparison.OrdinalIgnoreCase));
            if (mode is null)
            {
                result["ReturnValue"] = 21u;
            }
            else
            {
                RegistryFile.SetValue(_key, "StartMode", Properties["StartMode"] = mode);
            }
        }
        else if (methodName.StartsWith("Get", StringComparison.OrdinalIgnoreCase))
        {
            result[methodName[3..]] = this[methodName[3..]];
        }
        else
        {
            throw new InvalidOperationException($"Method not found: {methodName}");
        }

        return new(result);
    }
}
