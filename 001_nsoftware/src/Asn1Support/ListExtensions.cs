/*
 * Removes count items starting at index, using List's own RemoveRange when the list is a List<T>.
 */
using System.Collections.Generic;

namespace Asn1Support {
	/// <summary>
	/// Contains extension methods for lists / collections.
	/// </summary>
	internal static class ListExtensions {
		public static void RemoveItemsInRange<T>(this IList<T> list, int index, int count) {
            if (list is List<T>) {
                ((List<T>)list).RemoveRange(index, count);
            }
            else {
				// Other lists are walked from the last index of the range back to index, so
				// removing an item never shifts a position that is still to be removed.
				for (int i = index + count - 1; i >= index && i < list.Count; i--) {
					list.RemoveAt(i);
				}
            }
		}

        public static void RemoveRangeFromList<T>(List<T> list, int index, int count) {
            list.RemoveRange(index, count);
        }
    }
}
