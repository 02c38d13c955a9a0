using Installer.Core.Utilities.Logging;

namespace Installer.Core.Services.Locators.DriverStoreLocator;

public class DriverStoreLocator : IDriverStoreLocator
{
    private const string SystemDriveVariableName = "SystemDrive";

    public DirectoryInfo LocateDriverStoreDirectory()
    {
        try
        {
            var systemDrive = Environment.GetEnvironmentVariable(SystemDriveVariableName) + Path.DirectorySeparatorChar;
            return new DirectoryInfo(Path.Combine(systemDrive, Constants.DriverStorePathWithoutSystemDirectory));
        }
        catch (Exception e)
        {
            Logger.Exception(e, "Something went wrong while locating the DriverStore directory");
        }

        return null;
    }
}
