/*
 * Copies single files, a folder's contents, or a folder together with its contents, under one of
 * three overwrite rules. Each public folder method assigns a fresh static list, the recursive
 * helpers append to it, and that list is returned. Errors during folder copies are logged, not
 * thrown, so a partial copy returns only what was recorded before the failure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Installer.Core.Utilities.Logging;

namespace Installer.Core.Extensions;

public static class FileOperationsExtensions
{
    public enum CopyOption
    {
        // the default - creates the destination folder and copies the file if it doesn't exist. Doesn't overwrite if exists.
        CopyIfDoesntExist, 

        // the "overwrite" option - creates the destination folder and overwrites if the file exists.
        Overwrite,

        // the third options copies the file only if newer.
        CopyOnlyIfNewer
    }

    /// <summary>
    /// Shared across all calls. It is replaced, not cleared, at the start of each public folder
    /// copy, so a list already returned to a caller keeps its contents.
    /// </summary>
    private static List<FileSystemInfo> _copiedResources = new List<FileSystemInfo>();

    public static ICollection<FileSystemInfo> CopyContentOfDirectoryTo(this DirectoryInfo sourceDirectoryInfo, DirectoryInfo targetDirectoryInfo, CopyOption copyOptions = CopyOption.Overwrite)
    {
        // The reset happens before the null checks, so even a call that throws leaves a new empty
        // list here.
        _copiedResources = new List<FileSystemInfo>();
        if (sourceDirectoryInfo == null)
        {
            throw new ArgumentNullException(nameof(sourceDirectoryInfo));
        }
        if (targetDirectoryInfo == null)
        {
            throw new ArgumentNullException(nameof(targetDirectoryInfo));
        }

        try
        {
            // Any failure below is logged and swallowed, and the caller gets whatever was recorded
            // before the exception.
            CreateDirectoryIfDoesntExist(targetDirectoryInfo);

            var copiedFiles = CopyFiles(sourceDirectoryInfo, targetDirectoryInfo, copyOptions);
            // The top-level files are recorded here, and CopyDirectory records the DirectoryInfo
            // of each subfolder it copies and the files copied into it.
            _copiedResources.AddRange(copiedFiles);
            foreach (DirectoryInfo dirInfo in sourceDirectoryInfo.GetDirectories())
            {
                CopyDirectory(dirInfo, targetDirectoryInfo, copyOptions);
            }
        }
        catch (Exception e)
        {
            Logger.Exception(e);
        }

        return _copiedResources;
    }

    /// <summary>
    /// Unlike CopyContentOfDirectoryTo, this recreates the source folder itself under the target:
    /// C:\a copied to D:\b gives D:\b\a. Null arguments throw from CopyDirectory.
    /// </summary>
    public static ICollection<FileSystemInfo> CopyDirectoryWithContentTo(this DirectoryInfo sourceDirectoryInfo, DirectoryInfo targetDirectoryInfo, CopyOption copyOptions = CopyOption.Overwrite)
    {
        _copiedResources = new List<FileSystemInfo>();
        CopyDirectory(sourceDirectoryInfo, targetDirectoryInfo, copyOptions);
        return _copiedResources;
    }

    /// <summary>
    /// Returns true for every defined option, even when the rule skips the copy, and false only for
    /// an undefined enum value.
    /// </summary>
    public static bool CopyTo(this FileInfo sourceFile, FileInfo destinationFile, CopyOption copyOptions = CopyOption.Overwrite)
    {
        if (sourceFile == null)
        {
            throw new ArgumentNullException(nameof(sourceFile));
        }
        if (destinationFile == null)
        {
            throw new ArgumentNullException(nameof(destinationFile));
        }

        switch (copyOptions)
        {
            case CopyOption.Overwrite:
                CreateDestinationFolderIfDoesntExist(destinationFile);
                sourceFile.CopyTo(destinationFile.FullName, true);
                return true;
            case CopyOption.CopyIfDoesntExist:
                if (!destinationFile.Exists)
                {
                    CreateDestinationFolderIfDoesntExist(destinationFile);
                    sourceFile.CopyTo(destinationFile.FullName);
                }
                return true;
            case CopyOption.CopyOnlyIfNewer:
                // Newer means a strictly later LastWriteTime, so equal stamps skip the copy. The
                // overwrite flag is needed because the destination may already exist.
                if (!destinationFile.Exists || SourceFileIsNewerThanDestinationFile(sourceFile, destinationFile))
                {
                    CreateDestinationFolderIfDoesntExist(destinationFile);
                    sourceFile.CopyTo(destinationFile.FullName, true);
                }
                return true;
            default:
                return false;
        }
    }

    private static void CreateDestinationFolderIfDoesntExist(FileInfo destinationFile)
    {
        DirectoryInfo dir = destinationFile.Directory;
        if (dir != null && !dir.Exists)
        {
            dir.Create();
        }
    }

    /// <summary>
    /// Creates target\sourceName, records it, copies and records its files, then recurses into each subfolder
    /// with the new folder as the target.
    /// </summary>
    private static void CopyDirectory(this DirectoryInfo sourceDirectoryInfo, DirectoryInfo targetDirectoryInfo, CopyOption copyOptions)
    {
        if (sourceDirectoryInfo == null)
        {
            throw new ArgumentNullException(nameof(sourceDirectoryInfo));
        }

        if (targetDirectoryInfo == null)
        {
            throw new ArgumentNullException(nameof(targetDirectoryInfo));
        }

        // Each level has its own try, so a failure in one subfolder is logged and that subfolder's
        // siblings are still copied.
        try
        {
            DirectoryInfo newDir = new DirectoryInfo(Path.Combine(targetDirectoryInfo.FullName, sourceDirectoryInfo.Name));
            CreateDirectoryIfDoesntExist(newDir);
            _copiedResources.Add(newDir);

            _copiedResources.AddRange(CopyFiles(sourceDirectoryInfo, newDir, copyOptions));
            foreach (DirectoryInfo dirInfo in sourceDirectoryInfo.GetDirectories())
            {
                CopyDirectory(dirInfo, newDir, copyOptions);
            }
        }
        catch (Exception e)
        {
            Logger.Exception(e);
        }
    }

    /// <summary>
    /// Copies the files of one folder only. The first failing file is logged and ends the loop,
    /// which returns the files copied so far.
    /// </summary>
    private static ICollection<FileInfo> CopyFiles(DirectoryInfo sourceDirectoryInfo, DirectoryInfo targetDirectoryInfo, CopyOption copyOptions)
    {
        ICollection<FileInfo> copiedFiles = new List<FileInfo>();
        foreach (FileInfo file in sourceDirectoryInfo.GetFiles())
        {
            string destinationFilePath = Path.Combine(targetDirectoryInfo.FullName, file.Name);

            try
            {
                FileInfo destinationFile = new FileInfo(destinationFilePath);
                if (file.CopyTo(destinationFile, copyOptions))
                {
                    // Refresh reloads the destination's attributes, so the returned FileInfo
                    // reflects the copied file rather than the state cached before it existed.
                    destinationFile.Refresh();
                    copiedFiles.Add(destinationFile);
                }
            }
            catch (Exception e)
            {
                Logger.Exception(e);
                return copiedFiles;
            }
        }

        return copiedFiles;
    }

    private static void CreateDirectoryIfDoesntExist(DirectoryInfo targetDirectoryInfo)
    {
        if (!Directory.Exists(targetDirectoryInfo.FullName))
        {
            Directory.CreateDirectory(targetDirectoryInfo.FullName);
        }
    }

    private static bool SourceFileIsNewerThanDestinationFile(FileSystemInfo sourceFile, FileSystemInfo destinationFile)
    {
        return destinationFile.LastWriteTime < sourceFile.LastWriteTime;
    }
}
