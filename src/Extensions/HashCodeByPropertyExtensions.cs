/*
 * Builds a hash code from an object's public property values by XOR-ing the hashes of the values
 * that are not null.
 */
using System.Collections.Generic;
using System.Linq;
using Installer.Core.Utilities.Logging;

namespace Installer.Core.Extensions;
public static class HashCodeByPropertyExtensions
{
    public static int GetHashCodeOnProperties<T>(this T inspect)
    {
        return inspect
            .GetType()
            .GetProperties()
            .Select(o => o.GetValue(inspect))
            .GetListHashCode();
    }

    public static int GetListHashCode<T>(this IEnumerable<T> sequence)
    {
        if (sequence == null)
        {
            return 0;
        }

        // XOR ignores order, so {a, b} and {b, a} hash alike. Default elements, such as null, or 0
        // for int, are skipped.
        return sequence
            .Where(item => !Equals(item, default(T)))
            .Select(item => item.GetHashCode())
            .Aggregate(0, (total, nextCode) => total ^ nextCode);
    }
}
