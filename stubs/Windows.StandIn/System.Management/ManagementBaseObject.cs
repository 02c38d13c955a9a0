// Stand-in for System.Management's ManagementBaseObject on non-Windows hosts: a WMI object's properties by name (null when absent).
namespace System.Management;

public class ManagementBaseObject : IDisposable
{
    internal ManagementBaseObject(Dictionary<string, object> properties) => Properties = properties;

    internal Dictionary<string, object> Properties { get; }

    public object this[string propertyName] => Properties.GetValueOrDefault(propertyName);

    public object GetPropertyValue(string propertyName) => this[propertyName];

    public void Dispose()
    {
    }
}
