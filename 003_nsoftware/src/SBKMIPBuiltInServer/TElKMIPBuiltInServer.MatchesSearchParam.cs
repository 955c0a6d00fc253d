/*
 * Gives the built-in KMIP server a before event and an after event around each of its operations
 * (listing, fetching and removing objects, reading, adding and modifying attributes, encrypting,
 * decrypting, signing, verifying, hashing, MAC and MAC verification, and lease requests), and
 * tests a stored value against one search criterion. Each event keeps its subscribers in a
 * protected internal multicast delegate field that starts as null, and its custom add and remove
 * accessors rebuild that field with Delegate.Combine and Delegate.Remove. MatchesSearchParam picks
 * its comparison from the criterion's DataType. Where needed it decodes the raw value bytes with
 * the class's GetIntegerValue, GetDateTimeValue and GetBooleanValue helpers, and it returns true
 * only when the value meets the criterion.
 */
using System;
using SBKMIPServer;

namespace SBKMIPBuiltInServer
{
	public partial class TElKMIPBuiltInServer : TElKMIPBaseServer
	{
		/// <summary>
		/// Each field here holds the combined handler chain for one event, and null means nothing
		/// is subscribed, so code that raises an event must test for null before invoking it. Being
		/// protected internal, these fields can also be read or assigned directly by derived
		/// classes and the assembly, bypassing the accessors below.
		/// </summary>
		protected internal TSBKMIPBuiltInBeforeListEvent FOnBeforeList = null;
		
		protected internal TSBKMIPBuiltInAfterListEvent FOnAfterList = null;
		
		protected internal TSBKMIPBuiltInBeforeGetObjectEvent FOnBeforeGetObject = null;
		
		protected internal TSBKMIPBuiltInAfterGetObjectEvent FOnAfterGetObject = null;
		
		protected internal TSBKMIPBuiltInBeforeRemoveObjectEvent FOnBeforeRemoveObject = null;
		
		protected internal TSBKMIPBuiltInAfterRemoveObjectEvent FOnAfterRemoveObject = null;
		
		protected internal TSBKMIPBuiltInBeforeGetAttributesEvent FOnBeforeGetAttributes = null;
		
		protected internal TSBKMIPBuiltInAfterGetAttributesEvent FOnAfterGetAttributes = null;
		
		protected internal TSBKMIPBuiltInBeforeAddAttributeEvent FOnBeforeAddAttribute = null;
		
		protected internal TSBKMIPBuiltInAfterAddAttributeEvent FOnAfterAddAttribute = null;
		
		protected internal TSBKMIPBuiltInBeforeModifyAttributeEvent FOnBeforeModifyAttribute = null;
		
		protected internal TSBKMIPBuiltInAfterModifyAttributeEvent FOnAfterModifyAttribute = null;
		
		/// <summary>
		/// The encrypt, decrypt, sign, verify, hash and MAC pairs follow the same field layout as
		/// the object and attribute pairs above; only the delegate types differ.
		/// </summary>
		protected internal TSBKMIPBuiltInBeforeEncryptEvent FOnBeforeEncrypt = null;
		
		protected internal TSBKMIPBuiltInAfterEncryptEvent FOnAfterEncrypt = null;
		
		protected internal TSBKMIPBuiltInBeforeDecryptEvent FOnBeforeDecrypt = null;
		
		protected internal TSBKMIPBuiltInAfterDecryptEvent FOnAfterDecrypt = null;
		
		protected internal TSBKMIPBuiltInBeforeSignEvent FOnBeforeSign = null;
		
		protected internal TSBKMIPBuiltInAfterSignEvent FOnAfterSign = null;
		
		protected internal TSBKMIPBuiltInBeforeVerifyEvent FOnBeforeVerify = null;
		
		protected internal TSBKMIPBuiltInAfterVerifyEvent FOnAfterVerify = null;
		
		protected internal TSBKMIPBuiltInBeforeHashEvent FOnBeforeHash = null;
		
		protected internal TSBKMIPBuiltInAfterHashEvent FOnAfterHash = null;
		
		protected internal TSBKMIPBuiltInBeforeMACEvent FOnBeforeMAC = null;
		
		protected internal TSBKMIPBuiltInAfterMACEvent FOnAfterMAC = null;
		
		protected internal TSBKMIPBuiltInBeforeVerifyMACEvent FOnBeforeVerifyMAC = null;
		
		protected internal TSBKMIPBuiltInAfterVerifyMACEvent FOnAfterVerifyMAC = null;
		
