namespace Installer.Core.Services.Locators.DriverStoreLocator;

public interface IDriverStoreLocator
{
    DirectoryInfo LocateDriverStoreDirectory();
}
