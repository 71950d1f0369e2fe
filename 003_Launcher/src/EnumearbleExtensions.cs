/*
 * Returns the last count elements of a sequence, using Skip over the known Count for collections
 * and a sliding queue for other sequences.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Launcher
{
    public static class EnumearbleExtensions
    {
        /// <summary>
        /// Because this is an iterator, the argument checks run only when enumeration starts, not
        /// when the method is called.
        /// </summary>
        public static IEnumerable<T> TakeLast<T>(this IEnumerable<T> source, int count)
        {
            if (source is null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            if (count < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(count));
            }

            if (count == 0)
            {
                yield break;
            }

            if (source is ICollection<T> collection)
            {
                // When count exceeds Count the skip amount is negative, so every element is
                // returned; Count 3 and count 5 gives Skip(-2).
                foreach (var item in collection.Skip(collection.Count - count))
                {
                    yield return item;
                }

                yield break;
            }

            if (source is IReadOnlyCollection<T> collection1)
            {
                foreach (var item in collection1.Skip(collection1.Count - count))
                {
                    yield return item;
                }

                yield break;
            }

            var temp = new Queue<T>();

            foreach (var item in source)
            {
                // Holds at most count items by dropping the oldest; with count 2 over 1, 2, 3 the
                // queue ends as 2, 3.
                if (temp.Count == count)
                {
                    temp.Dequeue();
                }

                temp.Enqueue(item);
            }

            while (temp.Count > 0)
            {
                yield return temp.Dequeue();
            }
        }
    }
}
