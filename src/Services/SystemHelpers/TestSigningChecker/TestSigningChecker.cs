/*
 * Reads SystemStartOptions under the machine Control key and reports whether it contains
 * TESTSIGNING, ignoring case. The result has three states: true or false when the value is
 * readable, and null when the key or value is missing or reading throws. Callers can therefore
 * tell unknown apart from off.
 */
using System;
using Installer.Core.Utilities.Logging;
using Microsoft.Win32;

namespace Installer.Core.Services.SystemHelpers.TestSigningChecker
{
    public class TestSigningChecker : ITestSigningChecker
    {
        public bool? IsTestSigningEnabled()
        {
            try
            {
                using var controlKey = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control");
                var systemStartOptions = controlKey?.GetValue("SystemStartOptions")?.ToString();

                if (systemStartOptions != null)
                {
                    return systemStartOptions.Contains("TESTSIGNING", StringComparison.OrdinalIgnoreCase);
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, "Something went wrong while checking test signing.");
            }

            return null;
        }
    }
}
