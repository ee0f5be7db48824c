/*
 * Null-aware length checks, element-wise array comparison and access counted from the array's end,
 * as extension methods. The public AreEqual checks nulls and lengths, then passes each element
 * pair to the private AreEqual, which settles nulls before calling Equals or the supplied
 * delegate.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DalbeDex.Core.Utils
{
    public static class ArrayHelper
    {
        public delegate bool AreEqualDelegate<in T>(T t1, T t2);

        /// <summary>
        /// Two nulls are equal and one null is not, so the delegate only ever receives non-null
        /// pairs and needs no null checks of its own.
        /// </summary>
        private static bool AreEqual<T>(T t1, T t2, AreEqualDelegate<T> areEqualNotNull = null)
        {
            return ReferenceEquals(t1, null) ? ReferenceEquals(t2, null)
                : ReferenceEquals(t2, null) ? false
                : areEqualNotNull == null ? t1.Equals(t2)
                : areEqualNotNull(t1, t2);
        }

        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
                action(item);
        }

        public static bool IsNullOrEmpty<T>(this T[] array)
        {
            return array == null || array.Length == 0;
        }

        public static bool NotEmpty<T>(this T[] array)
        {
            return array != null && array.Length > 0;
        }

        public static bool IsNullOrLess<T>(this T[] array, int length)
        {
            return array == null || array.Length < length;
        }

        public static bool IsNullOrNotEqual<T>(this T[] array, int length)
        {
            return array == null || array.Length != length;
        }

        public static bool AreEqual<T>(this T[] source, T[] target, AreEqualDelegate<T> areEqualNotNull = null)
        {
            if (source == null)
                return target == null;

            if (target == null)
                return false;

            if (source.Length != target.Length)
                return false;

            for (var i = 0; i < source.Length; i++)
            {
                if (!AreEqual(source[i], target[i], areEqualNotNull))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Index 0 means the last element: with length 3 and index 1, index becomes 2 and the
        /// result is array[1]. A null or too short array gives default(T).
        /// </summary>
        public static T FromEnd<T>(this T[] array, int index = 0)
        {
            index++;

            return array != null && array.Length >= index
                ? array[array.Length - index]
                : default(T);
        }

        /// <summary>
        /// Keeps the leading elements and drops the last index+1: with length 5 and index 0, the
        /// first 4 are returned. A null or too short array gives an empty array.
        /// </summary>
        public static T[] TakeFromEnd<T>(this T[] array, int index = 0)
        {
            index++;

            return array != null && array.Length >= index
                ? array.Take(array.Length - index)
                    .ToArray()
                : new T[0];
        }
    }
}
