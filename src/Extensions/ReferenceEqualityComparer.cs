/*
 * Treats two objects as equal only when they are the same instance, and hashes null to 0.
 */
using System.Collections.Generic;
using Installer.Core.Utilities.Logging;

namespace Installer.Core.Extensions;

public class ReferenceEqualityComparer : EqualityComparer<object>
{
    public override bool Equals(object x, object y)
    {
        return ReferenceEquals(x, y);
    }

    public override int GetHashCode(object obj)
    {
        return obj == null ? 0 : obj.GetHashCode();
    }
}
