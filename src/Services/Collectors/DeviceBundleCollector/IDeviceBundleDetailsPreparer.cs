/*
 * Formats device bundles and a header into one detailed piece of text.
 */
using System.Collections.Generic;
using Installer.Core.Models;

namespace Installer.Core.Services.Collectors.DeviceBundleCollector;

public interface IDeviceBundleDetailsPreparer
{
    string PrepareDetailedInfoAboutDeviceBundles(IEnumerable<DeviceDataBundle> deviceBundles, string header);
}
