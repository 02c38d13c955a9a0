// Stand-in for System.Management's ObjectGetOptions on non-Windows hosts: accepted and unused.
namespace System.Management;

public class ObjectGetOptions;
