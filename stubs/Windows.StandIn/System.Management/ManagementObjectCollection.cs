// Stand-in for System.Management's ManagementObjectCollection on non-Windows hosts: the ManagementObjects a query found.
using System.Collections;

namespace System.Management;

public class ManagementObjectCollection(List<ManagementBaseObject> objects) : IEnumerable<ManagementBaseObject>
{
    public IEnumerator<ManagementBaseObject> GetEnumerator() => objects.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
