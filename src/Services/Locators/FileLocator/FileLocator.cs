using Installer.Core.Utilities.Logging;

namespace Installer.Core.Services.Locators.FileLocator;

public class FileLocator : IFileLocator
{
    public ICollection<string> GetFiles(string rootDirectory, string searchPattern, int depth)
    {
        try
        {
            if (Directory.Exists(rootDirectory))
            {
                var options = new EnumerationOptions { RecurseSubdirectories = true, MaxRecursionDepth = depth, MatchCasing = MatchCasing.CaseInsensitive };
                return Directory.EnumerateFiles(rootDirectory, searchPattern, options).ToList();
            }
        }
        catch (Exception e)
        {
            Logger.Exception(e, $"Something went wrong while searching for \"{searchPattern}\" files in \"{rootDirectory}\"");
        }

        return new List<string>();
    }
}
