/*
 * Checks the service helpers against a registry described as .reg text, which
 * SystemHelpersTests.UseRegistry writes to a temporary file before each test creates its
 * ServiceController. One test reads a service's executable path from its ImagePath value. Another
 * changes the start mode and reads it back through a WMI query that resolves to keys under the Wmi
 * prefix. A third checks that RecoveryOptions turns native failure-action structures into
 * durations and per-failure actions.
 */
using System.Management;
using System.ServiceProcess;
using Installer.Core.Extensions;
using Installer.Core.WindowsApi.Advapi32Api;
using Xunit;

namespace Installer.Core.Tests;

public class ServiceHelpersTests
{
    [Theory]
    [InlineData("svc", @"C:\Program Files\svc.exe")]
    [InlineData("absent", "")]
    public void ExecutablePathIsTheServicesImagePath(string service, string expected)
    {
        // The .reg body doubles each backslash, as .reg string syntax requires, so "svc" reads
        // back with single backslashes; "absent" has no key and is expected to give an empty
        // string.
        SystemHelpersTests.UseRegistry(@"[HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\svc]
""ImagePath""=""C:\\Program Files\\svc.exe""");
        Assert.Equal(expected, new ServiceController(service).GetExecutablePath());
    }

    [Theory]
    [InlineData(null, "Auto")]
    [InlineData("Disabled", "Disabled")]
    [InlineData("Sometimes", "Manual")]
    public void StartModeIsChangedThroughWmi(string? startupType, string expected)
    {
        SystemHelpersTests.UseRegistry(SystemHelpersTests.Wmi + @"Win32_Service\svc]
""Name""=""svc""
""StartMode""=""Manual""");
        var service = new ServiceController("svc");
        // A null row calls EnableTheService and expects Auto; a row whose value equals the
        // expected one is applied; a row that differs ("Sometimes") must throw, leaving the seeded
        // "Manual" in place.
        if (startupType is null)
        {
            service.EnableTheService();
        }
        else if (startupType == expected)
        {
            service.SetStartupType(startupType);
        }
        else
        {
            Assert.Throws<InvalidOperationException>(() => service.SetStartupType(startupType));
        }

        // The read-back goes through WMI rather than the ServiceController, so it only passes if
        // the helper wrote to the Win32_Service instance seeded above.
        using var wmiService = new ManagementObject("Win32_Service.Name=\"svc\"");
        Assert.Equal(expected, wmiService["StartMode"]);
    }

    [Fact]
    public void RecoveryOptionsDescribeTheFailureActions()
    {
        // Delays are in milliseconds, so 60000 surfaces as one minute in ResetServiceAfter, and
        // 1000 as one second for the second action.
        var restart = new SC_ACTION { Type = (int)ActionType.RESTART, Delay = 60000 };
        // dwResetPeriod is in seconds: 86400 becomes TimeSpan.FromDays(1) in ResetFailCountAfter.
        var options = new RecoveryOptions(new SERVICE_FAILURE_ACTIONS { dwResetPeriod = 86400 },
            new SERVICE_FAILURE_ACTIONS_FLAG { fFailureActionsOnNonCrashFailures = true },
            [restart, new SC_ACTION { Type = (int)ActionType.RUN_COMMAND, Delay = 1000 }, new SC_ACTION { Type = (int)ActionType.REBOOT }]);

        Assert.Equal(TimeSpan.FromDays(1), options.ResetFailCountAfter);
        Assert.Equal(TimeSpan.FromMinutes(1), options.ResetServiceAfter);
        Assert.True(options.EnableActionsForStopsWithErrors);
        Assert.Equal(ActionType.RESTART, options.ActionOnFirstFailure.ActionType);
        Assert.Equal((ActionType.RUN_COMMAND, TimeSpan.FromSeconds(1)), (options.ActionOnSecondFailure.ActionType, options.ActionOnSecondFailure.ActionDelay));
        Assert.Equal(ActionType.REBOOT, options.ActionOnSubsequentFailures.ActionType);
        // With default structures and a single action, there is no second action, so
        // ActionOnSecondFailure is null.
        Assert.Null(new RecoveryOptions(default, default, [restart]).ActionOnSecondFailure);
    }
}
