/*
 * Finds the INF files in the driver store directory, parses them through the INF factory and keeps
 * only those marked as Intel manufacturer. It logs their paths and caches the list in
 * IntelInfFiles until Reset restarts it. Any failure, including a failure to locate the store, is
 * logged and yields an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Installer.Core.Models;
using Installer.Core.Services.Collectors.DriverCollector.Helpers;
using Installer.Core.Services.Locators.DriverStoreLocator;
using Installer.Core.Services.Locators.FileLocator;
using Installer.Core.Services.Readers.InfFilesReader;
using Installer.Core.Services.Readers.InfFilesReader.InfFileModels;
using Installer.Core.Utilities.Logging;

namespace Installer.Core.Services.Collectors.DriverCollector
{
    public class DriverStoreDriverCollector : IDriverStoreDriverCollector
    {
        /// <summary>
        /// Depth passed to the file locator when it searches the driver store for *.inf files; its
        /// exact meaning is set by that locator.
        /// </summary>
        private const int DriverStoreSearchingFolderDepth = 1;
        private readonly IDriverStoreLocator _driverStoreLocator;
        private readonly IFileLocator _fileLocator;
        private readonly IInfFileFactory _infFileFactory;
        private readonly IInfFileLogger _infFileLogger;

        public DriverStoreDriverCollector(IDriverStoreLocator driverStoreLocator, IFileLocator fileLocator, IInfFileFactory infFileFactory, IInfFileLogger infFileLogger)
        {
            _driverStoreLocator = driverStoreLocator;
            _fileLocator = fileLocator;
            _infFileFactory = infFileFactory;
            _infFileLogger = infFileLogger;
            // Lazy: the driver store is not searched until IntelInfFiles is first awaited.
            IntelInfFiles = new AsyncLazy<ICollection<IInfFile>>(GetIntelInfFilesAsync);
        }

        public AsyncLazy<ICollection<IInfFile>> IntelInfFiles { get; }

        public void Reset() => IntelInfFiles.Restart();

        private async Task<ICollection<IInfFile>> GetIntelInfFilesAsync()
        {
            try
            {
                var driverStoreDirectory = _driverStoreLocator.LocateDriverStoreDirectory();
                // The file search is blocking, so it runs on a thread-pool thread to avoid
                // blocking the awaiting caller.
                var infPaths = await Task.Run(() => _fileLocator.GetFiles(driverStoreDirectory.FullName, "*.inf", DriverStoreSearchingFolderDepth))
                                         .ConfigureAwait(false);

                // Every INF found is parsed first, and the Intel filter is applied afterwards to
                // the parsed models.
                var infFiles = (await _infFileFactory.CreateInfFilesFromPathsAsync(infPaths)
                                                     .ConfigureAwait(false)).Where(i => i.IsIntelManufacturer)
                                                                           .ToList();

                // Only the filtered Intel files are logged, under this header.
                _infFileLogger.Log("Intel INF files in DriverStore:", infFiles);
                return infFiles;
            }
            catch (Exception e)
            {
                Logger.Exception(e, "Something went wrong while searching for Intel INF files in DriverStore.");
            }

            return new List<IInfFile>();
        }
    }
}
