namespace Installer.Core.Services.Locators.FileLocator;

public interface IFileLocator
{
    /// <summary>
    /// The files under the root that match the pattern, down to the given depth of subfolders (0: the root's own files only).
    /// </summary>
    ICollection<string> GetFiles(string rootDirectory, string searchPattern, int depth);
}
