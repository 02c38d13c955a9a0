/*
 * Carries an operation's outcome, the message logged for it and its reboot type.
 */
using Installer.Core.Models.Enums;

namespace Installer.Core.Models.Results;

public class GeneralResult : IOperationResult
{
    public OperationResult OperationResult { get; set; }

    public string ResultLogMessage { get; set; }

    public RebootType Reboot { get; set; }
}
