using System;
using System.Collections.Generic;

namespace Utils
{
    /// <summary>
    /// Yields the first element for each key in source order, lazily, e.g. 'ab', 'ac', 'b' keyed by
    /// first letter give 'ab' and 'b'.
    /// </summary>
    internal static class MoreLinq
    {
        public static IEnumerable<TSource> DistinctBy<TSource, TKey>(
            this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            var seenKeys = new HashSet<TKey>();
            foreach (var element in source)
            {
                if (seenKeys.Add(keySelector(element)))
                {
                    yield return element;
                }
            }
        }
    }
}
