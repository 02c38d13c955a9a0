namespace Installer.Core.Services.Locators.LogFileLocator;

public interface ILogFileLocator
{
    string DefaultLogFileDirectory { get; }

    string DefaultLogFilePath { get; }

    string AdditionalLogFilePath { get; set; }
}
