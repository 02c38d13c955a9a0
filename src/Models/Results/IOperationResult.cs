/*
 * Outcome of an operation, with its log message and the kind of reboot it requires.
 */
using Installer.Core.Models.Enums;

namespace Installer.Core.Models.Results;

public interface IOperationResult
{
    OperationResult OperationResult { get; set; }

    string ResultLogMessage { get; set; }

    RebootType Reboot { get; set; }
}
