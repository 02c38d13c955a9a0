/*
 * Gives local time as yyyy-MM-dd HH:mm:ss, 24-hour, identical in every culture.
 */
using System.Globalization;

namespace Installer.Core.Helpers;

public static class GeneralHelpers
{
    public static string GetCurrentDateTime() => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
}
