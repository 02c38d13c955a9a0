/*
 * Reads a version from a general file at the given path.
 */
using System;
using Installer.Core.Models.Enums;

namespace Installer.Core.Services.Collectors.AppsCollector.AppInstallerVersionCollector.Collectors;

public interface IGeneralFileVersionCollector
{
    Version Collect(string filePath);
}
