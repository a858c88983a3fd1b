/*
 * Splits a sequence into consecutive lists of chunkSize items in source order; seven items with
 * size 3 give lists of 3, 3 and 1.
 */
using System.Collections.Generic;
using System.Linq;

namespace BraviLor.Scripts.Utilities
{
    public static class ListExtensions
    {
        public static List<List<T>> ChunkBy<T>(this IEnumerable<T> source, int chunkSize) =>
            source
                .Select((x, i) => new { Index = i, Value = x })
                .GroupBy(x => x.Index / chunkSize)
                .Select(x => x.Select(v => v.Value).ToList())
                .ToList();

    }
}
