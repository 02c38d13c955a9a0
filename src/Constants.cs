/*
 * Gathers the fixed values shared by the installer and uninstaller: registry subpaths and format
 * templates, relative resource and target subdirectories, log and dump file names, the setup
 * (.inf) file names it recognizes, and the special folders it treats as protected. Members written
 * with => are expression-bodied properties, so every read builds a fresh value; each array, list
 * or set property therefore hands its caller a new instance, and changing that instance never
 * affects another caller. The const members, by contrast, are compiled into the code that reads
 * them. Nothing here holds state or needs any call order.
 */
using System;
using System.Collections.Generic;

namespace Installer.Core
{
    /// <summary>
    /// Class contains all global constants used throughout this code
    /// </summary>
    public static class Constants
    {
        // registry keys
        public const string OSTypeSubPath = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";

        /// <summary>
        /// Each template holds one {0} slot that string.Format fills before use; the Enum template
        /// ends in the Device Parameters subkey of the entry that the slot names.
        /// </summary>
        public static string HkrControlSubPathTemplate => @"SYSTEM\CurrentControlSet\Control\Class\{0}";
        public static string HkrEnumSubPathTemplate => @"SYSTEM\CurrentControlSet\Enum\{0}\Device Parameters";
        /// <summary>
        /// These relative paths have no leading separator, so Path.Combine joins them under
        /// whatever base directory the caller supplies.
        /// </summary>
        public const string InstallerSourceShaderBinariesSubDirectory = @"Resources\PrebuiltShaderBinaries";
        public const string InstallerTargetShaderBinariesSubDirectory = @"Intel\PrebuiltShaderBinaries";
        public const string ShaderCacheBinariesKeyName = "PrebuiltShaderBinaryDirPath";

        public static string InstallerExtrasResourcesSourceSubDirectory => @"Resources\Extras\";
        /// <summary>
        /// The path lacks a drive root and ends with a separator, so a caller must put a drive in
        /// front, and a file name can be appended directly.
        /// </summary>
        public static string DriverStorePathWithoutSystemDirectory => @"Windows\System32\DriverStore\FileRepository\";
        public static string TargetOsVersionSeparator => ".";
        public static string NTBasedSystem => "NT";   
        public const int InstallerDirectorySearchDepth = 4; // currently used thrice:
        //1.- Installer.exe path: e.g. DITA/installer/Resources/ExternalTools/Installer/Installer.exe
        //2.- installation path: e.g. DITA/installer/Resources/INF/DriverPackages.
        //3.- MUP files under: e.g. DITA/installer/Resources/MUPs/mup.xml
        public static string MupFileName => "mup.xml";
        /// <summary>
        /// The $@ prefix has no placeholders to fill, so the value is simply the verbatim text
        /// 0\Drivers, relative to a MUP package folder.
        /// </summary>
        public static string MupPackageDriverSubDirectory => $@"0\Drivers";
        public static string InfFileExtension => ".inf";
        public static string MsiExtension => ".msi";

        public static string DefaultLogFileDirectorySubPath => @"Intel\GFXInstaller";
        public static string DefaultLogFileName => "IntelGFX.log";
        /// <summary>
        /// Takes two format arguments, so string.Format with one argument would throw a
        /// FormatException.
        /// </summary>
        public static string DefaultDumpFileNameTemplate => "IntelGFX_MemoryDump_{0}_{1}.dmp";
        public static int DefaultLogExpirationTimeInDays => 2;
        
        // Uninstaller Constants
        public static string UninstallAppRegKey => @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
        /// <summary>
        /// Wow6432Node is the registry view that 32-bit programs see on 64-bit Windows, so
        /// uninstall entries can sit under either this key or UninstallAppRegKey.
        /// </summary>
        public static string Win64UninstallAppRegKey => @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall";
        
        /// <summary>
        /// Several spellings are kept so that a manufacturer comparison can match any of them.
        /// </summary>
        public static string[] IntelManufacturerNames => new[] { "Intel", "Intel Corporation", "Intel(R) Corporation" };
        /// <summary>
        /// Written in the VEN_xxxx form in which PCI hardware IDs carry the vendor.
        /// </summary>
        public static string IntelManufacturerId => "VEN_8086";

        public static string[] AudioDriverInfFileNames => new[] { "IntcDAud.inf", "MSHdaDac.inf" };


        public const string EventLogChannelName = "Application";
        public const string EventLogSourceAppName = "Installer";
        public const string SuccessfulOperationMsg = "Operation was successful.";