		/// <summary>
		/// The lease pair is the last of the fields; each field is paired with exactly one public
		/// event below.
		/// </summary>
		protected internal TSBKMIPBuiltInBeforeObtainLeaseEvent FOnBeforeObtainLease = null;
		
		protected internal TSBKMIPBuiltInAfterObtainLeaseEvent FOnAfterObtainLease = null;
		
		/// <summary>
		/// The custom accessors write straight to the backing field. Combine appends the new
		/// handler to the existing chain, or returns the handler itself when the field is still
		/// null. The cast is needed because Combine returns the untyped Delegate base.
		/// </summary>
		public event TSBKMIPBuiltInBeforeListEvent OnBeforeList
		{
			add
			{
				FOnBeforeList = (TSBKMIPBuiltInBeforeListEvent)Delegate.Combine(FOnBeforeList, value);
			}
			remove
			{
				// Remove drops the last matching occurrence of the handler. Removing the only
				// handler sets the field back to null, and removing one that was never added
				// leaves the chain unchanged.
				FOnBeforeList = (TSBKMIPBuiltInBeforeListEvent)Delegate.Remove(FOnBeforeList, value);
			}
		}

		/// <summary>
		/// Every event from here on repeats the add and remove scheme of OnBeforeList against its
		/// own field.
		/// </summary>
		public event TSBKMIPBuiltInAfterListEvent OnAfterList
		{
			add
			{
				FOnAfterList = (TSBKMIPBuiltInAfterListEvent)Delegate.Combine(FOnAfterList, value);
			}
			remove
			{
				FOnAfterList = (TSBKMIPBuiltInAfterListEvent)Delegate.Remove(FOnAfterList, value);
			}
		}

		public event TSBKMIPBuiltInBeforeGetObjectEvent OnBeforeGetObject
		{
			add
			{
				FOnBeforeGetObject = (TSBKMIPBuiltInBeforeGetObjectEvent)Delegate.Combine(FOnBeforeGetObject, value);
			}
			remove
			{
				FOnBeforeGetObject = (TSBKMIPBuiltInBeforeGetObjectEvent)Delegate.Remove(FOnBeforeGetObject, value);
			}
		}

		public event TSBKMIPBuiltInAfterGetObjectEvent OnAfterGetObject
		{
			add
			{
				FOnAfterGetObject = (TSBKMIPBuiltInAfterGetObjectEvent)Delegate.Combine(FOnAfterGetObject, value);
			}
			remove
			{
				FOnAfterGetObject = (TSBKMIPBuiltInAfterGetObjectEvent)Delegate.Remove(FOnAfterGetObject, value);
			}
		}

		public event TSBKMIPBuiltInBeforeRemoveObjectEvent OnBeforeRemoveObject
		{
			add
			{
				FOnBeforeRemoveObject = (TSBKMIPBuiltInBeforeRemoveObjectEvent)Delegate.Combine(FOnBeforeRemoveObject, value);
			}
			remove
			{
				FOnBeforeRemoveObject = (TSBKMIPBuiltInBeforeRemoveObjectEvent)Delegate.Remove(FOnBeforeRemoveObject, value);
			}
		}

		public event TSBKMIPBuiltInAfterRemoveObjectEvent OnAfterRemoveObject
		{
			add
			{
				FOnAfterRemoveObject = (TSBKMIPBuiltInAfterRemoveObjectEvent)Delegate.Combine(FOnAfterRemoveObject, value);
			}
			remove
			{
				FOnAfterRemoveObject = (TSBKMIPBuiltInAfterRemoveObjectEvent)Delegate.Remove(FOnAfterRemoveObject, value);
			}
		}

		public event TSBKMIPBuiltInBeforeGetAttributesEvent OnBeforeGetAttributes
		{
			add
			{
				FOnBeforeGetAttributes = (TSBKMIPBuiltInBeforeGetAttributesEvent)Delegate.Combine(FOnBeforeGetAttributes, value);
			}
			remove
			{
				FOnBeforeGetAttributes = (TSBKMIPBuiltInBeforeGetAttributesEvent)Delegate.Remove(FOnBeforeGetAttributes, value);
			}
		}

		public event TSBKMIPBuiltInAfterGetAttributesEvent OnAfterGetAttributes
		{
			add
			{
				FOnAfterGetAttributes = (TSBKMIPBuiltInAfterGetAttributesEvent)Delegate.Combine(FOnAfterGetAttributes, value);
			}
			remove
			{
				FOnAfterGetAttributes = (TSBKMIPBuiltInAfterGetAttributesEvent)Delegate.Remove(FOnAfterGetAttributes, value);
			}
		}

