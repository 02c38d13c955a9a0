namespace Installer.Core.Services.Locators.FileLocator;

public interface IFileLocator
{
    /// <summary>
    /// The files under the root that match the pattern, down to the given folder depth (1: the root's own files).
    /// </summary>
    ICollection<string> GetFiles(string rootDirectory, string searchPattern, int depth);
}
