using Installer.Core.Services.Locators.FileLocator;
using Installer.Core.Services.Locators.InstallerLocator;
using Installer.Core.Utilities.Logging;

namespace Installer.Core.Services.MupHelpers.MupFileExistenceChecker;

public class MupFileExistenceChecker : IMupFileExistenceChecker
{
    private readonly IInstallerLocator _installerLocator;
    private readonly IFileLocator _fileLocator;

    public MupFileExistenceChecker(IInstallerLocator installerLocator, IFileLocator fileLocator)
    {
        _installerLocator = installerLocator;
        _fileLocator = fileLocator;
    }

    public bool MupFileExists
    {
        get
        {
            try
            {
                var installerDirectory = _installerLocator.LocateDriverPackageDirectory();
                return installerDirectory is not null
                       && _fileLocator.GetFiles(installerDirectory.FullName, Constants.MupFileName, Constants.InstallerDirectoriesSearchDepthInMupMode).Count > 0;
            }
            catch (Exception e)
            {
                Logger.Exception(e, "Something went wrong while checking whether the MUP file exists");
            }

            return false;
        }
    }
}
