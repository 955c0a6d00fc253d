/*
 * Holds the Authority Key Identifier extension of a CRL as three optional parts (a key identifier,
 * a set of general names for the issuer, and a serial number) and converts them to and from their
 * DER form. SetValue parses the encoded SEQUENCE into the fields, and GetValue rebuilds a SEQUENCE
 * that contains only the parts that are present. Whether the issuer names are written depends on
 * the IssuerSet flag alone: parsing sets it when a [1] element is found, and Clear resets it. The
 * general names object is created in the constructor, freed in Destroy, and handed out directly,
 * so callers fill it in place.
 */
using System;
using SBX509Ext;
using SBUtils;
using SBTypes;
using SBASN1;
using SBASN1Tree;

namespace SBCRL
{
	/// <summary>
	/// This class represents the Authority Key Identifier extension for CRLs.
	/// </summary>
	public class TElAuthorityKeyIdentifierCRLExtension : SBX509Ext.TElCustomExtension
	{
		/// <summary>
		/// Content octets of the [0] element; an empty array means GetValue writes no key
		/// identifier.
		/// </summary>
		internal byte[] FKeyIdentifier;
		internal SBX509Ext.TElGeneralNames FAuthorityCertIssuer;
		internal byte[] FAuthorityCertSerial;
		/// <summary>
		/// Backs IssuerSet and alone decides whether GetValue emits the [1] issuer element, even
		/// when FAuthorityCertIssuer holds names.
		/// </summary>
		internal bool FSaveIssuer;

		/// <summary>
		/// IssuerSet is reset as well, so a later GetValue does not write an issuer element for the
		/// emptied names.
		/// </summary>
		protected internal override void Clear()
		{
			SBUtils.__Global.SetLength(ref FKeyIdentifier, 0);
			SBUtils.__Global.SetLength(ref FAuthorityCertSerial, 0);
			FAuthorityCertIssuer.Clear();
			this.IssuerSet = false;
		}

		protected internal override byte[] GetOID()
		{
			byte[] result = SBConstants.__Global.SB_OID_EXT_AUTHORITYKEYIDENTIFIER;
			return result;
		}

		/// <summary>
		/// The OID is fixed by GetOID, so a value given here has no effect.
		/// </summary>
		protected internal override void SetOID(byte[] Value)
		{
		}

