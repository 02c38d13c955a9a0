/*
 * Decides which models sections of an INF target the running Windows version. Manufacturer entries
 * are checked in parallel. For each entry, a section qualifies when its TargetOSVersion is no
 * newer than Environment.OSVersion and its product type, if one is given, matches the product type
 * read through WMI from Win32_OperatingSystem. That product type is queried on first use and
 * cached. Failures are logged; the method then returns an empty collection, and a section check
 * returns false.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Threading.Tasks;

using Installer.Core.Models.InfFileApiModels.Sections.Manufacturer;
using Installer.Core.Models.InfFileApiModels.Sections.Models;
using Installer.Core.Services.Readers.InfFilesReader.InfFileModels;
using Installer.Core.Utilities.Logging;

namespace Installer.Core.Services.DeviceInfFileMatcher.CompatibilityValidator.Validators;
public class OperatingSystemInfValidator : IOperatingSystemInfValidator
{
    /// <summary>
    /// Null means not read yet or the read failed; a failed read is tried again on the next access.
    /// </summary>
    private uint? _osProductType;

    private uint? OsProductType
    {
        get
        {
            if (_osProductType is null)
            {
                try
                {
                    using var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem");
                    // Single throws unless WMI returns exactly one instance. The throw is caught
                    // below and leaves the cache null.
                    object productType = searcher.Get().OfType<ManagementObject>().Single().GetPropertyValue("ProductType");
                    if (productType is not null)
                    {
                        _osProductType = Convert.ToUInt32(productType, System.Globalization.CultureInfo.InvariantCulture);
                    }
                }
                catch (Exception e)
                {
                    Logger.Exception(e, "Something went wrong while getting Product Type of the OS");
                }
            }

            return _osProductType;
        }
    }

    public virtual ICollection<ModelsSection> GetModelsSectionsSupportingOs(IInfFile infFile)
    {
        try
        {
            if (infFile is null)
            {
                throw new ArgumentNullException(nameof(infFile));
            }

            ICollection<ManufacturerEntry> manufacturerEntries = infFile.ManufacturerSection.ManufacturerEntries;

            var modelsSectionsSupportingOs = new ConcurrentBag<ModelsSection>();

            // At most one section per manufacturer entry is added. Because the adds run in
            // parallel, the order of the result does not follow the order of the entries.
            Parallel.ForEach(manufacturerEntries, (ManufacturerEntry ent) =>
            {
                ModelsSection modelsSection = SelectModelsSectionSupportingOs(ent);

                if (modelsSection is not null)
                {
                    modelsSectionsSupportingOs.Add(modelsSection);
                }
            });

            return [.. modelsSectionsSupportingOs];
        }
        catch (Exception e)
        {
            Logger.Exception(e, $"Something went wrong while getting models sections supporting OS. User Os = \"{UserOsOperatingSystem}\", InfFilePath = \"{infFile?.InfFilePath ?? "NULL"}\".");
        }

        // Returned for a null infFile or any failure during the scan.
        return [];
    }

    /// <summary>
    /// Virtual so that a subclass can supply a different OS version.
    /// </summary>
    protected virtual OperatingSystem UserOsOperatingSystem => Environment.OSVersion;

    private ModelsSection SelectModelsSectionSupportingOs(ManufacturerEntry manEntry)
    {
        ModelsSection sectionSupportOs = null;

        // The loop keeps overwriting, so the last qualifying section in ModelsSections order is
        // returned, not the first.
        foreach (ModelsSection modelsSection in manEntry.ModelsSections)
        {
            TargetOSVersion targetOs = modelsSection.TargetOsVersion;

            if (targetOs is not null && IsSupportingUserOS(targetOs))
            {
                sectionSupportOs = modelsSection;
            }
        }

        return sectionSupportOs;
    }

    private bool IsSupportingUserOS(TargetOSVersion targetOsVersion)
    {
        try
        {
            string targetOsVersionString = null;

            // Major and minor must both parse; a build is appended only if it parses. Example:
            // "10", "0", "22000" gives "10.0.22000". If only the build parses, the string becomes
            // ".22000", which Version rejects; the error is logged and the result is false.
            if (int.TryParse(targetOsVersion.OSMajorVersion, out int major) && int.TryParse(targetOsVersion.OSMinorVersion, out int minor))
            {
                targetOsVersionString = $"{major}.{minor}";
            }

            if (int.TryParse(targetOsVersion.BuildNumber, out int build))
            {
                targetOsVersionString += $".{build}";
            }

            if (targetOsVersionString is null)
            {
                return false;
            }

            if (!string.IsNullOrEmpty(targetOsVersion.ProductType))
            {
                // The product type is read as hex and may carry a 0x prefix, so "0x1" becomes 1.
                uint productType = Convert.ToUInt32(targetOsVersion.ProductType, fromBase: 16);

                // A value of 0 accepts any product type. If the WMI read failed, OsProductType is
                // null, so any nonzero value fails this check and the section is rejected.
                if (productType != 0 && productType != OsProductType)
                {
                    return false;
                }
            }

            var osVersion = new Version(targetOsVersionString);

            // Supported when the running version is at least the target. Example: running
            // 10.0.19045 against target 10.0.22000 compares as less, so the result is false.
            return UserOsOperatingSystem.Version.CompareTo(osVersion) >= 0;
        }
        catch (Exception e)
        {
            Logger.Exception(e);
        }

        return false;
    }
}