		public event TSBKMIPBuiltInBeforeAddAttributeEvent OnBeforeAddAttribute
		{
			add
			{
				FOnBeforeAddAttribute = (TSBKMIPBuiltInBeforeAddAttributeEvent)Delegate.Combine(FOnBeforeAddAttribute, value);
			}
			remove
			{
				FOnBeforeAddAttribute = (TSBKMIPBuiltInBeforeAddAttributeEvent)Delegate.Remove(FOnBeforeAddAttribute, value);
			}
		}

		public event TSBKMIPBuiltInAfterAddAttributeEvent OnAfterAddAttribute
		{
			add
			{
				FOnAfterAddAttribute = (TSBKMIPBuiltInAfterAddAttributeEvent)Delegate.Combine(FOnAfterAddAttribute, value);
			}
			remove
			{
				FOnAfterAddAttribute = (TSBKMIPBuiltInAfterAddAttributeEvent)Delegate.Remove(FOnAfterAddAttribute, value);
			}
		}

		public event TSBKMIPBuiltInBeforeModifyAttributeEvent OnBeforeModifyAttribute
		{
			add
			{
				FOnBeforeModifyAttribute = (TSBKMIPBuiltInBeforeModifyAttributeEvent)Delegate.Combine(FOnBeforeModifyAttribute, value);
			}
			remove
			{
				FOnBeforeModifyAttribute = (TSBKMIPBuiltInBeforeModifyAttributeEvent)Delegate.Remove(FOnBeforeModifyAttribute, value);
			}
		}

		public event TSBKMIPBuiltInAfterModifyAttributeEvent OnAfterModifyAttribute
		{
			add
			{
				FOnAfterModifyAttribute = (TSBKMIPBuiltInAfterModifyAttributeEvent)Delegate.Combine(FOnAfterModifyAttribute, value);
			}
			remove
			{
				FOnAfterModifyAttribute = (TSBKMIPBuiltInAfterModifyAttributeEvent)Delegate.Remove(FOnAfterModifyAttribute, value);
			}
		}

		public event TSBKMIPBuiltInBeforeEncryptEvent OnBeforeEncrypt
		{
			add
			{
				FOnBeforeEncrypt = (TSBKMIPBuiltInBeforeEncryptEvent)Delegate.Combine(FOnBeforeEncrypt, value);
			}
			remove
			{
				FOnBeforeEncrypt = (TSBKMIPBuiltInBeforeEncryptEvent)Delegate.Remove(FOnBeforeEncrypt, value);
			}
		}

		public event TSBKMIPBuiltInAfterEncryptEvent OnAfterEncrypt
		{
			add
			{
				FOnAfterEncrypt = (TSBKMIPBuiltInAfterEncryptEvent)Delegate.Combine(FOnAfterEncrypt, value);
			}
			remove
			{
				FOnAfterEncrypt = (TSBKMIPBuiltInAfterEncryptEvent)Delegate.Remove(FOnAfterEncrypt, value);
			}
		}

		public event TSBKMIPBuiltInBeforeDecryptEvent OnBeforeDecrypt
		{
			add
			{
				FOnBeforeDecrypt = (TSBKMIPBuiltInBeforeDecryptEvent)Delegate.Combine(FOnBeforeDecrypt, value);
			}
			remove
			{
				FOnBeforeDecrypt = (TSBKMIPBuiltInBeforeDecryptEvent)Delegate.Remove(FOnBeforeDecrypt, value);
			}
		}

		public event TSBKMIPBuiltInAfterDecryptEvent OnAfterDecrypt
		{
			add
			{
				FOnAfterDecrypt = (TSBKMIPBuiltInAfterDecryptEvent)Delegate.Combine(FOnAfterDecrypt, value);
			}
			remove
			{
				FOnAfterDecrypt = (TSBKMIPBuiltInAfterDecryptEvent)Delegate.Remove(FOnAfterDecrypt, value);
			}
		}

		public event TSBKMIPBuiltInBeforeSignEvent OnBeforeSign
		{
			add
			{
				FOnBeforeSign = (TSBKMIPBuiltInBeforeSignEvent)Delegate.Combine(FOnBeforeSign, value);
			}
			remove
			{
				FOnBeforeSign = (TSBKMIPBuiltInBeforeSignEvent)Delegate.Remove(FOnBeforeSign, value);
			}
		}

