/*
 * Represents several X.509 certificate extensions as small classes: an access description that
 * pairs a method identifier with a general name, a bit-flag certificate-type extension, and a
 * family of string extensions. Each extension decodes its DER value in SetValue through a
 * temporary ASN.1 tag tree, frees the tree in a finally block, and rejects malformed input with
 * RaiseInvalidExtensionError. The string subclasses add no code of their own; their shared base
 * picks each one's OID from its runtime type.
 */
using SBX509Ext;
using SBBaseClasses;
using SBASN1Tree;
using static SBUtils.__Global;
using static SBASN1Tree.__Global;
using static SBConstants.__Global;
using static SBX509Ext.__Global;

namespace SBX509Ext
{
	public class TElAccessDescription : TSBDisposableBase
	{
		protected internal byte[] FAccessMethod;
		protected internal TElGeneralName FGeneralName;


		protected internal void SetAccessMethod(byte[] V)
		{
			// The input array is cloned, so later edits the caller makes to its array do not
			// change the stored method.
			FAccessMethod = SBBufferUtils.__Global.CloneArray(V);
		}
		

		public TElAccessDescription()
			: base()
		{
			// The general name is created here and owned by this object until Destroy frees it, so
			// AccessLocation has no setter and callers change the name in place.
			FGeneralName = new TElGeneralName();
		}
			

		public override void Destroy()
		{
			// FreeAndNil takes a ref object, so the field goes through a local and is assigned
			// back, which leaves FGeneralName null after destruction.
			object generalName = FGeneralName;
			FreeAndNil(ref generalName);
			FGeneralName = (TElGeneralName)generalName;
			base.Destroy();
		}
		

		public byte[] AccessMethod { get => FAccessMethod; set => SetAccessMethod(value); }
		
		public TElGeneralName AccessLocation { get => FGeneralName; }
	}

	public class TElNetscapeCertTypeExtension : TElCustomExtension
	{
		protected internal int FCertType;
		

		protected internal override void Clear()
		{
			base.Clear();
			
			FCertType = 0;
		}
		
		protected internal override void SetValue(byte[] Value)
		{
			base.SetValue(Value);
			
			TElASN1ConstrainedTag tag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				// Only a value whose top level holds exactly one field of tag 3 (BIT STRING) is
				// accepted; any other value raises.
				if (tag.LoadFromBuffer(Value) && (tag.Count == 1) && tag.GetField(0).CheckType(3, false))
				{
					byte ctype;
					// The flags are read from the content byte at index 1, so content of length 0
					// or 1 gives a ctype of 0 and adds no flags.
					byte[] cont = tag.GetField(0).AsBitString.Content;
					if (cont?.Length > 1)
						ctype = tag.GetField(0).AsBitString.Content[1];
					else
						ctype = 0;
				  
					// The mapping runs in reverse bit order and skips mask 8, so ctype 0xA0 (128 +
					// 32) adds 1 and 4, giving CertType 5.
					if ((ctype & 128) == 128)
						CertType = CertType | 1;
				  
					if ((ctype & 64) == 64)
						CertType = CertType | 2;
				  
					if ((ctype & 32) == 32)
						CertType = CertType | 4;

					if ((ctype & 16) == 16)
						CertType = CertType | 8;

					// Masks 4, 2 and 1 give flags 16, 32 and 64.
					if ((ctype & 4) == 4)
						CertType = CertType | 16;

					if ((ctype & 2) == 2)
						CertType = CertType | 32;

					if ((ctype & 1) == 1)
						CertType = CertType | 64;
				}
				else
				  RaiseInvalidExtensionError();
			}
			finally
			{
				object tagObject = tag;
				FreeAndNil(ref tagObject);
			}
		}
		
