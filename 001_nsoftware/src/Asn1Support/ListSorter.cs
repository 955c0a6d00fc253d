/*
 * Sorts any IList in place with the given comparer; a null, empty or one-item list is returned
 * untouched.
 */
using System;
using System.Collections.Generic;

namespace Asn1Support {
    internal class ListSorter {
        public static void SortList<T>(IList<T> list, IComparer<T> comparer) {
			if (list == null || list.Count <= 1)
			{
				return;
			}

            var asList = list as List<T>;
            if (asList != null) {
                asList.Sort(comparer);
            }
            else {
                // A list that is not a List<T> is sorted as a copy and then written back element
                // by element, so the caller's own instance ends up sorted.
                var copy = new List<T>(list);
                copy.Sort(comparer);

                // Copy the values back into the original.
                for (int i = 0; i < list.Count; i++) {
                    list[i] = copy[i];
                }
            }
        }
    }
}
