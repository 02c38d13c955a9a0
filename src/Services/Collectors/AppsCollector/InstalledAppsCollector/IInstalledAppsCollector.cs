/*
 * Lists installed applications and looks them up by display name or upgrade code, where a lookup
 * can return several matches.
 */
using System.Collections.Generic;
using Installer.Core.Models;

namespace Installer.Core.Services.Collectors.AppsCollector.InstalledAppsCollector;

public interface IInstalledAppsCollector
{
    IEnumerable<InstalledAppInfo> CollectInstalledApps();

    ICollection<InstalledAppInfo> FindAppByDisplayName(string displayName);

    ICollection<InstalledAppInfo> FindAppByUpgradeCode(string upgradeCode);
}
