/*
 * Choices a dialog asks about: forcing installation despite a problem, or cancelling it.
 */
namespace Installer.Core.Models.Enums;

public enum UniversalDialogType
{
    ForceInstallationWithoutDigitalSignature = 0,
    ForceInstallationWithOlderDriver,
    ForceInstallationWithTheSameDriver,
    CancelInstallation,
}
