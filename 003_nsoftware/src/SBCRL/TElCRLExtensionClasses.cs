// Written from their callers (TElCRLExtensions creates, loads and saves them; TElCertificateRevocationList.CrlMatchesCert reads the
// issuing distribution point): the CRL number, delta CRL indicator and issuing distribution point extensions are absent from the
// first commit. Only the members called: the raw value is kept (and saved back) by the base class; the issuing distribution
// point decodes its full-name distribution point and the onlyContainsAttributeCerts flag (RFC 5280, 5.2.5).
namespace SBCRL
{
	public class TElCRLNumberCRLExtension : SBX509Ext.TElCustomExtension
	{
		// The CRL number (RFC 5280, 5.2.3) read from the raw value; SBCMS' CRL identifiers compare it. 0 when the value is no INTEGER.
		public int Number
		{
			get
			{
				SBASN1Tree.TElASN1ConstrainedTag Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
				if (!Tag.LoadFromBuffer(FValue) || Tag.Count != 1 || !Tag.GetField(0).CheckType(2, false))
					return 0;
				return SBASN1Tree.__Global.ASN1ReadInteger((SBASN1Tree.TElASN1SimpleTag)Tag.GetField(0));
			}
		}

		internal static byte[] ReadNumberBytes(byte[] Value)
		{
			SBASN1Tree.TElASN1ConstrainedTag Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			if (Value == null || !Tag.LoadFromBuffer(Value) || Tag.Count != 1 || !Tag.GetField(0).CheckType(2, false))
				return null;
			return ((SBASN1Tree.TElASN1SimpleTag)Tag.GetField(0)).Content;
		}

		// (br) The certificate validator compares CRL numbers of any length: the INTEGER's content bytes (null when none).
		public byte[] BinaryNumber
		{
			get { return TElCRLNumberCRLExtension.ReadNumberBytes(FValue); }
		}
	}

	public class TElDeltaCRLIndicatorCRLExtension : SBX509Ext.TElCustomExtension
	{
		// (br) The base CRL number (RFC 5280, 5.2.4) as the INTEGER's content bytes, as TElCRLNumberCRLExtension.BinaryNumber.
		public byte[] BinaryNumber
		{
			get { return TElCRLNumberCRLExtension.ReadNumberBytes(FValue); }
		}
	}

	public class TElIssuingDistributionPointCRLExtension : SBX509Ext.TElCustomExtension
	{
		protected internal SBX509Ext.TElGeneralNames FDistributionPoint = new SBX509Ext.TElGeneralNames();
		protected internal bool FOnlyContainsAttributeCerts;

		protected internal override void SetValue(byte[] Value)
		{
			base.SetValue(Value);
			FDistributionPoint.Clear();
			FOnlyContainsAttributeCerts = false;
			SBASN1Tree.TElASN1ConstrainedTag Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (!Tag.LoadFromBuffer(Value) || Tag.Count != 1 || !Tag.GetField(0).CheckType(0x30, true))
					RaiseInvalidExtensionError();
				SBASN1Tree.TElASN1ConstrainedTag Seq = SBASN1Tree.TElASN1CustomTag.op_Implicit(Tag.GetField(0));
				for (int i = 0; i < Seq.Count; i++)
				{
					// [0] distributionPoint: DistributionPointName, of which [0] fullName (GeneralNames) is read.
					if (Seq.GetField(i).CheckType(0xA0, true))
					{
						SBASN1Tree.TElASN1ConstrainedTag Dpn = SBASN1Tree.TElASN1CustomTag.op_Implicit(Seq.GetField(i));
						if (Dpn.Count == 1 && Dpn.GetField(0).CheckType(0xA0, true))
							FDistributionPoint.LoadFromTag(SBASN1Tree.TElASN1CustomTag.op_Implicit(Dpn.GetField(0)), true);
					}
					// [5] onlyContainsAttributeCerts BOOLEAN.
					else if (Seq.GetField(i).CheckType(0x85, false))
					{
						byte[] b = SBASN1Tree.TElASN1CustomTag.op_Implicit(Seq.GetField(i)).Content;
						FOnlyContainsAttributeCerts = b != null && b.Length > 0 && b[0] != 0;
					}
				}
			}
			finally
			{
				object Obj = Tag;
				SBUtils.__Global.FreeAndNil(ref Obj);
			}
		}

		public SBX509Ext.TElGeneralNames DistributionPoint
		{
			get { return FDistributionPoint; }
		}

		public bool OnlyContainsAttributeCerts
		{
			get { return FOnlyContainsAttributeCerts; }
		}

		// (br) The other IssuingDistributionPoint fields the certificate validator compares (RFC 5280, 5.2.5), read from the raw value:
		// [1] onlyContainsUserCerts, [2] onlyContainsCACerts, [4] indirectCRL (BOOLEANs), [3] onlySomeReasons (the BIT STRING's
		// reason bits as an integer, first octet low; 0 when absent).
		public bool OnlyContainsUserCerts { get { return ReadField(0x81) != null && ReadField(0x81).Length > 0 && ReadField(0x81)[0] != 0; } }

		public bool OnlyContainsCACerts { get { return ReadField(0x82) != null && ReadField(0x82).Length > 0 && ReadField(0x82)[0] != 0; } }

		public bool IndirectCRL { get { return ReadField(0x84) != null && ReadField(0x84).Length > 0 && ReadField(0x84)[0] != 0; } }

		public int OnlySomeReasons
		{
			get
			{
				byte[] b = ReadField(0x83);
				int r = 0;
				for (int i = 1; b != null && i < b.Length && i < 5; i++)
					r |= b[i] << (8 * (i - 1));
				return r;
			}
		}

		byte[] ReadField(int TagId)
		{
			SBASN1Tree.TElASN1ConstrainedTag Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			if (FValue == null || !Tag.LoadFromBuffer(FValue) || Tag.Count != 1 || !Tag.GetField(0).CheckType(0x30, true))
				return null;
			SBASN1Tree.TElASN1ConstrainedTag Seq = SBASN1Tree.TElASN1CustomTag.op_Implicit(Tag.GetField(0));
			for (int i = 0; i < Seq.Count; i++)
				if (Seq.GetField(i).CheckType((byte)TagId, false))
					return SBASN1Tree.TElASN1CustomTag.op_Implicit(Seq.GetField(i)).Content;
			return null;
		}
	}
}
