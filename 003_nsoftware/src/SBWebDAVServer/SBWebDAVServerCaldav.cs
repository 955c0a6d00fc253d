using System;

using System.Collections;

using System.Collections.Generic;


using SBUtils;

using SBConstants;

using SBBaseClasses;

using SBWebDAVCommon;

using SBStringList;


namespace SBWebDAVServer
{
	#region Record TElCalDavTextMatchFilter

	/// <summary>
	/// This class implements the CALDAV text search filter.
	/// </summary>
	public class TElCalDavTextMatchFilter : TElWebDAVTextMatchFilter
	{
		public TElCalDavTextMatchFilter(TElWebDAVFilter Parent) : base(Parent)
		{
			// The CalDAV text filter compares with the ASCII collation unless told otherwise, and
			// it places its element in the CalDAV namespace rather than the base namespace.
			FCollation = TSBWebDAVFilterTextMatchCollation.wdfcAscii;
			FNS = "urn:ietf:params:xml:ns:caldav";
		}

		public override void Destroy()
		{
			base.Destroy();
		}
	}

	#endregion

	#region Record TElWebDAVCollation

	/// <summary>
	/// Base for text comparison rules. Every operation here throws, so only the instances created
	/// by CreateInstance are usable for matching.
	/// </summary>
	public class TElWebDAVCollation : TSBDisposableBase
	{
		protected internal string FName;

		public TElWebDAVCollation() : base()
		{
			FName = SBStrUtils.__Global.EmptyString;
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FName);
			base.Destroy();
		}

		// static functions support

		public static TElWebDAVCollation CreateInstance(TSBWebDAVFilterTextMatchCollation Collation)
		{
			TElWebDAVCollation Result;
			if (Collation == TSBWebDAVFilterTextMatchCollation.wdfcAscii)
			{
				Result = new TElWebDAVAsciiCollation();
			}
			else if (Collation == TSBWebDAVFilterTextMatchCollation.wdfcUnicode)
			{
				Result = new TElWebDAVUnicodeCollation();
			}
			else if (Collation == TSBWebDAVFilterTextMatchCollation.wdfcOctet)
			{
				Result = new TElWebDAVOctetCollation();
			}
			else
			{
				throw new EElWebDAVError("Unsupported collation");
			}
			return Result;
		}

		// virtual functions support

		public virtual int Compare(string S1, string S2)
		{
			throw new EElWebDAVError("Not implemented"); 
		}

		public virtual bool StartsWith(string S, string SubS)
		{
			throw new EElWebDAVError("Not implemented"); 
		}

		public virtual bool EndsWith(string S, string SubS)
		{
			throw new EElWebDAVError("Not implemented"); 
		}

		public virtual bool StringsEqual(string S1, string S2)
		{
			throw new EElWebDAVError("Not implemented"); 
		}

