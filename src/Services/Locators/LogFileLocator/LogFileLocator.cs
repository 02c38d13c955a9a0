using System;
using System.IO;

namespace Installer.Core.Services.Locators.LogFileLocator;

/// <summary>
/// The default log folder lies under the ProgramData folder; the additional log path is set by the caller.
/// </summary>
public class LogFileLocator : ILogFileLocator
{
    private const string ProgramDataVariableName = "ProgramData";

    public string DefaultLogFileDirectory => Path.Combine(Environment.GetEnvironmentVariable(ProgramDataVariableName) ?? string.Empty, Constants.DefaultLogFileDirectorySubPath);

    public string DefaultLogFilePath => Path.Combine(DefaultLogFileDirectory, Constants.DefaultLogFileName);

    public string AdditionalLogFilePath { get; set; }
}
