/*
 * Holds one cached DNS message, keyed by the name and resource code of its first question and
 * stamped with the UTC time it was added. Entries chain into a doubly linked list through Next and
 * Prev. They order by name, ignoring case, and then by resource code. IsOlder reports whether an
 * entry has outlived a given age. Destroying an entry frees the message it owns.
 */
using System;
using SBDNSCommon;
using SBUtils;
using SBBaseClasses;
using SBRR;


namespace SBDNSSEC
{
	internal class TElDNSCacheEntry : TSBDisposableBase
	{
		protected internal System.DateTime FAdded;
		protected internal TElDNSCacheEntry FEntryNext;
		protected internal TElDNSCacheEntry FEntryPrev;
		protected internal string FName;
		protected internal ushort FResourceCode;
		protected internal TElDNSMessage FValue;

		/// <summary>
		/// Orders entries by name, ignoring case, then by resource code ascending. A non-zero name
		/// result is returned as is. For example, two entries for the same name with codes 1 and 28
		/// give -1.
		/// </summary>
		protected internal static int Compare(TElDNSCacheEntry Entry1, TElDNSCacheEntry Entry2)
		{
			int result;
			result = SBStrUtils.__Global.StringCompareIgnoreCase(Entry1.Name, Entry2.Name);
			if (result != 0)
			{
				return result;
			}
			if (Entry1.ResourceCode == Entry2.ResourceCode)
			{
				return result;
			}
			if (Entry1.ResourceCode < Entry2.ResourceCode)
			{
				result = -1;
			}
			else
			{
				result = 1;
			}
			return result;
		}

		/// <summary>
		/// Uses the same ordering as the static overload, but compares this entry against a name
		/// and code directly, so no entry has to be built for a lookup.
		/// </summary>
		protected internal int Compare(string Name, ushort ResourceCode)
		{
			int result;
			result = SBStrUtils.__Global.StringCompareIgnoreCase(FName, Name);
			if (result != 0)
			{
				return result;
			}
			if (FResourceCode == ResourceCode)
			{
				return result;
			}
			if (FResourceCode < ResourceCode)
			{
				result = -1;
			}
			else
			{
				result = 1;
			}
			return result;
		}

		/// <summary>
		/// True only once the current UTC time is past the added time plus Seconds. For example,
		/// with an entry added at 10:00:00 and Seconds of 60, the result turns true after 10:01:00.
		/// A zero or negative Seconds never reports the entry as old.
		/// </summary>
		protected internal bool IsOlder(int Seconds)
		{
			bool result;
			if (Seconds > 0)
			{
				result = SBDateUtils.__Global.DateTimeCompare(SBDateUtils.__Global.DateTimeUtcNow(), SBDateUtils.__Global.DateTimeAddSeconds(FAdded, Seconds)) > 0;
			}
			else
			{
				result = false;
			}
			return result;
		}

		public TElDNSCacheEntry(TElDNSMessage AMessage)
		{
			// The key is read from the first question, so the message must carry at least one
			// question.
			FResourceCode = (ushort)AMessage.Questions[0].ResourceCode;
			FName = AMessage.Questions[0].Name;
			FAdded = SBDateUtils.__Global.DateTimeUtcNow();
			FValue = AMessage;
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FName);
			object value = FValue;
			SBUtils.__Global.FreeAndNil(ref value);
			FValue = (TElDNSMessage)value;
			// Clears only this entry's own links; the neighbouring entries keep their pointers to
			// it.
			FEntryNext = null;
			Prev = null;
			base.Destroy();
		}
		public System.DateTime Added { get => FAdded;
			set => FAdded = value; }
		public TElDNSCacheEntry Next { get => FEntryNext;
			set => FEntryNext = value; }
		public TElDNSCacheEntry Prev { get => FEntryPrev;
			set => FEntryPrev = value; }
		public string Name { get => FName; }
		public ushort ResourceCode { get => FResourceCode; }
		public TElDNSMessage Value { get => FValue;
			set => FValue = value; }
	}

}
