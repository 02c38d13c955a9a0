/*
 * Checks a version against one reference version, either exactly or by Major and Minor only, and
 * keeps that reference as the single entry in the base class's list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Installer.Core.Extensions;
using Installer.Core.Utilities.Logging;

namespace Installer.Core.Helpers.VersionComparing;

public class VersionCompareEqual : VersionComparer
{
    private readonly bool _checkWholeVersion;

    public VersionCompareEqual(Version referenceVersion, bool checkWholeVersion = false)
        : base(new List<Version> { referenceVersion })
    {
        _checkWholeVersion = checkWholeVersion;
    }

    private Version ReferenceVersion => VersionsToCompare.First();

    public override bool IsSatisfied(Version checkedVersion)
    {
        if (checkedVersion == null)
        {
            throw new ArgumentNullException(nameof(checkedVersion));
        }

        return _checkWholeVersion
            ? IsFullyEqual(checkedVersion)
            : IsApproximatelyEqual(checkedVersion);
    }

    public override string ToString()
    {
        return $"is equal to {ReferenceVersion}";
    }

    private bool IsFullyEqual(Version checkedVersion)
    {
        // Version equality compares every part, so 2.5 and 2.5.0 differ: the unset Build of 2.5 is
        // -1, against 0.
        return ReferenceVersion == checkedVersion;
    }

    private bool IsApproximatelyEqual(Version checkedVersion)
    {
        return ReferenceVersion.Major == checkedVersion.Major &&
               ReferenceVersion.Minor == checkedVersion.Minor;
    }
}
