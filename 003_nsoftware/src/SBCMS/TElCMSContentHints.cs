/*
 * Models a CMS content-hints attribute that holds an optional text description and a content-type
 * identifier, and converts them to and from a DER SEQUENCE. Changing either field through the
 * property setters marks the cached encoding as stale, so the next GetValue call rebuilds it.
 * SetValue parses incoming bytes back into the fields and marks the cached encoding as current.
 */
using System;
using SBASN1Tree;

namespace SBCMS
{
	public class TElCMSContentHints : TElCMSProperty
	{
		private const int SB_ASN1_SEQUENCE = 48;
		private const int SB_ASN1_UTF8STRING = 12;
		private const int SB_ASN1_OBJECT = 6;
		private const int SB_CMS_ERROR_INVALID_CONTENT_HINTS = 9236;

		protected internal string FContentDescription;
		protected internal byte[] FContentType;
		/// <summary>
		/// Returns the content-hints OID that identifies this attribute type.
		/// </summary>
		protected internal override byte[] GetObjectID()
		{
			byte[] result = SBConstants.__Global.SB_OID_CONTENT_HINTS;
			return result;
		}

		/// <summary>
		/// Re-encodes only when a setter has flagged a change; otherwise it returns a copy of the
		/// cached FValue. The caller always receives its own array.
		/// </summary>
		protected internal override byte[] GetValue()
		{
			TElASN1ConstrainedTag Tag = null;
			TElASN1SimpleTag SubTag = null;
			int L = 0;
			byte[] BVal = null;
			byte[] result = null;
			if (FRecalculateValue)
			{
				Tag = TElASN1ConstrainedTag.CreateInstance();
				try
				{
					Tag.TagId = SB_ASN1_SEQUENCE;
					// The description is optional: a null or empty string writes only the OBJECT
					// field. A description such as "Doc" instead adds a UTF8String with 3 content
					// bytes before it.
					if (!string.IsNullOrEmpty(FContentDescription))
					{
						SubTag = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
						SubTag.TagId = SB_ASN1_UTF8STRING;
						SubTag.Content = SBStrUtils.__Global.StrToUTF8(FContentDescription);
					}
					SubTag = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
					SubTag.TagId = SB_ASN1_OBJECT;
					SubTag.Content = FContentType;
					// Sizing pattern: the call with L = 0 reports the needed length in L, the
					// buffer is sized to it, and the second call writes into it. The final
					// SetLength trims BVal to the written length.
					L = 0;
					Tag.SaveToBuffer(ref BVal, ref L);
					SBUtils.__Global.SetLength(ref BVal, L);
					Tag.SaveToBuffer(ref BVal, ref L);
					SBUtils.__Global.SetLength(ref BVal, L);
				}
				finally
				{
					object TagRef = Tag;
					SBUtils.__Global.FreeAndNil(ref TagRef);
				}
				// Keeps a separate copy as the cache, so the array returned to the caller does not
				// alias FValue.
				FValue = SBBufferUtils.__Global.CloneArray(BVal);
			}
			else
			{
				BVal = SBBufferUtils.__Global.CloneArray(FValue);
			}
			result = BVal;
			return result;
		}

		/// <summary>
		/// Fields are cleared first, so buffers that fail to load or that omit an element leave
		/// them empty. A loaded buffer whose top level is not exactly one SEQUENCE raises
		/// EElCMSError.
		/// </summary>
		protected internal override void SetValue(byte[] Value)
		{
			FContentDescription = "";
			FContentType = SBUtils.__Global.EmptyArray();
			base.SetValue(Value);
			TElASN1ConstrainedTag Tag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (Tag.LoadFromBuffer(Value))
				{
					int I = 0;
					TElASN1ConstrainedTag ASeq = null;
					if ((Tag.Count != 1) || !Tag.GetField(0).CheckType(SB_ASN1_SEQUENCE, true))
					{
						throw new EElCMSError(SB_CMS_ERROR_INVALID_CONTENT_HINTS, "Invalid content hints");
					}
					
					I = 0;
					ASeq = Tag.GetField(0) as TElASN1ConstrainedTag;
					if ((I < ASeq.Count) && ASeq.GetField(I).CheckType(SB_ASN1_UTF8STRING, false))
					{
						FContentDescription = SBStrUtils.__Global.UTF8ToStr((ASeq.GetField(I) as TElASN1SimpleTag).Content);
						I++;
					}
					
					if ((I < ASeq.Count) && ASeq.GetField(I).CheckType(SB_ASN1_OBJECT, false))
					{
						FContentType = (ASeq.GetField(I) as TElASN1SimpleTag).Content;
					}
				}
			}
			finally
			{
				object TagRef = Tag;
				SBUtils.__Global.FreeAndNil(ref TagRef);
			}
			FRecalculateValue = false;
		}

		/// <summary>
		/// Setting the flag makes the next GetValue rebuild the encoding from the fields.
		/// </summary>
		protected internal void SetContentDescription(string Value)
		{
			FContentDescription = Value;
			FRecalculateValue = true;
		}

		protected internal void SetContentType(byte[] Value)
		{
			// Stores a copy, so later changes to the caller's array do not alter the attribute.
			FContentType = SBBufferUtils.__Global.CloneArray(Value);
			FRecalculateValue = true;
		}


		public TElCMSContentHints() : base()
		{
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FContentDescription);
			SBUtils.__Global.ReleaseArray(ref FContentType);
			base.Destroy();
		}

		public string ContentDescription
		{
			get
			{
				return FContentDescription;
			}
			set
			{
				SetContentDescription(value);
			}
		}

		public byte[] ContentType
		{
			get
			{
				return FContentType;
			}
			set
			{
				SetContentType(value);
			}
		}

	} // class TElCMSContentHints
} // namespace SBCMS