		protected internal override void SetValue(byte[] Value)
		{
			base.SetValue(Value);
			SBASN1Tree.TElASN1ConstrainedTag ValueTag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				// The value must parse and hold exactly one constructed SEQUENCE (tag 48, 0x30);
				// anything else raises the invalid extension error.
				if (ValueTag.LoadFromBuffer(Value))
				{
					if ((ValueTag.Count == 1) && ValueTag.GetField(0).CheckType(48, true))
					{
						SBASN1Tree.TElASN1ConstrainedTag Seq = SBASN1Tree.TElASN1CustomTag.op_Implicit(ValueTag.GetField(0));
						int I = 0;
						if ((I < Seq.Count) && Seq.GetField(I).CheckType(128, false))
						{
							FKeyIdentifier = (SBASN1Tree.TElASN1CustomTag.op_Implicit(Seq.GetField(I))).Content;
							I++;
						}
						if ((I < Seq.Count) && Seq.GetField(I).CheckType(161, true))
						{
							FAuthorityCertIssuer.LoadFromTag(SBASN1Tree.TElASN1CustomTag.op_Implicit(Seq.GetField(I)), true);
							this.IssuerSet = true;
							I++;
						}
						if ((I < Seq.Count) && Seq.GetField(I).CheckType(130, false))
						{
							FAuthorityCertSerial = (SBASN1Tree.TElASN1CustomTag.op_Implicit(Seq.GetField(I))).Content;
						}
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
				object __tmpValueTag = (object)ValueTag; SBUtils.__Global.FreeAndNil(ref __tmpValueTag); ValueTag = (SBASN1Tree.TElASN1ConstrainedTag)__tmpValueTag;
			}
		}

		/// <summary>
		/// A new SEQUENCE is built on each call. For example, a 20-byte key identifier and a 3-byte
		/// serial with IssuerSet false encode as a 0x80 element of 20 bytes followed by a 0x82
		/// element of 3 bytes.
		/// </summary>
		protected internal override byte[] GetValue()
		{
			SBASN1Tree.TElASN1ConstrainedTag Val = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			Val.TagId = 48;
			if (SBUtils.__Global.GetLength(FKeyIdentifier) > 0)
			{
				SBASN1Tree.TElASN1SimpleTag SKITag = SBASN1Tree.TElASN1CustomTag.op_Implicit(Val.GetField(Val.AddField(false)));
				SKITag.TagId = 128;
				SKITag.Content = SBBufferUtils.__Global.CloneArray(FKeyIdentifier);
			}
			if (FSaveIssuer)
			{
				SBASN1Tree.TElASN1ConstrainedTag AIntTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(Val.GetField(Val.AddField(true)));
				FAuthorityCertIssuer.SaveToTag(AIntTag);
				// TagId is set after SaveToTag, so the element carries the [1] tag 0xA1 whatever
				// tag SaveToTag gave it.
				AIntTag.TagId = 161;
			}
			if (SBUtils.__Global.GetLength(FAuthorityCertSerial) > 0)
			{
				SBASN1Tree.TElASN1SimpleTag SerialTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(Val.GetField(Val.AddField(false)));
				SerialTag.TagId = 130;
				SerialTag.Content = SBBufferUtils.__Global.CloneArray(FAuthorityCertSerial);
			}
			int ExtLen = 0;
			byte[] Result = null;
			// The first SaveToBuffer runs against an empty buffer to get the needed size in
			// ExtLen; the buffer is then sized, written, and trimmed to the length actually
			// written.
			SBUtils.__Global.SetLength(ref Result, 0);
			Val.SaveToBuffer(ref Result, ref ExtLen);
			SBUtils.__Global.SetLength(ref Result, ExtLen);
			Val.SaveToBuffer(ref Result, ref ExtLen);
			SBUtils.__Global.SetLength(ref Result, ExtLen);
			object __tmpVal = (object)Val; SBUtils.__Global.FreeAndNil(ref __tmpVal); Val = (SBASN1Tree.TElASN1ConstrainedTag)__tmpVal;
			return Result;
		}

		/// <summary>
		/// The setters store a copy of the given array, while the getters return the stored array
		/// itself.
		/// </summary>
		protected internal void SetKeyIdentifier(byte[] V)
		{
			FKeyIdentifier = SBBufferUtils.__Global.CloneArray(V);
		}

		protected internal void SetAuthorityCertSerial(byte[] V)
		{
			FAuthorityCertSerial = SBBufferUtils.__Global.CloneArray(V);
		}

		public TElAuthorityKeyIdentifierCRLExtension() : base()
		{
			FAuthorityCertIssuer = new SBX509Ext.TElGeneralNames();
			this.IssuerSet = false;
		}

		public override void Destroy()
		{
			object __tmpFAuthorityCertIssuer = (object)FAuthorityCertIssuer; SBUtils.__Global.FreeAndNil(ref __tmpFAuthorityCertIssuer); FAuthorityCertIssuer = (SBX509Ext.TElGeneralNames)__tmpFAuthorityCertIssuer;
			base.Destroy();
		}

		/// <summary>
		/// Value of the Key Identifier field.
		/// </summary>
		public byte[] KeyIdentifier
		{
			get
			{
				return FKeyIdentifier;
			}
			set
			{
				this.SetKeyIdentifier(value);
			}
		}
		/// <summary>
		/// Value of the Authority Certificate Issuer field.
		/// </summary>
		public SBX509Ext.TElGeneralNames AuthorityCertIssuer
		{
			// This property has no setter, so callers change the returned object in place and must
			// set IssuerSet to true for it to be encoded.
			get
			{
				return FAuthorityCertIssuer;
			}
		}
		/// <summary>
		/// Value of the Authority Certificate Serial field.
		/// </summary>
		public byte[] AuthorityCertSerial
		{
			get
			{
				return FAuthorityCertSerial;
			}
			set
			{
				this.SetAuthorityCertSerial(value);
			}
		}
		public bool IssuerSet
		{
			get
			{
				return FSaveIssuer;
			}
			set
			{
				FSaveIssuer = value;
			}
		}
	} /* class TElAuthorityKeyIdentifierCRLExtension */

} /* namespace */
