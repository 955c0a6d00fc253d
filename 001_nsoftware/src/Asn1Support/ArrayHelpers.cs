using System;
using System.Collections.Generic;
using System.Linq;

namespace Asn1Support {
    internal class ArrayHelpers {
        /// <summary>
        /// Elements are compared with Object.Equals, so value types compare by value. Nested arrays
        /// compare by reference.
        /// </summary>
        public static bool ArrayEquals<T>(T[] a, T[] b) {
            if (a == null && b == null) {   // both null
                return true;
            }

            // don't bother with any other tests if either is null (exclusive of other)
            if (a == null || b == null) {
                return false;
            }

            if (a.Length != b.Length) {     // can't be equal if they're different sizes
                return false;
            }

            for (int i = 0; i < a.Length; i++) {
                if (!Object.Equals(a[i], b[i])) {
                    return false;
                }
            }

            return true;
        }


        public static void Fill<T>(T[] array, T val) {
            // A null array throws NullReferenceException.
            for (int i = 0; i < array.Length; i++) {
                array[i] = val;
            }
        }

        internal static void FillRange<T>(T[] array, int fromIndex, int toIndex, T val) {
            // toIndex is exclusive. When fromIndex >= toIndex nothing is written, so FillRange(a,
            // 2, 5, v) sets indexes 2, 3 and 4.
            for (int i = fromIndex; i < toIndex; i++) {
                array[i] = val;
            }
        }

        /// <summary>
        /// Returns the end element in the list.  If the list is empty, the default value is returned.
        /// </summary>
        /// <typeparam name="T">The type of the item in the list.</typeparam>
        /// <param name="list">The list to get the end item from.</param>
        /// <returns>Returns the end element of the list, or the default value if the list is empty.</returns>
        public static T LastElementOrDefault<T>(IList<T> list) {
            // The list must not be null. An empty list gives default(T), which cannot be told
            // apart from a stored default value.
            if (list.Count > 0) {
                return list[list.Count - 1];
            }
            else {
                return default(T);
            }
        }

        /// <summary>
        /// Returns the end element in the list.  If the list is empty, null is returned.
        /// </summary>
        /// <param name="list">The list to get the end item from.</param>
        /// <returns>Returns the end element of the list, or null if the list is empty.</returns>
        public static object LastItemOrNull(ObjectList list) {
            if (list.Count > 0) {
                return list[list.Count - 1];
            }
            else {
                return null;
            }
        }
    }
}
