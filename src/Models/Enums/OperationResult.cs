/*
 * Outcome of an operation: success, a failure that can be continued past, or a fatal failure.
 */
namespace Installer.Core.Models.Enums;

public enum OperationResult
{
    Success = 0,
    FailureButContinue,
    FatalFailure,
}
