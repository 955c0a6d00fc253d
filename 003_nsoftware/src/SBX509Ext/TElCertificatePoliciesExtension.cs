// Written from its callers (TElCertificateExtensions, the certificate manager, the trusted-list and certificate-entry code): the
// certificate policies extension is absent from the first commit, with its policy-information, qualifier and user-notice items
// (their class names are not shown by the callers). The value is certificatePolicies (RFC 5280 4.2.1.4), decoded like the
// sibling extensions.
using SBASN1Tree;
using static SBASN1Tree.__Global;

namespace SBX509Ext
{
	public class TElUserNotice
	{
		public string Organization = "", ExplicitText = "";
		readonly System.Collections.Generic.List<int> FNumbers = new System.Collections.Generic.List<int>();

		public int NoticeNumbersCount
		{
			get { return FNumbers.Count; }
			set { while (FNumbers.Count > value) FNumbers.RemoveAt(FNumbers.Count - 1); while (FNumbers.Count < value) FNumbers.Add(0); }
		}

		public int this[int Index]
		{
			get { return FNumbers[Index]; }
			set { FNumbers[Index] = value; }
		}
	}

	public class TElPolicyQualifierInfo
	{
		public string CPSURI = "";
		public readonly TElUserNotice UserNotice = new TElUserNotice();
	}

	public class TElPolicyInformation
	{
		public byte[] PolicyIdentifier = new byte[0];
		readonly System.Collections.Generic.List<TElPolicyQualifierInfo> FQualifiers = new System.Collections.Generic.List<TElPolicyQualifierInfo>();

		public int QualifierCount
		{
			get { return FQualifiers.Count; }
			set { while (FQualifiers.Count > value) FQualifiers.RemoveAt(FQualifiers.Count - 1); while (FQualifiers.Count < value) FQualifiers.Add(new TElPolicyQualifierInfo()); }
		}

		public TElPolicyQualifierInfo this[int Index]
		{
			get { return FQualifiers[Index]; }
		}
	}

	public class TElCertificatePoliciesExtension : TElCustomExtension
	{
		readonly System.Collections.Generic.List<TElPolicyInformation> FPolicies = new System.Collections.Generic.List<TElPolicyInformation>();

		public int Count
		{
			get { return FPolicies.Count; }
			set { while (FPolicies.Count > value) FPolicies.RemoveAt(FPolicies.Count - 1); while (FPolicies.Count < value) FPolicies.Add(new TElPolicyInformation()); }
		}

		public TElPolicyInformation this[int Index]
		{
			get { return FPolicies[Index]; }
		}

		protected internal override void Clear()
		{
			FPolicies.Clear();
		}

		protected internal override byte[] GetOID()
		{
			return SBBufferUtils.__Global.CloneArray(__Global.SB_CERT_OID_CERTIFICATE_POLICIES);
		}

		protected internal override void SetOID(byte[] Value)
		{
		}

		static bool IsText(TElASN1CustomTag T)
		{
			return !T.IsConstrained && (T.TagId == 0x0C || T.TagId == 0x16 || T.TagId == 0x1A || T.TagId == 0x1E);
		}

		protected internal override void SetValue(byte[] Value)
		{
			base.SetValue(Value);
			FPolicies.Clear();
			TElASN1ConstrainedTag Tag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (!Tag.LoadFromBuffer(Value) || Tag.Count != 1 || !Tag.GetField(0).CheckType(48, true))
					RaiseInvalidExtensionError();
				TElASN1CustomTag Seq = Tag.GetField(0);
				for (int i = 0; i < Seq.Count; i++)
				{
					// PolicyInformation ::= SEQUENCE { OID, SEQUENCE OF PolicyQualifierInfo OPTIONAL }
					TElASN1CustomTag Pi = Seq.GetField(i);
					if (!Pi.CheckType(48, true) || Pi.Count < 1 || !Pi.GetField(0).CheckType(6, false))
						RaiseInvalidExtensionError();
					TElPolicyInformation P = new TElPolicyInformation();
					P.PolicyIdentifier = Pi.GetField(0).Content;
					FPolicies.Add(P);
					if (Pi.Count < 2 || !Pi.GetField(1).CheckType(48, true))
						continue;
					TElASN1CustomTag Qs = Pi.GetField(1);
					for (int j = 0; j < Qs.Count; j++)
					{
						// PolicyQualifierInfo ::= SEQUENCE { id, qualifier }: a CPS URI (IA5String) or a UserNotice
						// SEQUENCE { NoticeReference SEQUENCE { organization, SEQUENCE OF INTEGER } OPTIONAL, explicitText OPTIONAL }
						TElASN1CustomTag Q = Qs.GetField(j);
						if (!Q.CheckType(48, true) || Q.Count < 2)
							RaiseInvalidExtensionError();
						P.QualifierCount = P.QualifierCount + 1;
						TElPolicyQualifierInfo Info = P[P.QualifierCount - 1];
						TElASN1CustomTag V = Q.GetField(1);
						if (IsText(V))
							Info.CPSURI = ASN1ReadString((TElASN1SimpleTag)V, V.TagId);
						else if (V.CheckType(48, true))
							for (int k = 0; k < V.Count; k++)
							{
								TElASN1CustomTag F = V.GetField(k);
								if (IsText(F))
									Info.UserNotice.ExplicitText = ASN1ReadString((TElASN1SimpleTag)F, F.TagId);
								else if (F.CheckType(48, true) && F.Count == 2 && IsText(F.GetField(0)))
								{
									Info.UserNotice.Organization = ASN1ReadString((TElASN1SimpleTag)F.GetField(0), F.GetField(0).TagId);
									for (int n = 0; n < F.GetField(1).Count; n++)
									{
										Info.UserNotice.NoticeNumbersCount = n + 1;
										Info.UserNotice[n] = ASN1ReadInteger((TElASN1SimpleTag)F.GetField(1).GetField(n));
									}
								}
							}
					}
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
