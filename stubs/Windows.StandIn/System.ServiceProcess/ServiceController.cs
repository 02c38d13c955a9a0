// Stand-in for System.ServiceProcess.ServiceController on non-Windows hosts: names a service, whose data the registry and WMI stand-ins hold.
namespace System.ServiceProcess;

public class ServiceController(string name)
{
    public string ServiceName { get; } = name;
}