		public virtual int IndexOf(string S, string SubS)
		{
			throw new EElWebDAVError("Not implemented"); 
		}
	}

	#endregion

	#region Record TURLDeleteCompare

	/// <summary>
	/// Orders resource URLs for deletion: non-collection URLs sort before collection URLs, and
	/// within the same kind a URL with more slashes sorts first. Deeper members are then removed
	/// before the collections that contain them.
	/// </summary>
	internal class TURLDeleteCompare : IComparer
	{
		public int Compare(System.Object X, System.Object Y)
		{
			// Both operands must be strings; any other element in the sorted list makes the sort
			// throw.
			if (!(X is string) || !(Y is string))
			{
				throw new Exception("Operands are not strings");
			}

			long XSlashCount;
			long YSlashCount;

			string XS = (string)X;
			string YS = (string)Y;

			int Result;

			// Kind is checked before depth, so a collection URL stays after every plain resource
			// even when the resource is nested deeper.
			if ((SBWebDAVCommon.__Global.CollectionURL(XS)) && 
				(!SBWebDAVCommon.__Global.CollectionURL(YS)))
			{
				Result = 1;
			}
			else if ((SBWebDAVCommon.__Global.CollectionURL(YS)) && 
				(!SBWebDAVCommon.__Global.CollectionURL(XS)))
			{
				Result = -1;
			}
			else
			{
				XSlashCount = __Global.SlashCount(XS);
				YSlashCount = __Global.SlashCount(YS);

				if (XSlashCount > YSlashCount)
				{
					Result = -1;
				}
				else if (XSlashCount < YSlashCount)
				{
					Result = 1;
				}
				else
				{
					// Equal kind and equal depth compare as equal, so the relative order of
					// siblings is not fixed by this comparer.
					Result = 0;
				}
			}

			return Result;
		}
	}

	#endregion

	#region Record TURLCopyCompare

	/// <summary>
	/// The mirror of the delete ordering: collection URLs sort first, and fewer slashes sort first.
	/// For example, "/a/" comes before "/a/b/", which comes before "/a/b/c.ics". Each target
	/// collection then exists before anything is copied into it.
	/// </summary>
	internal class TURLCopyCompare : IComparer
	{
		public int Compare(System.Object X, System.Object Y)
		{
			if (!(X is string) || !(Y is string))
			{
				throw new Exception("Operands are not strings");
			}

			long XSlashCount;
			long YSlashCount;

			string XS = (string)X;
			string YS = (string)Y;

			int Result;

			if ((SBWebDAVCommon.__Global.CollectionURL(XS)) && 
				(!SBWebDAVCommon.__Global.CollectionURL(YS)))
			{
				Result = -1;
			}
			else if ((SBWebDAVCommon.__Global.CollectionURL(YS)) && 
				(!SBWebDAVCommon.__Global.CollectionURL(XS)))
			{
				Result = 1;
			}
			else
			{
				XSlashCount = __Global.SlashCount(XS);
				YSlashCount = __Global.SlashCount(YS);

				if (XSlashCount > YSlashCount)
				{
					Result = 1;
				}
				else if (XSlashCount < YSlashCount)
				{
					Result = -1;
				}
				else
				{
					Result = 0;
				}
			}

			return Result;
		}
	}

	#endregion

	#region Record TElWebDAVInMemoryPrincipal

	/// <summary>
	/// This is an extended WebDAV principal concept, which resolves the identities objects
	/// for CALDAV and CARDDAV protocols. In particular, this object represents the set of entry points
	/// to the user account that belongs to a particular realm.
	/// </summary>
	public class TElWebDAVInMemoryPrincipal : TElWebDAVPrincipal
	{
		/// <summary>
		/// Each list holds home collection locations for the principal; the properties hand out the
		/// live list, so callers change these entries in place.
		/// </summary>
		protected internal TElStringList FAddressBookHomeSet;
		protected internal TElStringList FCalendarHomeSet;

		public TElWebDAVInMemoryPrincipal() : base()
		{
			FAddressBookHomeSet = new TElStringList();
			FCalendarHomeSet = new TElStringList();
		}

		/// <summary>
		/// Both lists are created in the constructor and owned by this object. They are freed here
		/// and the fields are left null, so the lists must not be used after Destroy.
		/// </summary>
		public override void Destroy()
		{
			object __tempObject0 = FCalendarHomeSet;
			SBUtils.__Global.FreeAndNil(ref __tempObject0);
			FCalendarHomeSet = (TElStringList)__tempObject0;
			object __tempObject1 = FAddressBookHomeSet;
			SBUtils.__Global.FreeAndNil(ref __tempObject1);
			FAddressBookHomeSet = (TElStringList)__tempObject1;
			base.Destroy();
		}

		/// <summary>
		/// Use this list to set the home set for Card DAV addressbooks.
		/// </summary>
		public TElStringList AddressBookHomeSet
		{
			get
			{
				return FAddressBookHomeSet;
			}
		}

		/// <summary>
		/// Use this list to set the home set for CAL DAV calendars.
		/// </summary>
		public TElStringList CalendarHomeSet
		{
			get
			{
				return FCalendarHomeSet;
			}
		}
	}

	#endregion

	#region TElWebDAVLimitRecurrenceSet

	public class TElWebDAVLimitRecurrenceSet : TElWebDAVTimeRangeBase
	{
		public TElWebDAVLimitRecurrenceSet() : base()
		{
		}
	}

	#endregion

	#region TElWebDAVLimitFreeBusySet

	public class TElWebDAVLimitFreeBusySet : TElWebDAVTimeRangeBase
	{
		public TElWebDAVLimitFreeBusySet() : base()
		{
		}
	}

	#endregion

	#region TElWebDAVFindMemoryLockHandle

	/// <summary>
	/// You should create an instance of this class to obtain the list of all locks found by <c><see cref="SBWebDAVServer.TElWebDAVMemoryStorageProvider.FindLocks">TElWebDAVMemoryStorageProvider.FindLocks</see></c> method.
	/// </summary>
	public class TElWebDAVFindMemoryLockHandle
	{
		/// <summary>
		/// This field should be set by user to identify the lock URL that was requested by the server.
		/// </summary>
		public string URL;

		/// <summary>
		/// This field should be set to the value of the last chunk N reached in the search.
		/// </summary>
		public int LastIndex;
	}

	#endregion
}
