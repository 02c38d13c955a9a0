namespace Installer.Core.Models;

/// <summary>
/// An installed AppX package as IAppXPackageCollector looks it up.
/// </summary>
public class AppXPackageInfo
{
    public string PackageName { get; set; }
}
