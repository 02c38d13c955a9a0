// Stand-in for System.Management's InvokeMethodOptions on non-Windows hosts: accepted and unused.
namespace System.Management;

public class InvokeMethodOptions;
