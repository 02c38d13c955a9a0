using System.Globalization;
using System.Resources;

namespace Installer.Core.Resources.Languages;

/// <summary>
/// Strongly typed access to the strings of Lang.resx.
/// </summary>
public static class Lang
{
    private static ResourceManager _resourceManager;

    public static ResourceManager ResourceManager =>
        _resourceManager ??= new ResourceManager("Installer.Core.Resources.Languages.Lang", typeof(Lang).Assembly);

    public static CultureInfo Culture { get; set; }

    public static string User32Exception_UnableToProcessRequestMsg =>
        ResourceManager.GetString(nameof(User32Exception_UnableToProcessRequestMsg), Culture);
}
