/*
 * Formats a set of devices as a text block for the log. The block starts on a new line and holds
 * the header and then an opening brace. Each device's display name, version, instance path and
 * manufacturer follow inside its own braces. Any failure is logged and yields an empty string.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Installer.Core.Services.Readers.DevicesReader.DeviceModels;
using Installer.Core.Utilities.Logging;

namespace Installer.Core.Services.Collectors.DeviceCollector
{
    public class DeviceDetailsPreparer : IDeviceDetailsPreparer
    {
        public string PrepareDetailedInfoAboutDevices(IEnumerable<IDevice> devices, string header)
        {
            try
            {
                // The throw is caught by the handler below, so a null input logs an exception and
                // returns an empty string rather than propagating.
                if (devices is null)
                {
                    throw new ArgumentNullException(nameof(devices));
                }

                StringBuilder builder = new StringBuilder();
                builder.AppendLine();
                builder.Append(header);
                builder.Append('{');

                // The sequence is enumerated here and again by GroupBy, so a lazily evaluated
                // input runs twice. With no items the result is the header followed by "{  EMPTY",
                // a line break and "}".
                bool areDevicesEmpty = !devices.Any();
                if (areDevicesEmpty)
                {
                    builder.AppendLine("  EMPTY");
                }

                // GroupBy places devices of the same ClassGuid next to each other, with classes in
                // order of first appearance. For example, classes A, B, A come out as A, A, B.
                // Null devices fall into a null-key group and are skipped just below.
                foreach (var device in devices.GroupBy(c => c?.ClassGuid).SelectMany(c => c))
                {
                    if (device is null)
                    {
                        continue;
                    }

                    builder.AppendLine();
                    builder.Append("  {");
                    builder.AppendLine();
                    // Each missing property prints as the literal NULL, so every device always
                    // produces four lines.
                    builder.AppendLine(CultureInfo.InvariantCulture, $"    Device detected: {device.DisplayName ?? "NULL"}");
                    builder.AppendLine(CultureInfo.InvariantCulture, $"    Version: {device.Version ?? "NULL"}");
                    builder.AppendLine(CultureInfo.InvariantCulture, $"    Device Instance Path: {device.DeviceInstancePath ?? "NULL"}");
                    builder.AppendLine(CultureInfo.InvariantCulture, $"    Device manufacturer: {device.Manufacturer ?? "NULL"}");
                    builder.Append("  }");
                }

                builder.Append('}');
                return builder.ToString();
            }
            catch (Exception e)
            {
                Logger.Exception(e, "Something went wrong while preparing detailed info about devices.");
            }

            return string.Empty;
        }
    }
}
