/*
 * Registers the library's services, all as singletons, on a dependency-injection collection. A
 * caller that builds one provider can then resolve the collectors, parsers, locators and checkers
 * with their constructor dependencies supplied. Singleton lifetime means each interface has one
 * shared instance per provider. Any result a service caches, such as an AsyncLazy collection of
 * devices or INF files, is therefore shared by all of its consumers. The example program calls
 * this once, builds the provider, and prepares the Logger from three resolved services before it
 * collects devices.
 */
using Installer.Core.Models.InfFileApiModels.Sections.Models.Identifiers.Factory;
using Installer.Core.Services.AppStartupDefiner;
using Installer.Core.Services.Collectors.CommandLineArgsCollector;
using Installer.Core.Services.Collectors.DeviceBundleCollector;
using Installer.Core.Services.Collectors.DeviceCollector;
using Installer.Core.Services.Collectors.DriverCollector;
using Installer.Core.Services.Collectors.DriverCollector.Helpers;
using Installer.Core.Services.Collectors.DriverCollector.InstallerDriverCollector;
using Installer.Core.Services.Collectors.LanguageCollector;
using Installer.Core.Services.Collectors.MemoryDumpCollector;
using Installer.Core.Services.CommandLineArgsParser;
using Installer.Core.Services.ConsoleManager;
using Installer.Core.Services.DeviceInfFileMatcher;
using Installer.Core.Services.DeviceInfFileMatcher.CompatibilityValidator;
using Installer.Core.Services.DeviceInfFileMatcher.CompatibilityValidator.Validators;
using Installer.Core.Services.DeviceInfFileMatcher.DriverStoreInfSelector;
using Installer.Core.Services.DeviceInfFileMatcher.InstallerInfSelector.Selectors.DisplayClassSelector.CustomSelectors;
using Installer.Core.Services.Locators.DriverStoreLocator;
using Installer.Core.Services.Locators.FileLocator;
using Installer.Core.Services.Locators.InstallerLocator;
using Installer.Core.Services.Locators.LogFileLocator;
using Installer.Core.Services.MupHelpers.MupFileExistenceChecker;
using Installer.Core.Services.Readers.DevicesReader;
using Installer.Core.Services.Readers.DevicesReader.DeviceDrivers.BaseData;
using Installer.Core.Services.Readers.DevicesReader.DeviceHelpers.DeviceDriverStoreLocator;
using Installer.Core.Services.Readers.DevicesReader.DeviceHelpers.DevicePropertyLoader;
using Installer.Core.Services.Readers.DevicesReader.DeviceHelpers.GfxDeviceTypeDefiner;
using Installer.Core.Services.Readers.DevicesReader.DeviceHelpers.StringToIdentifierConverter;
using Installer.Core.Services.Readers.DevicesReader.DeviceLoader.Loaders.BaseDeviceLoader;
using Installer.Core.Services.Readers.DevicesReader.DeviceLoader.Loaders.BaseDeviceLoader.Loaders;
using Installer.Core.Services.Readers.DevicesReader.DeviceLoader.Loaders.DisplayDeviceLoader;
using Installer.Core.Services.Readers.DevicesReader.DeviceLoader.Loaders.DisplayDeviceLoader.Loaders;
using Installer.Core.Services.Readers.Helpers.ManufacturerDefiner;
using Installer.Core.Services.Readers.InfFilesReader;
using Installer.Core.Services.Readers.InfFilesReader.InfFileHelpers.GfxPurposeDefiner;
using Installer.Core.Services.Security.PathSecureLocationChecker;
using Installer.Core.Services.SpecialModeServices.DisplaySettingService;
using Installer.Core.Services.SystemHelpers.BitlockerStatusChecker;
using Installer.Core.Services.SystemHelpers.MediaPlayerExistenceChecker;
using Installer.Core.Services.SystemHelpers.ProcessorClockChecker;
using Installer.Core.Services.SystemHelpers.SystemDeterminer;
using Installer.Core.Services.SystemHelpers.TestSigningChecker;
using Installer.Core.WindowsApi.DbghelpApi;
using Microsoft.Extensions.DependencyInjection;

namespace Installer.Core.Extensions;

