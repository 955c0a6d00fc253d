/*
 * Declares an empty Unit class deriving from __Global, and a comparer that orders relationship
 * objects by an ordinal, culture-independent comparison of their ID strings.
 */
using System;
using System.Collections;
using SBStrUtils;
using SBXMLDefs;
using SBSharedResource;
using SBUtils;
using SBXMLCore;

namespace SBOfficeXMLCore
{
	public class Unit : __Global
	{
	}

	#region Sorting classes

	internal class TRelationshipSortById : IComparer
	{
		public int Compare(object X, object Y)
		{
			int Result = String.CompareOrdinal((X as TElOfficeOpenXMLRelationship).ID, (Y as TElOfficeOpenXMLRelationship).ID);
			return Result;
		}
	}

	#endregion
}
