using System;
using System.Linq;
using System.Collections.Generic;

namespace DalbeDex.Utils
{
    /// <summary>
    /// ArrayHelper class to do common array related operations
    /// </summary>
    static public class ArrayHelper
    {
        /// <summary>
        /// The parameter is contravariant, so a comparer written for a base type can be used for
        /// arrays of a derived type.
        /// </summary>
        public delegate bool AreEqualDelegate<in T>(T t1, T t2);

        /// <summary>
        /// Nulls are settled first, so the delegate and Equals only ever see two non-null values.
        /// Two nulls are equal.
        /// </summary>
        private static bool AreEqual<T>(T t1, T t2, AreEqualDelegate<T> areEqualNotNull = null)
        {
            // A value-type T is boxed here and is never null, so it always reaches the delegate or
            // Equals.
            if (ReferenceEquals(t1, null))
                return ReferenceEquals(t2, null);
            if (ReferenceEquals(t2, null))
                return false;
            if (areEqualNotNull != null)
                return areEqualNotNull(t1, t2);
            return t1.Equals(t2);
        }

        /// <summary>
        /// A null source throws on enumeration, and the action runs immediately for every item.
        /// </summary>
        static public void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (T item in source)
                action(item);
        }

        /// <summary>
        /// Check if the array is null or empty
        /// </summary>
        /// <typeparam name="T">type of object in the array</typeparam>
        /// <param name="array">array to be checked</param>
        /// <returns></returns>
        static public bool IsNullOrEmpty<T>(this T[] array) => array == null || array.Length == 0;

        /// <summary>
        /// Check if the array is NOT null or empty
        /// </summary>
        /// <typeparam name="T">type of object in the array</typeparam>
        /// <param name="array">array to be checked</param>
        /// <returns></returns>
        static public bool NotEmpty<T>(this T[] array) => array != null && array.Length != 0;

        /// <summary>
        /// Check if the array is null or shorter than the specified length
        /// </summary>
        /// <typeparam name="T">type of object in the array</typeparam>
        /// <param name="array">array to be checked</param>
        /// <param name="length">minimum length</param>
        /// <returns></returns>
        static public bool IsNullOrLess<T>(this T[] array, int length) => array == null || array.Length < length;

        /// <summary>
        /// Check if the array is null or its length differs from the specified length
        /// </summary>
        /// <typeparam name="T">type of object in the array</typeparam>
        /// <param name="array">array to be checked</param>
        /// <param name="length">expected length</param>
        /// <returns></returns>
        static public bool IsNullOrNotEqual<T>(this T[] array, int length) => array == null || array.Length != length;

        /// <summary>
        /// Check if array are equal
        /// </summary>
        /// <typeparam name="T">type of object in the array</typeparam>
        /// <param name="source">this array</param>
        /// <param name="target">other array to compare elements to this array</param>
        /// <param name="areEqualNotNull">calculates if objects are equal</param>
        /// <returns></returns>
        static public bool AreEqual<T>(this T[] source, T[] target, AreEqualDelegate<T> areEqualNotNull = null)
        {
            // Two null arrays are equal, but a null array never equals an empty one.
            if (source == null)
                return target == null;
            if (target == null)
                return false;
            if (source.Length != target.Length)
                return false;
            for (int i = 0; i < source.Length; i++)
            {
                // The loop stops at the first index whose elements differ.
                if (!AreEqual(source[i], target[i], areEqualNotNull))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Retrieves object from the end of the array
        /// </summary>
        /// <typeparam name="T">generic type in the array</typeparam>
        /// <param name="array">array to retrieve objects value</param>
        /// <param name="index">retrieves from the end of the array at the specified index</param>
        /// <returns>generic object in the array</returns>
        static public T FromEnd<T>(this T[] array, int index = 0)
        {
            // Index 0 means the last element. For length 3, index 2 gives array[0] and index 3
            // gives default(T).
            index++;
            if (array != null && array.Length >= index)
                return array[array.Length - index];
            return default(T);
        }

        /// <summary>
        /// Give the leading part of an array, dropping elements from its end
        /// </summary>
        /// <typeparam name="T">generic type in the array</typeparam>
        /// <param name="array">array to take elements from</param>
        /// <param name="index">index from the end of the array where the taken part stops</param>
        /// <returns></returns>
        static public T[] TakeFromEnd<T>(this T[] array, int index = 0)
        {
            index++;
            // This drops index+1 trailing elements. For length 5, index 0 keeps 4 and index 1
            // keeps 3. A null array or one no longer than index gives an empty array.
            if (array != null && array.Length >= index)
                return array.Take(array.Length - index).ToArray();
            return new T[0];
        }

        /// <summary>
        /// Dump the array to a string
        /// </summary>
        /// <param name="data">bytes array</param>
        static public string ToHex(this byte[] data)
        {
            // Null and empty input give a marker string rather than an empty string.
            if (data == null || data.Length == 0)
                return "0xNone";

            string result = string.Empty;
            // Every byte is preceded by a space, so {0x0A, 0xFF} becomes " 0A FF", with a leading
            // space and uppercase two-digit hex.
            data.ForEach((d) => result += " " + d.ToString("X2"));
            return result;
        }
    }
}
