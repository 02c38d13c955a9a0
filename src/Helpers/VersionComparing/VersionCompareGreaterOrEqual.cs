/*
 * Tests whether a version is at least one reference version, held as the single entry in the base
 * class's list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Installer.Core.Extensions;
using Installer.Core.Utilities.Logging;

namespace Installer.Core.Helpers.VersionComparing;

public class VersionCompareGreaterOrEqual : VersionComparer
{
    public VersionCompareGreaterOrEqual(Version referenceVersion)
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

        // Unset parts count as -1 and sort lower, so a reference of 1.2 accepts 1.2.0, but a
        // reference of 1.2.0 rejects 1.2.
        return ReferenceVersion <= checkedVersion;
    }

    public override string ToString()
    {
        return $"is greater or equal to {ReferenceVersion}";
    }
}
