namespace Installer.Core.Models;

/// <summary>
/// An installed application as IInstalledAppsCollector looks it up.
/// </summary>
public class InstalledAppInfo
{
    public string DisplayName { get; set; }

    public string UpgradeCode { get; set; }
}
