/*
 * Adapts TElCookie.CompareTo to the non-generic IComparer by casting the first item with as and
 * passing the second unchanged.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using SBUtils;
using SBStringList;

// unit SBCookieMgr

namespace SBCookieMgr
{
	internal class TElCookieComparer : System.Collections.IComparer
	{
		public int Compare(object Item1, object Item2)
		{
			int result = (Item1 as TElCookie).CompareTo(Item2);
			return result;
		}
	}
}
