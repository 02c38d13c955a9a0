/*
 * Contract that gives a yes-or-no verdict on a path's location.
 */
namespace Installer.Core.Services.Security.PathSecureLocationChecker;

public interface IPathSecureLocationChecker
{
	bool IsSafeLocation(string path);
}
