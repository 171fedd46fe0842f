using System;
using System.Collections.Generic;
using Lumia.CreativeStudio.FiltersPipeline.Annotations;

namespace Lumia.CreativeStudio.Model
{
    public static class EnumerableExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> collection, [NotNull] Action<T> action)
        {
            // Runs the action on each element in enumeration order and discards the index.
            collection.ForEachWithIndex((index, el) => action(el));
        }

        public static void ForEachWithIndex<T>(this IEnumerable<T> collection, [NotNull] Action<int, T> action)
        {
            var index = 0;
            // The enumerator is never disposed, so an iterator's finally blocks run only if the
            // sequence is enumerated to the end.
            var enumerator = collection.GetEnumerator();
            while (enumerator.MoveNext())
            {
                action(index, enumerator.Current);
                index++;
            }
        }
    }
}
