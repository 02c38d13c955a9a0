using Installer.Core.Models.InfFileApiModels.Sections.Models.Identifiers.Factory;
using Installer.Core.Services.Collectors.DeviceCollector;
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
using Microsoft.Extensions.DependencyInjection;

namespace Installer.Core.Extensions;

/// <summary>
/// Joins the library's classes: a caller gets the collectors from the service provider with their parts in place.
/// </summary>
public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddInstallerCore(this IServiceCollection services)
    {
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

        return services;
    }
}
