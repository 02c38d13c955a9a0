/*
 * Reads a Windows service's image path from the registry, and changes its start mode through WMI's
 * Win32_Service ChangeStartMode method, addressing the service by its name. A change that WMI
 * refuses throws.
 */
using System;
using System.Globalization;
using System.Management;
using System.ServiceProcess;
using Installer.Core.Utilities.Logging;
using Microsoft.Win32;

namespace Installer.Core.Extensions;

public static class ServiceExtension
{
    /// <summary>
    /// The trailing backslash lets the service name be appended directly to form the key path.
    /// </summary>
    private const string HklmServicesRegistryKey = "HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\";

    /// <summary>
    /// {0} takes the service name, giving an object path such as Win32_Service.Name="svc".
    /// </summary>
    private const string ServicesPath = "Win32_Service.Name=\"{0}\"";

    public static string GetExecutablePath(this ServiceController service)
    {
        if (service is null)
        {
            throw new ArgumentNullException(nameof(service));
        }

        // Registry.GetValue returns null when the key is missing and the given default when only
        // the value is missing, and both cases end as an empty string.
        return Registry.GetValue(HklmServicesRegistryKey + service.ServiceName, "ImagePath", string.Empty)?.ToString() ?? string.Empty;
    }

    public static void EnableTheService(this ServiceController service)
    {
        if (service is null)
        {
            throw new ArgumentNullException(nameof(service));
        }

        using (ManagementObject svc = new ManagementObject(string.Format(CultureInfo.InvariantCulture, ServicesPath, service.ServiceName)))
        {
            ThrowIfRefused(svc.InvokeMethod("ChangeStartMode", new object[] { "Automatic" }), service);
        }
    }

    public static void SetStartupType(this ServiceController service, string desiredStartupType)
    {
        if (service is null)
        {
            throw new ArgumentNullException(nameof(service));
        }

        if (desiredStartupType is null)
        {
            throw new ArgumentNullException(nameof(desiredStartupType));
        }

        // The string goes to WMI unchanged, so it must be a start-mode name that WMI accepts, such
        // as Automatic, Manual or Disabled.
        using (ManagementObject svc = new ManagementObject(string.Format(CultureInfo.InvariantCulture, ServicesPath, service.ServiceName)))
        {
            ThrowIfRefused(svc.InvokeMethod("ChangeStartMode", new object[] { desiredStartupType }), service);
        }
    }

    /// <summary>
    /// ChangeStartMode returns 0 on success, else an error code such as 2 (access denied) or 21 (invalid parameter).
    /// </summary>
    private static void ThrowIfRefused(object returnValue, ServiceController service)
    {
        if (Convert.ToUInt32(returnValue, CultureInfo.InvariantCulture) != 0)
        {
            throw new InvalidOperationException($"Changing the start mode of {service.ServiceName} failed with code {returnValue}.");
        }
    }
}
