/*
 * Creates operation result objects. General results carry the outcome, reboot type and log
 * message. Driver results also carry an optional Win32Exception. Defaults are success, no reboot
 * and an empty message.
 */
using Installer.Core.Models.Enums;
using Installer.Core.Models.Results;
using System.ComponentModel;

namespace Installer.Core.Utilities;

public static class ResultHelpers
{
    /// <summary>
    /// Expression-bodied, so each read builds a new instance, and changes to one result never
    /// affect another.
    /// </summary>
    public static GeneralResult GeneralSuccessfulResult => GetGeneralResult(OperationResult.Success, RebootType.NoReboot, Constants.SuccessfulOperationMsg);
    /// <summary>
    /// A successful driver result carries no Win32 error.
    /// </summary>
    public static DriverResult DriverSuccessfulResult => GetDriverResult(OperationResult.Success, RebootType.NoReboot, null, Constants.SuccessfulOperationMsg);

    public static DriverResult GetDriverResult(OperationResult operationResult= OperationResult.Success, RebootType reboot = RebootType.NoReboot, Win32Exception?
        winApiReturnCode = null, string resultMessage = "")
    { 
        return new()
        { 
            OperationResult = operationResult,
            Reboot = reboot,
            WinApiReturnCode = winApiReturnCode,
            ResultLogMessage = resultMessage,
        };
    }

    public static GeneralResult GetGeneralResult(OperationResult operationResult = OperationResult.Success, RebootType reboot = RebootType.NoReboot, string resultMessage = "")
    {
        return new()
        {
            OperationResult = operationResult,
            Reboot = reboot,
            ResultLogMessage = resultMessage,
        };
    }
}
