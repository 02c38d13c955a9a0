/*
 * Runs an async function over a sequence with a bounded number of concurrent workers and gathers
 * their results. It also moves an index around a list, wrapping from the end back to the start.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Installer.Core.Utilities.Logging;

namespace Installer.Core.Extensions;
public static class CollectionExtensions
{
    /// <summary>
    /// Async parallel foreach to execute a {function} for each element in list collection.
    /// </summary>
    /// <typeparam name="T">The type of elements in the collection.</typeparam>
    /// <typeparam name="TResult">Expected type of the results.</typeparam>
    /// <param name="source">The collection of elements.</param>
    /// <param name="funcBody">Async Function for each element in the source.</param>
    /// <param name="maxDoP">Max async thread in parallel.</param>
    public static async Task<TResult[]> ParallelForEachAsync<T, TResult>(this IEnumerable<T> source, Func<T, Task<TResult>> funcBody, bool continueOnCapturedContext, int maxDoP = 4) =>
        (await Task.WhenAll
            (
                Partitioner.Create(source).GetPartitions(maxDoP).AsParallel()
                    .Select(async partition =>
                    {
                        // Each partition handles its items one after another, so at most maxDoP
                        // calls to funcBody run at once. Results come back grouped by partition,
                        // not necessarily in source order.
                        List<TResult> partitionResults = new List<TResult>();
                        using (partition)
                        {
                            while (partition.MoveNext())
                            {
                                // Yielding first lets each partition's lambda hand back its task
                                // at once, so every partition's loop gets started before any
                                // funcBody runs synchronously.
                                await Task.Yield();
                                partitionResults.Add(await funcBody(partition.Current).ConfigureAwait(continueOnCapturedContext));
                            }
                        }
                        return partitionResults;
                    }
                )
            ).ConfigureAwait(continueOnCapturedContext)).SelectMany(l => l).ToArray();

    /// <param name="currentElementIndex">The index of current element in the <paramref name="elementsList" />.</param>
    /// <returns>The index of the next element in the <paramref name="elementsList" />.</returns>
    public static int GetNextElementIndex<TElement>(this IList<TElement> elementsList, int currentElementIndex)
    {
        // A null or empty list gives 0 instead of throwing.
        if (elementsList == null || !elementsList.Any())
        {
            return 0;
        }

        // Only the last index wraps: in a list of 3, index 2 gives 0 and index 1 gives 2.
        bool isElementIndexInCircle = currentElementIndex == elementsList.Count - 1;

        return isElementIndexInCircle
                   ? 0
                   : currentElementIndex + 1;
    }
}
