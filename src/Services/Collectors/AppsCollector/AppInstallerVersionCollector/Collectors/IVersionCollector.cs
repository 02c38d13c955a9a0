/*
 * A version reader that first says whether it handles a file, then reads that file's version.
 */
using System;
using Installer.Core.Models.Enums;

namespace Installer.Core.Services.Collectors.AppsCollector.AppInstallerVersionCollector.Collectors;

public interface IVersionCollector
{
    bool DoesCollectorSupportFile(string filePath);

    Version Collect(string filePath);
}
