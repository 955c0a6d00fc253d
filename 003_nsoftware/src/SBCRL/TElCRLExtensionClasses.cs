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
	}

	public class TElDeltaCRLIndicatorCRLExtension : SBX509Ext.TElCustomExtension
	{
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
	}
}