		public int CertType { get => FCertType; set => FCertType = value; }
	}
	

	public class TElNetscapeComment : TElNetscapeString
	{
		public TElNetscapeComment()
			: base()
		{
			
		}
	}

	public class TElNetscapeString : TElCustomExtension
	{
		protected internal string FContent;

		protected internal override void Clear()
		{
			base.Clear();
			
			SetLength(ref FContent, 0);
		}
		
		protected internal override void SetValue(byte[] Value)
		{
			TElASN1ConstrainedTag tag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				// Tags 19, 22 and 26 are the universal PrintableString, IA5String and
				// VisibleString types, and each must be a single primitive field.
				if (tag.LoadFromBuffer(Value) && (tag.Count == 1) && (!tag.GetField(0).IsConstrained) && 
					((tag.GetField(0).TagId == 19) || 
					 (tag.GetField(0).TagId == 22) ||
					 (tag.GetField(0).TagId == 26)
					))
				{
					// The tag id is passed along with the raw bytes so that the decoding follows
					// the string type.
					FContent = ASN1ReadString(tag.GetField(0).AsOctetString, tag.GetField(0).TagId);
				}
				else
				  RaiseInvalidExtensionError();
			}
			finally
			{
				object tagObject = tag;
				FreeAndNil(ref tagObject);
			}
		}
		
		/// <summary>
		/// A fresh copy of the constant is returned on each call, and any type not listed here gets
		/// an empty array.
		/// </summary>
		protected internal override byte[] GetOID()
		{
			if (this is TElNetscapeBaseURL)
				return SBBufferUtils.__Global.CloneArray(SB_CERT_OID_NETSCAPE_BASE_URL);
			else if (this is TElNetscapeRevokeURL)
				return SBBufferUtils.__Global.CloneArray(SB_CERT_OID_NETSCAPE_REVOKE_URL);
			else if (this is TElNetscapeCARevokeURL)
				return SBBufferUtils.__Global.CloneArray(SB_CERT_OID_NETSCAPE_CA_REVOKE_URL);
			else if (this is TElNetscapeRenewalURL)
				return SBBufferUtils.__Global.CloneArray(SB_CERT_OID_NETSCAPE_RENEWAL_URL);
			else if (this is TElNetscapeCAPolicy)
				return SBBufferUtils.__Global.CloneArray(SB_CERT_OID_NETSCAPE_CA_POLICY);
			else if (this is TElNetscapeServerName)
				return SBBufferUtils.__Global.CloneArray(SB_CERT_OID_NETSCAPE_SERVER_NAME);
			else if (this is TElNetscapeComment)
				return SBBufferUtils.__Global.CloneArray(SB_CERT_OID_NETSCAPE_COMMENT);
			else if (this is TElCommonName)
				return SBBufferUtils.__Global.CloneArray(SB_CERT_OID_COMMON_NAME);
			else
				return SBUtils.__Global.EmptyArray();
		}
		
		public string Content { get => FContent; set => FContent = value; }
	}


	/// <summary>
	/// This subclass and its siblings below carry only their type, which GetOID uses to choose
	/// their OID.
	/// </summary>
	public class TElNetscapeBaseURL : TElNetscapeString
	{
		public TElNetscapeBaseURL()
			: base()
		{
		}
	}
	

	public class TElNetscapeRevokeURL : TElNetscapeString
	{
		public TElNetscapeRevokeURL()
			: base()
		{
		}
	}
	

	public class TElNetscapeCARevokeURL : TElNetscapeString
	{
		public TElNetscapeCARevokeURL()
			: base()
		{
		}
	}

	public class TElNetscapeRenewalURL : TElNetscapeString
	{
		public TElNetscapeRenewalURL()
			: base()
		{
		}
	}
	

	public class TElNetscapeCAPolicy : TElNetscapeString
	{
		public TElNetscapeCAPolicy()
			: base()
		{
		}
	}
	

	public class TElNetscapeServerName : TElNetscapeString
	{
		public TElNetscapeServerName()
			: base()
		{
		}
	}
	

	public class TElCommonName : TElNetscapeString
	{
		public TElCommonName()
			: base()
		{
		}
	}
}