/// <summary>
/// Joins the library's classes: a caller gets the collectors from the service provider with their parts in place.
/// </summary>
public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Each AddSingleton only records a descriptor, and no instance is built until the provider
    /// first resolves that interface. The order of registrations for different interfaces therefore
    /// does not matter here. Calling this method twice on one collection would add every descriptor
    /// again. A plain resolve would still take the last one, but a constructor taking IEnumerable
    /// would receive each copy, so every custom selector would run twice. To swap one
    /// implementation, add another registration for the same interface after this call, because a
    /// plain resolve uses the last descriptor.
    /// </summary>
    public static IServiceCollection AddInstallerCore(this IServiceCollection services)
    {
        // Three interfaces are registered several times: IBaseLoader, IDisplayLoader and
        // ICustomSelector. A constructor taking IEnumerable of one of them receives the
        // implementations in the order written below, and a plain GetRequiredService returns only
        // the last one. DeviceInfFileMatcher chains the custom selectors in that order.
        // LegacyInfSelector narrows the display INF files first, then OneCoreInfSelector, then
        // UnifiedInfSelector, each taking part only when its ConditionToRunSelector holds.
        // Reordering those three lines changes the order of narrowing.
        services.AddSingleton<IIdentifierFactory, IdentifierFactory>()
                .AddSingleton<IManufacturerDefiner, ManufacturerDefiner>()
                .AddSingleton<IStringToIdentifierConverter, StringToIdentifierConverter>();

        // Devices: the base loaders run for every device, then the loader of the device's setup class.
        services.AddSingleton<IDevicePropertyGetter, DevicePropertyGetter>()
                .AddSingleton<IDeviceDriverStoreLocator, DeviceDriverStoreLocator>()
                .AddSingleton<IGfxDeviceTypeDefiner, GfxDeviceTypeDefiner>()
                .AddSingleton<IBaseLoader, SimplePropertiesLoader>()
                .AddSingleton<IBaseLoader, DisplayNameLoader>()
                .AddSingleton<IBaseLoader, DeviceProblemCodeLoader>()
                .AddSingleton<IBaseLoader, HardwareIdsLoader>()
                .AddSingleton<IBaseLoader, DriverStoreLocationPathLoader>()
                .AddSingleton<IBaseDeviceLoader, BaseDeviceLoader>()
                .AddSingleton<IDisplayLoader, GfxHardwareIdsLoader>()
                .AddSingleton<IDisplayLoader, GfxCompatibleIdsLoader>()
                .AddSingleton<IDisplayLoader, GfxMatchingDeviceIdLoader>()
                .AddSingleton<IDisplayLoader, GfxWorkstationTypeLoader>()
                .AddSingleton<IDisplayLoader, GfxDeviceTypeLoader>()
                .AddSingleton<ILoader, DisplayDeviceLoader>()
                .AddSingleton<IDeviceFactory, DeviceFactory>()
                .AddSingleton<IDevicesCollector, DevicesCollector>()
                .AddSingleton<IDeviceDetailsPreparer, DeviceDetailsPreparer>();

        // Switches, console and log files, which the Logger is prepared with.
        services.AddSingleton<ICommandLineArgsCollector, CommandLineArgsCollector>()
                .AddSingleton<IArgsParserService, ArgsParserService>()
                .AddSingleton<IAppStartupTypeDefiner, AppStartupTypeDefiner>()
                .AddSingleton<IConsoleManager, ConsoleManager>()
                .AddSingleton<ILogFileLocator, LogFileLocator>();

        // INF files beside the installer and in the DriverStore.
        services.AddSingleton<IInfFileFactory, InfFileFactory>()
                .AddSingleton<IFileLocator, FileLocator>()
                .AddSingleton<IInstallerLocator, InstallerLocator>()
                .AddSingleton<IDriverStoreLocator, DriverStoreLocator>()
                .AddSingleton<IMupFileExistenceChecker, MupFileExistenceChecker>()
                .AddSingleton<IPathSecureLocationChecker, PathSecureLocationChecker>()
                .AddSingleton<IInfFileLogger, InfFileLogger>()
                .AddSingleton<IInstallerDriverCollector, InstallerDriverCollector>()
                .AddSingleton<IDriverStoreDriverCollector, DriverStoreDriverCollector>()
                .AddSingleton<IGfxDchPurposeDefiner, GfxDchPurposeDefiner>();

        // Devices paired with the INF files that support them.
        services.AddSingleton<IOperatingSystemInfValidator, OperatingSystemInfValidator>()
                .AddSingleton<IIdentifierInfValidator, IdentifierInfValidator>()
                .AddSingleton<ICompatibilityValidationManager, CompatibilityValidationManager>()
                .AddSingleton<IDriverStoreInfFileSelector, DriverStoreInfFileSelector>()
                .AddSingleton<ICustomSelector, LegacyInfSelector>()
                .AddSingleton<ICustomSelector, OneCoreInfSelector>()
                .AddSingleton<ICustomSelector, UnifiedInfSelector>()
                .AddSingleton<IDeviceInfFileMatcher, DeviceInfFileMatcher>()
                .AddSingleton<IDeviceBundleCollector, DeviceBundleCollector>();

        // Display modes: read, checked, coded and applied.
        services.AddSingleton<IDisplaySettingReader, DisplaySettingReader>()
                .AddSingleton<IDisplaySettingValidator, DisplaySettingValidator>()
                .AddSingleton<IDisplaySettingDecoder, DisplaySettingDecoder>()
                .AddSingleton<IDisplayResolutionSetter, DisplayResolutionSetter>();

        // Memory dumps, written beside the additional log file.
        services.AddSingleton<IDbhelpApi, DbghelpApi>()
                .AddSingleton<IMemoryDumpCollector, MemoryDumpCollector>();

        // System checks.
        services.AddSingleton<IBitlockerStatusChecker, BitlockerStatusChecker>()
                .AddSingleton<IProcessorClockChecker, ProcessorClockChecker>()
                .AddSingleton<IMediaPlayerExistenceChecker, MediaPlayerExistenceChecker>()
                .AddSingleton<ISystemDeterminer, SystemDeterminer>()
                .AddSingleton<ITestSigningChecker, TestSigningChecker>();

        // The installer's language.
        services.AddSingleton<ILanguageCollector, LanguageCollector>();

        // Returning the same collection lets further registrations chain onto it. Nothing is
        // validated here. With the plain BuildServiceProvider() the example uses, a type that
        // needs an unregistered interface fails only when it, or something depending on it, is
        // first resolved. Each BuildServiceProvider call on this collection creates its own
        // singletons, so two providers would read devices and INF files separately and would not
        // share their cached results.
        return services;
    }
}
