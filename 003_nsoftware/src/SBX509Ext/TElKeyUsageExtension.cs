// Written from its callers (TElCertificateExtensions, the certificate and CRL code): the key usage extension is absent
// from the first commit. Its value is the KeyUsage BIT STRING (RFC 5280 4.2.1.3), decoded like the sibling extensions.
namespace SBX509Ext
{
	public class TElKeyUsageExtension : TElCustomExtension
	{
		public bool DigitalSignature, NonRepudiation, KeyEncipherment, DataEncipherment, KeyAgreement, KeyCertSign, CRLSign, EncipherOnly, DecipherOnly;

		protected internal override void Clear()
		{
			DigitalSignature = NonRepudiation = KeyEncipherment = DataEncipherment = KeyAgreement = KeyCertSign = CRLSign = EncipherOnly = DecipherOnly = false;
		}

		protected internal override byte[] GetOID()
		{
			return SBBufferUtils.__Global.CloneArray(__Global.SB_CERT_OID_KEY_USAGE);
		}

		protected internal override void SetOID(byte[] Value)
		{
		}

		protected internal override void SetValue(byte[] Value)
		{
			base.SetValue(Value);
			SBASN1Tree.TElASN1ConstrainedTag Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (!Tag.LoadFromBuffer(Value) || Tag.Count != 1 || !Tag.GetField(0).CheckType(3, false))
					RaiseInvalidExtensionError();
				// Content: the unused-bit count, then the bits, the first one (digitalSignature) the highest of the first byte.
				byte[] B = Tag.GetField(0).Content;
				int B1 = B.Length > 1 ? B[1] : 0, B2 = B.Length > 2 ? B[2] : 0;
				DigitalSignature = (B1 & 0x80) != 0;
				NonRepudiation = (B1 & 0x40) != 0;
				KeyEncipherment = (B1 & 0x20) != 0;
				DataEncipherment = (B1 & 0x10) != 0;
				KeyAgreement = (B1 & 0x08) != 0;
				KeyCertSign = (B1 & 0x04) != 0;
				CRLSign = (B1 & 0x02) != 0;
				EncipherOnly = (B1 & 0x01) != 0;
				DecipherOnly = (B2 & 0x80) != 0;
			}
			finally
			{
				object o = Tag;
				SBUtils.__Global.FreeAndNil(ref o);
			}
		}
	}
}
