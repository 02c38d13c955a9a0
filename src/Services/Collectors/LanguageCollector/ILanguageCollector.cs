/*
 * Exposes the default, environment and supported cultures read-only, and the installer culture as
 * settable.
 */
using System.Globalization;

namespace Installer.Core.Services.Collectors.LanguageCollector;

public interface ILanguageCollector
{
    CultureInfo DefaultCulture { get; }

    CultureInfo EnvironmentCulture { get; }

    ICollection<CultureInfo> SupportedCultures { get; }

    CultureInfo InstallerCulture { get; set; }
}
