/*
 * Reads a version from the installer file at the given path.
 */
using System;

namespace Installer.Core.Services.Collectors.AppsCollector.AppInstallerVersionCollector;

public interface IAppInstallerVersionCollector
{
    Version Collect(string filePath);
}
