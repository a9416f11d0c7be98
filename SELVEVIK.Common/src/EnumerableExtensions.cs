using System;
using System.Collections.Generic;
using System.Linq;

namespace SELVEVIK.Common
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Compares two sequences element by element with Equals; two nulls are equal.
        /// </summary>
        public static bool SequenceEqual<T>(this IEnumerable<T> first, IEnumerable<T> second)
        {
            if (first == null || second == null)
            {
                return first == null && second == null;
            }

            return Enumerable.SequenceEqual(first, second);
        }

        /// <summary>
        /// A new list holding a clone of each element.
        /// </summary>
        public static List<T> Clone<T>(this IEnumerable<T> source) where T : ICloneable
        {
            return source.Select(item => (T)item.Clone()).ToList();
        }
    }
}
