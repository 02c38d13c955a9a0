/*
 * Collects the INF files shipped with the installer and caches them in InstallerInfFiles. It
 * locates the driver package directory and searches it for *.inf, deeper when a MUP file exists.
 * It drops every path that fails the secure-location check and parses the rest through the INF
 * factory. All parsed files are logged and returned with no manufacturer filter. The class has no
 * Reset, so the cache is refreshed only if something else restarts the public lazy value.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Installer.Core.Models;
using Installer.Core.Services.Collectors.DriverCollector.Helpers;
using Installer.Core.Services.Locators.FileLocator;
using Installer.Core.Services.Locators.InstallerLocator;
using Installer.Core.Services.MupHelpers.MupFileExistenceChecker;
using Installer.Core.Services.Readers.InfFilesReader;
using Installer.Core.Services.Readers.InfFilesReader.InfFileModels;
using Installer.Core.Services.Security.PathSecureLocationChecker;
using Installer.Core.Utilities.Logging;

namespace Installer.Core.Services.Collectors.DriverCollector.InstallerDriverCollector
{
    public class InstallerDriverCollector : IInstallerDriverCollector
    {
        private readonly IInfFileLogger _infFileLogger;
        private readonly IPathSecureLocationChecker _pathSecureLocationChecker;
        private readonly IInfFileFactory _infFileFactory;
        private readonly IFileLocator _fileLocator;
        private readonly IInstallerLocator _installerLocator;
        private readonly IMupFileExistenceChecker _mupFileExistenceChecker;

        public InstallerDriverCollector(
            IInfFileLogger infFileLogger,
            IPathSecureLocationChecker pathSecureLocationChecker,
            IInfFileFactory infFileFactory,
            IFileLocator fileLocator,
            IInstallerLocator installerLocator,
            IMupFileExistenceChecker mupFileExistenceChecker)
        {
            _infFileLogger = infFileLogger;
            _pathSecureLocationChecker = pathSecureLocationChecker;
            _infFileFactory = infFileFactory;
            _fileLocator = fileLocator;
            _installerLocator = installerLocator;
            _mupFileExistenceChecker = mupFileExistenceChecker;
            // Lazy: no directory search happens until InstallerInfFiles is first awaited.
            InstallerInfFiles = new AsyncLazy<ICollection<IInfFile>>(GetInstallerInfFilesAsync);
        }

        public AsyncLazy<ICollection<IInfFile>> InstallerInfFiles { get; }

        private async Task<ICollection<IInfFile>> GetInstallerInfFilesAsync()
        {
            try
            {
                // The helper returns FileInfo objects; only their full paths are passed on to the
                // factory.
                var infFilesPaths = (from f in await GetInstallerDirectoryInfFilePathsAsync().ConfigureAwait(false) select f.FullName).ToList();
                var infFiles = await _infFileFactory.CreateInfFilesFromPathsAsync(infFilesPaths)
                                                    .ConfigureAwait(false);
                // Every parsed file is logged under this header, whatever its manufacturer.
                _infFileLogger.Log("INF files in installer location:", infFiles);

                return infFiles;
            }
            catch (Exception e)
            {
                Logger.Exception(e, "Something went wrong while searching for installer INF files.");
            }

            return new List<IInfFile>();
        }

        /// <summary>
        /// Returns the INF files under the driver package directory that pass the secure-location
        /// check, or an empty list when none are found or any step fails.
        /// </summary>
        private async Task<ICollection<FileInfo>> GetInstallerDirectoryInfFilePathsAsync()
        {
            try
            {
                var rootDirectory = _installerLocator.LocateDriverPackageDirectory();
                if (rootDirectory is null)
                {
                    // Caught just below, so a missing directory is logged as an exception and
                    // yields an empty list.
                    throw new InvalidOperationException("Directory of the installer is NULL.");
                }

                // The search depth depends on whether the MUP file exists; both depths come from
                // Constants.
                int searchDepth = _mupFileExistenceChecker.MupFileExists ? Constants.InstallerDirectoriesSearchDepthInMupMode : Constants.InstallerDirectorySearchDepth;
                // The search runs on a thread-pool thread, and the security filter is applied
                // afterwards to each path it returned.
                List<string> foundInfFiles = (from p in await Task.Run(() => _fileLocator.GetFiles(rootDirectory.FullName, "*.inf", searchDepth))
                                                                  .ConfigureAwait(false)
                                              where _pathSecureLocationChecker.IsSafeLocation(p)
                                              select p).ToList();

                if (foundInfFiles.Count == 0)
                {
                    // An empty result, including the case where every file was rejected as unsafe,
                    // is only a warning and not a failure.
                    Logger.Warning("The specified directory does not have any INF files. Directory root = \"" + rootDirectory.FullName + "\".");
                    return new List<FileInfo>();
                }

                return (from path in foundInfFiles select new FileInfo(path)).ToList();
            }
            catch (Exception e)
            {
                Logger.Exception(e, "Something went wrong while searching paths of the INF files in Installer directory.");
            }

            return new List<FileInfo>();
        }
    }
}
