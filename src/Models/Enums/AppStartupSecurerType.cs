/*
 * Two kinds of startup securer, with AppInstance as the zero default.
 */
namespace Installer.Core.Models.Enums;

public enum AppStartupSecurerType
{
    AppInstance = 0,
    AppLocation,
}
