// Collects the vendor's devices, pairs them with the INF files of the driver package beside this program, and
// prints what it found. On Windows it reads the real machine; elsewhere the stand-ins in stubs/ read the files
// that the README's command names.
using Installer.Core.Extensions;
using Installer.Core.Services.Collectors.DeviceBundleCollector;
using Installer.Core.Services.Collectors.DeviceCollector;
using Installer.Core.Services.CommandLineArgsParser;
using Installer.Core.Services.ConsoleManager;
using Installer.Core.Services.Locators.LogFileLocator;
using Installer.Core.Utilities.Logging;
using Microsoft.Extensions.DependencyInjection;

var services = new ServiceCollection().AddInstallerCore().BuildServiceProvider();

var logFileLocator = services.GetRequiredService<ILogFileLocator>();
Directory.CreateDirectory(logFileLocator.DefaultLogFileDirectory);
Logger.PrepareLogger(services.GetRequiredService<IArgsParserService>(), services.GetRequiredService<IConsoleManager>(),
    new[] { logFileLocator.DefaultLogFilePath });
LoggerHelpers.AddMessageWithLoggingStart();

var devices = await services.GetRequiredService<IDevicesCollector>().IntelDevices;
Console.WriteLine(services.GetRequiredService<IDeviceDetailsPreparer>().PrepareDetailedInfoAboutDevices(devices, "Devices:"));

foreach (var bundle in await services.GetRequiredService<IDeviceBundleCollector>().IntelDevicesWithMatchingInfFiles)
{
    Console.WriteLine($"{bundle.Device.DisplayName}:");
    Console.WriteLine($"  matching INF files: {string.Join(", ", bundle.MatchingInstallerInfFiles.Select(i => i.InfFilePath).DefaultIfEmpty("none"))}");
    Console.WriteLine($"  driver in use: {bundle.DriverInUse?.InfFilePath ?? "none"}");
}

LoggerHelpers.AddMessageWithLoggingEnd();
Console.WriteLine($"Log: {Path.GetFullPath(logFileLocator.DefaultLogFilePath)}");
