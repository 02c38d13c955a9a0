/*
 * Lists installed AppX packages, checks whether one exists by name, and launches one.
 * PrepareAppXToLaunch is meant to run before LaunchAppX, which itself takes no package name.
 */
using System.Collections.Generic;
using Installer.Core.Models;

namespace Installer.Core.Services.Collectors.AppsCollector.InstalledAppXPackageCollector;

public interface IAppXPackageCollector
{
    ICollection<AppXPackageInfo> InstalledAppXPackages { get; }

    bool PackageExist(string packageName);

    void LaunchAppX();

    /// <summary>
    /// Prepare AppX for the subsequent launch.
    /// </summary>
    /// <param name="packageName">The name of the package that should be prepared.</param>
    void PrepareAppXToLaunch(string packageName);
}