        /// <summary>
        /// A list of Driver Inf files that are not expected to be installed by the installer. All drivers covered
        /// by the installer are expected to be in DriverPackages.json, and anything not in DriverPackages.json is
        /// considered unsupported unless it is listed here.
        /// </summary>
        public static string[] UninstallerAdditionalSupportedDriverFileNames => new[] {
            "Intel_NF_I2C_Child.inf",
            "MiniCtaDriver.inf",
            "CtaChildDriver.inf",
            "cui_dch.inf",
            "HdBusExt.inf", //goes to audio section
            MemCntrlInfFileName, // initially thought to be an unsupported driver
            "iigd_ext.inf",             //first file expected for another possible extension
            "iigd_ext_internal.inf",    //optional second file expected for another possible extension
            "iigd_ext_d.inf",           //first file expected for dg extension
            "iigd_ext_d_internal.inf",  //optional second file expected for dg extension
            "PmtChildDriver.inf",   // PMT A, F, G, H, P Child driver
            FwUpdateServiceInfFileName,       //could be installed directly as Support installation
            GscAuxDriverInfFileName,       //GSC Aux Driver for DG2
            GscheciInfFileName,       //GSC Interface Driver for DG2/PVC/MTL
            IgccClassicDriverFileName       //IGCC INF requires installing/uninstalling explicitly
        };

        // graphics
        public const string GraphicsIntegratedDriverFileName = "iigd_dch_i.inf";
        public const string GraphicsDiscreteDriverFileName = "iigd_dch_d.inf";
        public const string GraphicsUnifiedDriverFileName = "iigd_dch.inf";
        public const string GraphicsOneCoreDriverFileName = "iigd_oc.inf";
        public const string GraphicsLegacyDriverFileName = "igdlh64.inf";

        /// <summary>
        /// Unlike its neighbours, this is an assignable static field, set once when the class
        /// initializes, not a const or a computed property.
        /// </summary>
        public static string IgccClassicInfComponentSubId = "_VEN8086_IGCC";
        public const string IgccClassicDriverFileName = "igcc_dch.inf";
        /// <summary>
        /// These names are reused inside UninstallerAdditionalSupportedDriverFileNames, so changing
        /// one here changes that list as well.
        /// </summary>
        public const string FwUpdateServiceInfFileName = "IntelGFXFwUpdate.inf";
        public const string GscAuxDriverInfFileName = "GSCAuxDriver.inf";
        public const string GscheciInfFileName = "gscheci.inf";
        public const string MemCntrlInfFileName = "memcntrl.inf";

        public const string FirmwareUpdateToolFileName = "IntelGFXFwUpdateTool.exe";
        public const string FirmwareUpdateServiceSectionName = "IntelGFXFWupdateTool";
        public const string FirmwareUpdateToolMinimalVersion = "5.0.0.0";

        /// <summary>
        /// Collects the five graphics driver variants (integrated, discrete, unified, OneCore,
        /// legacy) into one new array on each read.
        /// </summary>
        public static string[] GraphicsDriverInfFileNames => new[] {
            GraphicsIntegratedDriverFileName,
            GraphicsDiscreteDriverFileName,
            GraphicsUnifiedDriverFileName,
            GraphicsOneCoreDriverFileName,
            GraphicsLegacyDriverFileName
        };

        public const int FsUtilToolExitCodeTimeoutInSeconds = 5;
        /// <summary>
        /// SpecialFolder values are only enum members; each one becomes an actual path only through
        /// Environment.GetFolderPath at the point of use.
        /// </summary>
        public static ICollection<Environment.SpecialFolder> UnsafeSpecialFoldersWithSubFolders => new List<Environment.SpecialFolder>
        {
            Environment.SpecialFolder.System,
            Environment.SpecialFolder.SystemX86,
            Environment.SpecialFolder.Windows,
            Environment.SpecialFolder.ProgramFiles,
            Environment.SpecialFolder.ProgramFilesX86
        };

        /// <summary>
        /// Kept apart from the list above and holds only UserProfile.
        /// </summary>
        public static ICollection<Environment.SpecialFolder> UnsafeSpecialFolders => new List<Environment.SpecialFolder> { Environment.SpecialFolder.UserProfile };

        // section names for DG2 platforms with subplatform
        public const string DG2InstallSectionNamePrefix = "DG2";

        // section names of all platforms that meet IGCC Classic install criteria
        public static HashSet<string> Gen12PlusInstallSectionNames => new HashSet<string> {
            "TGL", "RYF", "RKL", "ADLS", "RPLS", "ADLP", "RPLP", "MTL", "ARL", "LNL", "PTL", "DG1", "ELASTI", DG2InstallSectionNamePrefix
        };


        /// <summary>
        /// One level deeper than InstallerDirectorySearchDepth, because the MUP layout adds one
        /// more folder above mup.xml.
        /// </summary>
        public const int InstallerDirectoriesSearchDepthInMupMode = 5; // #1 DITA/installer/, #2 installer/Resources #3 Resources/Mups/ #4 MUP_AS_IS/ #5 mup.xml
    }
}
