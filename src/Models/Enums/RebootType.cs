/*
 * Whether a reboot is needed, and if so whether it comes at the end or before continuing.
 */
namespace Installer.Core.Models.Enums;

public enum RebootType
{
    NoReboot = 0,
    FinalReboot,
    BeforeContinuationReboot,
}