		public event TSBKMIPBuiltInAfterSignEvent OnAfterSign
		{
			add
			{
				FOnAfterSign = (TSBKMIPBuiltInAfterSignEvent)Delegate.Combine(FOnAfterSign, value);
			}
			remove
			{
				FOnAfterSign = (TSBKMIPBuiltInAfterSignEvent)Delegate.Remove(FOnAfterSign, value);
			}
		}

		public event TSBKMIPBuiltInBeforeVerifyEvent OnBeforeVerify
		{
			add
			{
				FOnBeforeVerify = (TSBKMIPBuiltInBeforeVerifyEvent)Delegate.Combine(FOnBeforeVerify, value);
			}
			remove
			{
				FOnBeforeVerify = (TSBKMIPBuiltInBeforeVerifyEvent)Delegate.Remove(FOnBeforeVerify, value);
			}
		}

		public event TSBKMIPBuiltInAfterVerifyEvent OnAfterVerify
		{
			add
			{
				FOnAfterVerify = (TSBKMIPBuiltInAfterVerifyEvent)Delegate.Combine(FOnAfterVerify, value);
			}
			remove
			{
				FOnAfterVerify = (TSBKMIPBuiltInAfterVerifyEvent)Delegate.Remove(FOnAfterVerify, value);
			}
		}

		public event TSBKMIPBuiltInBeforeHashEvent OnBeforeHash
		{
			add
			{
				FOnBeforeHash = (TSBKMIPBuiltInBeforeHashEvent)Delegate.Combine(FOnBeforeHash, value);
			}
			remove
			{
				FOnBeforeHash = (TSBKMIPBuiltInBeforeHashEvent)Delegate.Remove(FOnBeforeHash, value);
			}
		}

		public event TSBKMIPBuiltInAfterHashEvent OnAfterHash
		{
			add
			{
				FOnAfterHash = (TSBKMIPBuiltInAfterHashEvent)Delegate.Combine(FOnAfterHash, value);
			}
			remove
			{
				FOnAfterHash = (TSBKMIPBuiltInAfterHashEvent)Delegate.Remove(FOnAfterHash, value);
			}
		}

		public event TSBKMIPBuiltInBeforeMACEvent OnBeforeMAC
		{
			add
			{
				FOnBeforeMAC = (TSBKMIPBuiltInBeforeMACEvent)Delegate.Combine(FOnBeforeMAC, value);
			}
			remove
			{
				FOnBeforeMAC = (TSBKMIPBuiltInBeforeMACEvent)Delegate.Remove(FOnBeforeMAC, value);
			}
		}

		public event TSBKMIPBuiltInAfterMACEvent OnAfterMAC
		{
			add
			{
				FOnAfterMAC = (TSBKMIPBuiltInAfterMACEvent)Delegate.Combine(FOnAfterMAC, value);
			}
			remove
			{
				FOnAfterMAC = (TSBKMIPBuiltInAfterMACEvent)Delegate.Remove(FOnAfterMAC, value);
			}
		}

		public event TSBKMIPBuiltInBeforeVerifyMACEvent OnBeforeVerifyMAC
		{
			add
			{
				FOnBeforeVerifyMAC = (TSBKMIPBuiltInBeforeVerifyMACEvent)Delegate.Combine(FOnBeforeVerifyMAC, value);
			}
			remove
			{
				FOnBeforeVerifyMAC = (TSBKMIPBuiltInBeforeVerifyMACEvent)Delegate.Remove(FOnBeforeVerifyMAC, value);
			}
		}

		public event TSBKMIPBuiltInAfterVerifyMACEvent OnAfterVerifyMAC
		{
			add
			{
				FOnAfterVerifyMAC = (TSBKMIPBuiltInAfterVerifyMACEvent)Delegate.Combine(FOnAfterVerifyMAC, value);
			}
			remove
			{
				FOnAfterVerifyMAC = (TSBKMIPBuiltInAfterVerifyMACEvent)Delegate.Remove(FOnAfterVerifyMAC, value);
			}
		}

		public event TSBKMIPBuiltInBeforeObtainLeaseEvent OnBeforeObtainLease
		{
			add
			{
				FOnBeforeObtainLease = (TSBKMIPBuiltInBeforeObtainLeaseEvent)Delegate.Combine(FOnBeforeObtainLease, value);
			}
			remove
			{
				FOnBeforeObtainLease = (TSBKMIPBuiltInBeforeObtainLeaseEvent)Delegate.Remove(FOnBeforeObtainLease, value);
			}
		}

