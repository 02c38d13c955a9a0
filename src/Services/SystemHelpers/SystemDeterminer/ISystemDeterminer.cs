/*
 * Contract that tells whether the running system is any Windows Server edition.
 */
namespace Installer.Core.Services.SystemHelpers.SystemDeterminer;

public interface ISystemDeterminer
{
    bool IsAnyWindowsServer();
}
