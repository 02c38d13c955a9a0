namespace Installer.Core.Services.Locators.InstallerLocator;

public interface IInstallerLocator
{
    DirectoryInfo LocateDriverPackageDirectory();
}
