// Written from its callers (TElCertificateExtensions, the certificate managers and entries): the qualified certificate statements
// extension is absent from the first commit, with its statement item (class name not shown by the callers). The value is
// SEQUENCE OF QCStatement { statementId, statementInfo OPTIONAL } (RFC 3739); the ETSI EN 319 412-5 statements are decoded into
// their properties, the others kept as id and encoded info. A PDS location keeps its URL (the callers hold one string per
// location). TrQcConformity is not decoded: its statement is not shown by the callers.
using System.Collections.Generic;
using SBASN1Tree;
using static SBASN1Tree.__Global;

namespace SBX509Ext
{
	public class TElQCStatement
	{
		public byte[] StatementId = new byte[0];
		public byte[] StatementInfo = new byte[0];
	}

	public class TElQualifiedStatementsExtension : TElCustomExtension
	{
		// id-etsi-qcs 0.4.0.1862.1.n: 1 compliance, 2 limit value, 3 retention period, 4 SSCD, 5 PDS, 6 type, 7 legislation.
		static readonly byte[] EtsiQcs = { 0x04, 0x00, 0x8e, 0x46, 0x01 };

		public bool EuQcCompliance, EuQcSSCD;
		public int EuQcRetentionPeriod, EuQcLimitValueAmount, EuQcLimitValueExponent;
		public string EuQcLimitValueCurrency = "", TrQcConformity = "";
		public readonly List<string> EuQcCertTypes = new List<string>(), EuQcLegislations = new List<string>(), EuQcPdsLocations = new List<string>();
		readonly List<TElQCStatement> FOther = new List<TElQCStatement>();

		public int OtherCount
		{
			get { return FOther.Count; }
		}

		public TElQCStatement this[int Index]
		{
			get { return FOther[Index]; }
		}

		protected internal override void Clear()
		{
			EuQcCompliance = EuQcSSCD = false;
			EuQcRetentionPeriod = EuQcLimitValueAmount = EuQcLimitValueExponent = 0;
			EuQcLimitValueCurrency = TrQcConformity = "";
			EuQcCertTypes.Clear();
			EuQcLegislations.Clear();
			EuQcPdsLocations.Clear();
			FOther.Clear();
		}

		protected internal override byte[] GetOID()
		{
			return SBBufferUtils.__Global.CloneArray(__Global.SB_CERT_OID_QC_STATEMENTS);
		}

		protected internal override void SetOID(byte[] Value)
		{
		}

		protected internal override void SetValue(byte[] Value)
		{
			base.SetValue(Value);
			Clear();
			TElASN1ConstrainedTag Tag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (!Tag.LoadFromBuffer(Value) || Tag.Count != 1 || !Tag.GetField(0).CheckType(48, true))
					RaiseInvalidExtensionError();
				TElASN1CustomTag Seq = Tag.GetField(0);
				for (int i = 0; i < Seq.Count; i++)
				{
					TElASN1CustomTag St = Seq.GetField(i);
					if (!St.CheckType(48, true) || St.Count < 1 || !St.GetField(0).CheckType(6, false))
						RaiseInvalidExtensionError();
					byte[] Id = St.GetField(0).Content;
					TElASN1CustomTag Info = St.Count > 1 ? St.GetField(1) : null;
					int Kind = Id.Length == EtsiQcs.Length + 1 && SBBufferUtils.__Global.CompareContent(SBBufferUtils.__Global.CloneArray(Id, 0, EtsiQcs.Length), EtsiQcs) ? Id[EtsiQcs.Length] : 0;
					if (Kind == 1)
						EuQcCompliance = true;
					else if (Kind == 4)
						EuQcSSCD = true;
					else if (Kind == 3 && Info != null && Info.CheckType(2, false))
						EuQcRetentionPeriod = ASN1ReadInteger((TElASN1SimpleTag)Info);
					else if (Kind == 2 && Info != null && Info.CheckType(48, true) && Info.Count == 3)
					{
						// MonetaryValue { currency (PrintableString or INTEGER), amount, exponent }
						TElASN1CustomTag C = Info.GetField(0);
						EuQcLimitValueCurrency = C.TagId == 2 ? ASN1ReadInteger((TElASN1SimpleTag)C).ToString() : ASN1ReadString((TElASN1SimpleTag)C, C.TagId);
						EuQcLimitValueAmount = ASN1ReadInteger((TElASN1SimpleTag)Info.GetField(1));
						EuQcLimitValueExponent = ASN1ReadInteger((TElASN1SimpleTag)Info.GetField(2));
					}
					else if ((Kind == 5 || Kind == 6 || Kind == 7) && Info != null && Info.CheckType(48, true))
						for (int j = 0; j < Info.Count; j++)
						{
							TElASN1CustomTag E = Info.GetField(j);
							if (Kind == 6 && E.CheckType(6, false))
								EuQcCertTypes.Add(SBStrUtils.__Global.OIDToStr(E.Content));
							else if (Kind == 7 && !E.IsConstrained)
								EuQcLegislations.Add(ASN1ReadString((TElASN1SimpleTag)E, E.TagId));
							else if (Kind == 5 && E.CheckType(48, true) && E.Count >= 1 && !E.GetField(0).IsConstrained)
								EuQcPdsLocations.Add(ASN1ReadString((TElASN1SimpleTag)E.GetField(0), E.GetField(0).TagId));
						}
					else
						FOther.Add(new TElQCStatement { StatementId = Id, StatementInfo = Info != null ? Info.Encode() : new byte[0] });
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
