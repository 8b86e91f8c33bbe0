/*
 * Null-tolerant sequence helpers: OrEmpty swaps a null sequence for an empty one, and AddRange
 * adds items one at a time in enumeration order.
 */
using System.Collections.Generic;
using System.Linq;

namespace EvteTo.Horizon.Client.Extensions
{
    public static class CollectionExtensions
    {
        public static IEnumerable<T> OrEmpty<T>(this IEnumerable<T> source) => source ?? Enumerable.Empty<T>();

        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                collection.Add(item);
            }
        }
    }
}