		/// <summary>
		/// As with every event in this file, adding the same handler twice makes it run twice,
		/// because Combine keeps duplicates in the chain.
		/// </summary>
		public event TSBKMIPBuiltInAfterObtainLeaseEvent OnAfterObtainLease
		{
			add
			{
				FOnAfterObtainLease = (TSBKMIPBuiltInAfterObtainLeaseEvent)Delegate.Combine(FOnAfterObtainLease, value);
			}
			remove
			{
				FOnAfterObtainLease = (TSBKMIPBuiltInAfterObtainLeaseEvent)Delegate.Remove(FOnAfterObtainLease, value);
			}
		}

		/// <summary>
		/// Returns whether the raw attribute bytes in Value satisfy SearchParam. DataType is
		/// switched on as a plain integer, so any DataType outside 0 to 4 yields false rather than
		/// an exception.
		/// </summary>
		internal bool MatchesSearchParam(TElKMIPSearchParam SearchParam, byte[] Value)
		{
			int intValue;
			// hour, minute, second and msec only receive the time parts of each decode. They are
			// overwritten by every DecodeDateTime call and never read.
			ushort valueYear, valueMonth, valueDay, minYear, minMonth, minDay, maxYear, maxMonth, maxDay, hour, minute, second, msec;
			bool result;
			switch ((int)SearchParam.DataType)
			{
				case 0:
					// Case 0 compares the criterion's string against the value bytes turned into a
					// string by StringOfBytes.
					result = SBStrUtils.__Global.StringEquals(SearchParam.StringValue, SBUtils.__Global.StringOfBytes(Value));
					break;
				case 1:
					// Count selects exact or range matching. Exactly 1 tests equality with
					// MinIntValue, and any other count, including 0, tests the inclusive range
					// MinIntValue to MaxIntValue. For example, with min 5 and max 10 a value of 10
					// matches, but with Count 1 and min 5 only 5 matches.
					intValue = GetIntegerValue(Value);
					if ((int)SearchParam.Count == 1)
					{
						result = (int)SearchParam.MinIntValue == intValue;
					}
					else
					{
						result = (int)SearchParam.MinIntValue <= intValue && SearchParam.MaxIntValue >= intValue;
					}
					break;
				case 2:
					// Dates are compared by calendar day only, because the time parts are decoded
					// and ignored. Two values on the same day but at different hours therefore
					// count as equal.
					SBDateUtils.__Global.DecodeDateTime(GetDateTimeValue(Value), out valueYear, out valueMonth, out valueDay, out hour, out minute, out second, out msec);
					if ((int)SearchParam.Count == 1)
					{
						SBDateUtils.__Global.DecodeDateTime(SearchParam.MinDateTimeValue, out minYear, out minMonth, out minDay, out hour, out minute, out second, out msec);
						// In the single-value form, the value must fall on the same year, month
						// and day as MinDateTimeValue.
						result = minYear == valueYear && minMonth == valueMonth && minDay == valueDay;
					}
					else
					{
						SBDateUtils.__Global.DecodeDateTime(SearchParam.MinDateTimeValue, out minYear, out minMonth, out minDay, out hour, out minute, out second, out msec);
						SBDateUtils.__Global.DecodeDateTime(SearchParam.MaxDateTimeValue, out maxYear, out maxMonth, out maxDay, out hour, out minute, out second, out msec);
						// Year, then month, then day are compared in order, inclusive at both
						// ends. Example: take min month 3 day 15 and max month 5 day 1 of one
						// year, with a value of month 4 day 30 of that year. The lower test passes
						// on minMonth < valueMonth and the upper test on maxMonth > valueMonth, so
						// it matches. Month 5 day 2 fails the upper day test, because 1 >= 2 is
						// false.
						result = (minYear < valueYear || (minYear == valueYear && minMonth < valueMonth) || (minYear == valueYear && minMonth == valueMonth && minDay <= valueDay)) && (maxYear > valueYear || (maxYear == valueYear && maxMonth > valueMonth) || (maxYear == valueYear && maxMonth == valueMonth && maxDay >= valueDay));
					}
					break;
				case 3:
					// Case 3 decodes Value as a boolean and requires it to equal BoolValue.
					result = SearchParam.BoolValue == GetBooleanValue(Value);
					break;
				case 4:
					// Case 4 compares the raw bytes with ByteValue through CompareContent, without
					// decoding them.
					result = SBBufferUtils.__Global.CompareContent(SearchParam.ByteValue, Value);
					break;
				default:
					// Data types without a case never match, so a search on them excludes every
					// object.
					result = false;
					break;
			}
			return result;
		}
	}
}
