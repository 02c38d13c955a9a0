using System.ComponentModel;

namespace Installer.Core.Models.Results;

/// <summary>
/// The result of a driver operation, with the Windows API error that it ended with, if any.
/// </summary>
public class DriverResult : GeneralResult
{
    public Win32Exception? WinApiReturnCode { get; set; }
}
