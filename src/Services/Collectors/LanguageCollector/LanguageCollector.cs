/*
 * Chooses the installer's UI culture. It holds a fixed set of supported culture names and builds
 * CultureInfo objects from them on first use. It picks the current UI culture when that is
 * supported, and falls back to en-US otherwise. The choice is cached after the first read, and a
 * setter can override it.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Installer.Core.Services.Collectors.LanguageCollector
{
    public class LanguageCollector : ILanguageCollector
    {
        /// <summary>
        /// Each access creates a new en-US instance, built without the user's overrides to regional
        /// settings.
        /// </summary>
        public CultureInfo DefaultCulture => new CultureInfo("en-US", false);

        public CultureInfo EnvironmentCulture => CultureInfo.CurrentUICulture;

        public ICollection<CultureInfo> SupportedCultures
        {
            get
            {
                // An empty list means the cache has not been built yet. It is built once on first
                // access, and later changes to SupportedCulturesNames are not reflected.
                if (!_supportedCultures.Any())
                {
                    _supportedCultures = SupportedCulturesNames.Select(c => new CultureInfo(c)).ToList();
                }

                return _supportedCultures;
            }
        }

        private ICollection<CultureInfo> _supportedCultures = new List<CultureInfo>();
        /// <summary>
        /// A public mutable field: it can be edited, but only before the first SupportedCultures
        /// read builds the cache from it.
        /// </summary>
        public HashSet<string> SupportedCulturesNames = new HashSet<string>(
        [
            "ar-SA",
            "cs-CZ",
            "da-DK",
            "de-DE",
            "el-GR",
            "en-US",
            "es-ES",
            "fi-FI",
            "fr-FR",
            "he-IL",
            "hr-HR",
            "hu-HU",
            "it-IT",
            "ja-JP",
            "ko-KR",
            "nb-NO",
            "nl-NL",
            "pl-PL",
            "pt-BR",
            "pt-PT",
            "qps-Ploc",
            "ro-RO",
            "ru-RU",
            "sk-SK",
            "sl-SI",
            "sv-SE",
            "th-TH",
            "tr-TR",
            "uk-UA",
            "zh-CN",
            "zh-TW"
        ]);

        private CultureInfo? _installerCulture;

        public CultureInfo InstallerCulture
        {
            get
            {
                if (_installerCulture is null)
                {
                    // The match is by culture equality, so regional variants must be listed
                    // exactly. For example, a UI culture of en-GB has no entry and falls back to
                    // en-US.
                    _installerCulture = SupportedCultures.Contains(EnvironmentCulture) ? EnvironmentCulture : DefaultCulture;
                }

                return _installerCulture;
            }
            // Assigning null clears the override, so the next get recomputes the culture from the
            // environment.
            set => _installerCulture = value;
        }
    }
}
