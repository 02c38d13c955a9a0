/*
 * Base for version rules: each subclass keeps its reference versions in the shared list and
 * answers IsSatisfied for a checked version.
 */
using System;
using System.Collections.Generic;
using Installer.Core.Extensions;
using Installer.Core.Utilities.Logging;

namespace Installer.Core.Helpers.VersionComparing;

public abstract class VersionComparer
{
    public abstract bool IsSatisfied(Version checkedVersion);

    protected IList<Version> VersionsToCompare { get; }

    protected VersionComparer(IList<Version> versionsToCompare)
    {
        VersionsToCompare = versionsToCompare;
    }
}
