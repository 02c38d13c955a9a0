/*
 * Decides whether a file path sits in an acceptable directory. It resolves the path to absolute
 * form and takes its containing directory. Anything under a fixed vendor subfolder of Program
 * Files is accepted outright. Other directories are rejected if they lie inside a folder from one
 * special-folder list (subfolders included) or equal a folder from a second list. Any exception
 * yields false.
 */
using Installer.Core.Utilities.Logging;
using Installer.Core.WindowsApi.Kernel32Api;
using System;
using System.Linq;

namespace Installer.Core.Services.Security.PathSecureLocationChecker;

public class PathSecureLocationChecker : IPathSecureLocationChecker
{
	private static string IntelProgramFilesLocation = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Intel");

	public bool IsSafeLocation(string path)
	{
		try
		{
			var directoryPath = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(path));
			// GetDirectoryName returns null for a root such as "C:\", so a file path naming a bare
			// root is refused.
			if (directoryPath == null) return false;

			// Appending a separator to both sides keeps prefix matching on folder boundaries:
			// "...\Intel\x" matches, but "...\IntelTools" does not.
			if ((directoryPath + System.IO.Path.DirectorySeparatorChar).StartsWith(IntelProgramFilesLocation + System.IO.Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase)) return true;

			// Special folders that resolve to an empty string on this machine are skipped instead
			// of being compared.
			return !Constants.UnsafeSpecialFoldersWithSubFolders.Any(f => Environment.GetFolderPath(f) is { Length: > 0 } folder && (directoryPath + System.IO.Path.DirectorySeparatorChar).StartsWith(folder + System.IO.Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
				   && !Constants.UnsafeSpecialFolders.Any(f => directoryPath.Equals(Environment.GetFolderPath(f), StringComparison.OrdinalIgnoreCase));
		}
		catch (Exception ex)
		{
			Logger.Exception(ex, "Something went while checking if path is in safe location.");
		}
		return false;
	}
}
