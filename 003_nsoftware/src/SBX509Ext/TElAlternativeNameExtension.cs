/*
 * Represents an X.509 subject or issuer alternative name extension whose names live in a
 * TElGeneralNames collection. SetValue parses an encoded extension value into that collection, and
 * GetValue either returns a copy of the stored raw value or re-encodes the collection. GetOID
 * falls back to the subject or issuer OID chosen in the constructor when no OID has been set, and
 * SetOID accepts only those two OIDs.
 */
using SBUtils;
using SBBufferUtils;
using SBASN1;
using SBASN1Tree;
namespace SBX509Ext
{
	public class TElAlternativeNameExtension : TElCustomExtension
	{
		#pragma warning disable 1591

		protected internal TElGeneralNames FContent;
		protected internal bool FIssuerAltName;
		

		protected internal override void Clear()
		{
			object e = FContent;SBUtils.__Global.FreeAndNil(ref e);FContent = (TElGeneralNames)e;
			// Clear replaces the collection with a new empty one rather than emptying it in place,
			// so any reference taken earlier from Content no longer reflects this extension.
			FContent =  new TElGeneralNames();
		}

		protected internal override byte[] GetOID()
		{
			byte[] b = FOID;
			int c;
			if (b != null)
			{
				c = FOID.Length;
			}
			else
			{
				c = 0;
			}
			byte[] a;
			// An explicitly set OID wins; only when FOID is null or empty does FIssuerAltName
			// decide which standard OID is returned.
			if (c > 0)
				a = SBBufferUtils.__Global.CloneArray(FOID);
			else
				
				if (FIssuerAltName)
					a = SBBufferUtils.__Global.CloneArray(SBX509Ext.__Global.SB_CERT_OID_ISSUER_ALTERNATIVE_NAME);
				else
					a = SBBufferUtils.__Global.CloneArray(SBX509Ext.__Global.SB_CERT_OID_SUBJECT_ALTERNATIVE_NAME);
			return a;
		}

		protected internal override void SetOID(byte[] Value)
		{
			// Any other OID is ignored and FOID keeps its previous value.
			if (SBBufferUtils.__Global.CompareContent(Value, SBX509Ext.__Global.SB_CERT_OID_SUBJECT_ALTERNATIVE_NAME) || SBBufferUtils.__Global.CompareContent(Value, SBX509Ext.__Global.SB_CERT_OID_ISSUER_ALTERNATIVE_NAME))
				FOID = SBBufferUtils.__Global.CloneArray(Value);
		}

		protected internal override void SetValue(byte[] Value)
		{
			base.SetValue(Value);
			SBASN1Tree.TElASN1ConstrainedTag tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (tag.LoadFromBuffer(Value))
				{
					bool d;
					// The value must parse and hold exactly one top-level field that is a
					// sequence; every other case goes to RaiseInvalidExtensionError.
					if (tag.Count == 1)
					{
						d = tag.GetField(0).CheckType(SBASN1.__Global.SB_ASN1_SEQUENCE, true);
					}
					else
					{
						d = false;
					}
					if (d)
					{
						FContent.LoadFromTag(SBASN1Tree.TElASN1CustomTag.op_Implicit(tag.GetField(0)), false);
					}
					else
					{
						this.RaiseInvalidExtensionError();
					}
				}
				else
				{
					this.RaiseInvalidExtensionError();
				}
			
			}
			finally
			{
				object f = tag;SBUtils.__Global.FreeAndNil(ref f);tag = (SBASN1Tree.TElASN1ConstrainedTag)f;
			}
		}

		protected internal override byte[] GetValue()
		{
			byte[] d = FValue;
			int e;
			if (d != null)
			{
				e = FValue.Length;
			}
			else
			{
				e = 0;
			}
			byte[] a = default;
			// A non-empty FValue is returned as a copy, and Content is not re-encoded in that
			// case.
			if (e > 0)
				a = SBBufferUtils.__Global.CloneArray(FValue);
			else
			{
				SBASN1Tree.TElASN1ConstrainedTag tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
				try
				{
					FContent.SaveToTag(tag);
					int b;
					// The first SaveToBuffer call, made with an empty buffer and size 0, is used
					// to learn the needed size in b; the second call fills a buffer of that
					// length, and SetLength then trims it to the count written.
					b = 0;
					tag.SaveToBuffer(ref a, ref b);
					SBUtils.__Global.SetLength(ref a, b);
					tag.SaveToBuffer(ref a, ref b);
					SBUtils.__Global.SetLength(ref a, b);
				
				}
				finally
				{
					object c = tag;SBUtils.__Global.FreeAndNil(ref c);tag = (SBASN1Tree.TElASN1ConstrainedTag)c;
				}
			}
			return a;
		}

		#pragma warning restore 1591

		/// <summary>
        /// Initializes an instance of the class
        /// </summary>
        /// <param name="IssuerAltName">Issuer or Subject alt name. True if Issuer.</param>
        public TElAlternativeNameExtension(bool IssuerAltName) : base()
		{
			FContent =  new TElGeneralNames();
			// FIssuerAltName is read only by GetOID, where it picks the default OID.
			FIssuerAltName = IssuerAltName;

		}

		/// <summary>
        /// Releases the general names and destroys the object.
        /// </summary>
        public override void Destroy()
		{
			object a = FContent;SBUtils.__Global.FreeAndNil(ref a);FContent = (TElGeneralNames)a;
			base.Destroy();
		}

		/// <summary>
        /// Contains general names.
        /// </summary>
        public TElGeneralNames Content
		{
			get
			{
				return FContent;
			}
		}
	}
}
