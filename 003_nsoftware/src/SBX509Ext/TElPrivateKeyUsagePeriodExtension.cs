// Written from its callers (TElCertificateExtensions, the certificate manager): the private key usage period extension is
// absent from the first commit. Its value is SEQUENCE { notBefore [0] GeneralizedTime OPTIONAL, notAfter [1] ... OPTIONAL }.
using System;

namespace SBX509Ext
{
	public class TElPrivateKeyUsagePeriodExtension : TElCustomExtension
	{
		public DateTime NotBefore, NotAfter;

		protected internal override void Clear()
		{
			NotBefore = NotAfter = SBDateUtils.__Global.EmptyDateTime();
		}

		protected internal override byte[] GetOID()
		{
			return SBBufferUtils.__Global.CloneArray(__Global.SB_CERT_OID_PRIVATE_KEY_USAGE_PERIOD);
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
				if (!Tag.LoadFromBuffer(Value) || Tag.Count != 1 || !Tag.GetField(0).CheckType(48, true))
					RaiseInvalidExtensionError();
				SBASN1Tree.TElASN1CustomTag Seq = Tag.GetField(0);
				for (int I = 0; I < Seq.Count; I++)
				{
					DateTime D = SBDateUtils.__Global.GeneralizedTimeToDateTime(SBUtils.__Global.StringOfBytes(Seq.GetField(I).Content));
					if (Seq.GetField(I).CheckType(0x80, false))
						NotBefore = D;
					else if (Seq.GetField(I).CheckType(0x81, false))
						NotAfter = D;
				}
			}
			finally
			{
				object o = Tag;
				SBUtils.__Global.FreeAndNil(ref o);
			}
		}
	}
}
