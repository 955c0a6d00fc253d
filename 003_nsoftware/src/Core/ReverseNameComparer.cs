/*
 * Sorts ArchivedFile2 entries by full path in descending order, using ordinal (UTF-16 code unit)
 * string comparison.
 */
using System;
using SBConstants;
using SBUtils;
using SBStrUtils;
using SBStreams;
using SBBufferUtils;
using SBEncoding;

using TObjectArray = System.Object[];

using System.Collections;

namespace Core
{
    internal class ReverseNameComparer : IComparer
    {
        public int Compare(object Item1, object Item2)
        {
            ArchivedFile2 Entry1 = Item1 as ArchivedFile2;
            ArchivedFile2 Entry2 = Item2 as ArchivedFile2;
            // Passing Entry2 first reverses the order: for "a/b" and "a/c" the result is positive,
            // so "a/c" sorts first.
            int Result = string.CompareOrdinal(Entry2.FullPath, Entry1.FullPath);
            return Result;
        }
    }
}
