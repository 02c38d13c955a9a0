/*
 * Contract that reports whether test signing is enabled, as a nullable bool.
 */
namespace Installer.Core.Services.SystemHelpers.TestSigningChecker;

public interface ITestSigningChecker
{
    bool? IsTestSigningEnabled();
}
