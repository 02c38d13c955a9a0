/*
 * Tests whether a version is strictly newer than one reference version, held as the single entry
 * in the base class's list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Installer.Core.Extensions;
using Installer.Core.Utilities.Logging;

namespace Installer.Core.Helpers.VersionComparing;

public class VersionCompareGreater : VersionComparer
{
    public VersionCompareGreater(Version referenceVersion)
        : base(new List<Version> { referenceVersion })
    {
    }

    private Version ReferenceVersion => VersionsToCompare.First();

    public override bool IsSatisfied(Version checkedVersion)
    {
        if (checkedVersion == null)
        {
            throw new ArgumentNullException(nameof(checkedVersion));
        }

        // A checked version equal to the reference gives false, because Version compares Major,
        // Minor, Build and Revision in that order.
        return ReferenceVersion < checkedVersion;
    }

    public override string ToString()
    {
        return $"is greater than {ReferenceVersion}";
    }
}
