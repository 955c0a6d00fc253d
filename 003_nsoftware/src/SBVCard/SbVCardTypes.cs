/*
 * Collects the integer codes, version identifiers and fixed strings shared by the vCard and
 * vCalendar code. Unit derives from __Global, so the same constants can be reached through either
 * class name.
 */
namespace SBVCard
{
using System;
using SBLists;
using SBUtils;
using SBConstants;
using SBStrUtils;
using SBBaseClasses;


/// <summary>
/// Common constants and types (global.)
///</summary>
/// 
    public class __Global
    {
	    /// <summary>
	    /// Error codes run from 1 through 5 as plain ints.
	    /// </summary>
	    public const int SB_VCARDCAL_ERROR_VERSION = 1;//Incorrect or unsupported version specified
	    public const int SB_VCARDCAL_ERROR_FORMAT = 2;//Incorrect or unsupported format specified
	    public const int SB_VCARDCAL_ERROR_INTERNAL = 3;
	    public const int SB_VCARDCAL_ERROR_NON_EXPANDABLE = 4;//Component is not expandable
	    public const int SB_VCARDCAL_ERROR_UNSUPPORTED_VERSION = 5;
		public const int SB_VCARDCAL_VERSION_UNKNOWN = -1;//Version is unknown (default)
	    /// <summary>
	    /// Numeric versions map in order to the string constants below: 0 to 2.1, 1 to 3.0 and 2 to
	    /// 4.0.
	    /// </summary>
	    public const int SB_VCARDCAL_VERSION_2_1 = 0;//vCard 2.1 or vCalendar 1.0
	    public const int SB_VCARDCAL_VERSION_3_0 = 1;//vCard 3.0 or vCalendar 2.0
	    public const int SB_VCARDCAL_VERSION_4_0 = 2;//vCard 4.0
	    public const string SB_VCARDCAL_S_VERSION_2_1 = "2.1";
	    public const string SB_VCARDCAL_S_VERSION_3_0 = "3.0";
	    public const string SB_VCARDCAL_S_VERSION_4_0 = "4.0";
	    /// <summary>
	    /// vCalendar 2.0 has its own version string, separate from the vCard ones.
	    /// </summary>
	    public const string SB_VCAL_VERSION_2_0 = "2.0";
	    public const string SB_DIRINFO_BEGIN = "BEGIN";
	    public const string SB_DIRINFO_END = "END";
	    /// <summary>
	    /// Each header or footer is SB_DIRINFO_BEGIN or SB_DIRINFO_END, a colon, then VCARD or
	    /// VCALENDAR.
	    /// </summary>
	    public const string SB_VCARDCAL_HEADER = "BEGIN:VCARD";
	    public const string SB_VCARDCAL_FOOTER = "END:VCARD";
	    public const string SB_VCAL_HEADER = "BEGIN:VCALENDAR";
	    public const string SB_VCAL_FOOTER = "END:VCALENDAR";
	    /// <summary>
	    /// These are the message texts; SInsertToEmptyListError has no matching numeric code above.
	    /// </summary>
	    public const string SWrongFormat = "Wrong vCard format";
	    public const string SWrongVersion = "Wrong vCard version";
	    public const string SInsertToEmptyListError = "Can not insert an item to empty list";
	    public const string SNonExpandableComponent = "Component is not expandable";
	    public const string SUnsupportedVersion = "Unsupported version";
	}

    public class Unit : __Global
    { }
}
