/*
 * Orders XML DOM elements by ascending RelativeIndex through an IComparer. It also declares an
 * empty Unit class over __Global.
 */
using System.Collections;
using System.Collections.Generic;

namespace SBXMLAdESIntf
{
#pragma warning disable

    public class Unit : __Global
    {
	public Unit() {}
    }

    /// <summary>
    /// Compares elements by their RelativeIndex
    /// </summary>
    class TXMLElementSortByRelativeIndex : IComparer
    {
	public int Compare(object X, object
			   Y)
	{
	    // Indices 3 and 7 give -4, so X sorts first. An argument that is not an element becomes
	    // null through the as cast, and reading its RelativeIndex throws.
	    int Result = (X as SBXMLCore.TElXMLDOMElement).RelativeIndex - (Y as SBXMLCore.TElXMLDOMElement).RelativeIndex;
	    return Result;
	}
    }
}
