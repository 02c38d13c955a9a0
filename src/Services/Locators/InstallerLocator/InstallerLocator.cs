using Installer.Core.Utilities.Logging;

namespace Installer.Core.Services.Locators.InstallerLocator;

public class InstallerLocator : IInstallerLocator
{
    public DirectoryInfo LocateDriverPackageDirectory()
    {
        try
        {
            return new DirectoryInfo(AppContext.BaseDirectory);
        }
        catch (Exception e)
        {
            Logger.Exception(e, "Something went wrong while locating the installer directory");
        }

        return null;
    }
}
