// Written from its callers (TElCertificateExtensions, TElX509Certificate.ParseTbsCertificate, the CRL distribution points
// extension, TElCertificateRequest, the CMC control attributes): TElExtensionReader and TElExtensionWriter are absent from the
// first commit. Only the members called. The reader hands each known extension's value to the container's field (whose SetValue
// decodes it) and sets that field's bit in Included, in the container's field order (AKI 0x1 ... QC 0x2000000, freshest CRL
// 0x4000000, as the callers test them); the basic constraints and CRL distribution points, which do not decode in SetValue, are
// decoded here. Other extensions go to the container's other list.
using SBASN1Tree;

namespace SBX509Ext
{
	public class TElExtensionReader : SBBaseClasses.TSBDisposableBase
	{
		protected internal TElCertificateExtensions FCertificateExtensions;
		protected internal bool FStrictMode;

		/// <summary>With StrictMode a malformed known extension raises its error; otherwise it is left out (its Included bit stays clear) and reading goes on.</summary>
		public TElExtensionReader(TElCertificateExtensions Exts, bool StrictMode) : base()
		{
			FCertificateExtensions = Exts;
			FStrictMode = StrictMode;
		}

		/// <summary>Reads an Extensions SEQUENCE (optionally inside an explicit [3]) and parses each Extension in it.</summary>
		public void ParseExtensions(byte[] Buffer, int StartIndex, int Count)
		{
			TElASN1ConstrainedTag Tag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (!Tag.LoadFromBuffer(Buffer, StartIndex, Count) || Tag.Count != 1)
					throw new EElCertificateError(20493, "Invalid certificate data");
				TElASN1CustomTag Seq = Tag.GetField(0);
				if (Seq.CheckType(0xa3, true) && Seq.Count == 1)
					Seq = Seq.GetField(0);
				if (!Seq.CheckType(0x30, true))
					throw new EElCertificateError(20493, "Invalid certificate data");
				for (int i = 0; i < Seq.Count; i++)
				{
					TElASN1CustomTag Ext = Seq.GetField(i);
					int f = 0;
					if (!Ext.CheckType(0x30, true) || Ext.Count < 2 || !Ext.GetField(0).CheckType(0x06, false))
						throw new EElCertificateError(20493, "Invalid certificate data");
					byte[] Oid = Ext.GetField(f++).Content;
					bool Critical = false;
					if (Ext.GetField(f).CheckType(0x01, false))
					{
						byte[] b = Ext.GetField(f++).Content;
						Critical = b.Length == 1 && b[0] == 255;
					}
					if (f >= Ext.Count || !Ext.GetField(f).CheckType(0x04, false))
						throw new EElCertificateError(20493, "Invalid certificate data");
					ParseExtension(Oid, Critical, Ext.GetField(f).Content);
				}
			}
			finally
			{
				object o = Tag;
				SBUtils.__Global.FreeAndNil(ref o);
			}
		}

		/// <summary>Stores one extension: OID, criticality and the content of its extnValue OCTET STRING.</summary>
		public void ParseExtension(byte[] OID, bool Critical, byte[] Content)
		{
			TElCertificateExtensions E = FCertificateExtensions;
			int Bit;
			TElCustomExtension Target = Find(OID, out Bit);
			if (Target == null)
			{
				TElCustomExtension Other = new TElCustomExtension();
				Other.OID = OID;
				Other.Critical = Critical;
				Other.Value = Content;
				E.FOtherList.Add(Other);
				return;
			}
			try
			{
				Target.Clear();
				Target.Critical = Critical;
				Target.SetValue(Content);
				if (Target is TElBasicConstraintsExtension)
					ReadBasicConstraints((TElBasicConstraintsExtension)Target, Content);
				else if (Target is TElCRLDistributionPointsExtension)
					ReadDistributionPoints((TElCRLDistributionPointsExtension)Target, Content);
				E.FIncluded |= Bit;
			}
			catch (EElCertificateExtensionError)
			{
				if (FStrictMode)
					throw;
			}
		}

		/// <summary>The container's extensions in its field order: entry i is Included bit 1 &lt;&lt; i.</summary>
		internal static TElCustomExtension[] Known(TElCertificateExtensions E)
		{
			return new TElCustomExtension[] { E.FAuthorityKeyIdentifier, E.FSubjectKeyIdentifier, E.FKeyUsage, E.FPrivateKeyUsagePeriod,
				E.FCertificatePolicies, E.FPolicyMappings, E.FSubjectAlternativeName, E.FIssuerAlternativeName, E.FBasicConstraints,
				E.FNameConstraints, E.FPolicyConstraints, E.FExtendedKeyUsage, E.FCRLDistributionPoints, E.FAuthorityInformationAccess,
				E.FNetscapeCertType, E.FNetscapeComment, E.FNetscapeCAPolicy, E.FNetscapeCARevokeURL, E.FNetscapeRevokeURL,
				E.FNetscapeServerName, E.FNetscapeBaseURL, E.FNetscapeRenewalURL, E.FCommonName, E.FSubjectDirectoryAttributes,
				E.FOCSPNoCheck, E.FQualifiedStatements, E.FFreshestCRL };
		}

		/// <summary>The extension's OID (the Netscape certificate type class does not give its own).</summary>
		internal static byte[] KnownOID(TElCustomExtension Ext)
		{
			return Ext is TElNetscapeCertTypeExtension ? __Global.SB_CERT_OID_NETSCAPE_CERT_TYPE : Ext.GetOID();
		}

		TElCustomExtension Find(byte[] OID, out int Bit)
		{
			TElCustomExtension[] K = Known(FCertificateExtensions);
			for (int i = 0; i < K.Length; i++)
				if (SBBufferUtils.__Global.CompareContent(KnownOID(K[i]), OID))
				{
					Bit = 1 << i;
					return K[i];
				}
			Bit = 0;
			return null;
		}

		/// <summary>BasicConstraints ::= SEQUENCE { cA BOOLEAN DEFAULT FALSE, pathLenConstraint INTEGER OPTIONAL }; an absent
		/// pathLenConstraint reads as -1, the value the validator takes for "no limit".</summary>
		static void ReadBasicConstraints(TElBasicConstraintsExtension Ext, byte[] Content)
		{
			TElASN1ConstrainedTag Tag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (!Tag.LoadFromBuffer(Content) || Tag.Count != 1 || !Tag.GetField(0).CheckType(0x30, true))
					Ext.RaiseInvalidExtensionError();
				TElASN1CustomTag Seq = Tag.GetField(0);
				int f = 0;
				Ext.CA = false;
				Ext.PathLenConstraint = -1;
				if (f < Seq.Count && Seq.GetField(f).CheckType(0x01, false))
				{
					byte[] b = Seq.GetField(f++).Content;
					Ext.CA = b.Length == 1 && b[0] != 0;
				}
				if (f < Seq.Count && Seq.GetField(f).CheckType(0x02, false))
					Ext.PathLenConstraint = SBASN1Tree.__Global.ASN1ReadInteger((TElASN1SimpleTag)Seq.GetField(f++));
				if (f < Seq.Count)
					Ext.RaiseInvalidExtensionError();
			}
			finally
			{
				object o = Tag;
				SBUtils.__Global.FreeAndNil(ref o);
			}
		}

		/// <summary>CRLDistributionPoints ::= SEQUENCE OF DistributionPoint { [0] distributionPoint (fullName [0]), [1] reasons,
		/// [2] cRLIssuer }. Included bits 1/2/4 mark name/reasons/issuer present.</summary>
		static void ReadDistributionPoints(TElCRLDistributionPointsExtension Ext, byte[] Content)
		{
			TElASN1ConstrainedTag Tag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (!Tag.LoadFromBuffer(Content) || Tag.Count != 1 || !Tag.GetField(0).CheckType(0x30, true))
					Ext.RaiseInvalidExtensionError();
				TElASN1CustomTag Seq = Tag.GetField(0);
				Ext.SetCount(Seq.Count);
				for (int i = 0; i < Seq.Count; i++)
				{
					TElASN1CustomTag P = Seq.GetField(i);
					TElDistributionPoint DP = Ext[i];
					DP.Included = 0;
					if (!P.CheckType(0x30, true))
						Ext.RaiseInvalidExtensionError();
					for (int f = 0; f < P.Count; f++)
					{
						TElASN1CustomTag F = P.GetField(f);
						if (F.CheckType(0xa0, true))
						{
							// Only the fullName form is kept; a nameRelativeToCRLIssuer ([1]) leaves the name empty.
							if (F.Count == 1 && F.GetField(0).CheckType(0xa0, true) && !DP.Name.LoadFromTag((TElASN1ConstrainedTag)F.GetField(0), true))
								Ext.RaiseInvalidExtensionError();
							DP.Included |= 1;
						}
						else if (F.CheckType(0x81, false))
						{
							DP.ReasonFlags = ReadReasons(F.Content);
							DP.Included |= 2;
						}
						else if (F.CheckType(0xa2, true))
						{
							if (!DP.CRLIssuer.LoadFromTag((TElASN1ConstrainedTag)F, true))
								Ext.RaiseInvalidExtensionError();
							DP.Included |= 4;
						}
						else
							Ext.RaiseInvalidExtensionError();
					}
				}
			}
			finally
			{
				object o = Tag;
				SBUtils.__Global.FreeAndNil(ref o);
			}
		}

		/// <summary>The ReasonFlags bits, in CRLReason code order: bit n of the result is CRLReason n (the default 0x77F is every
		/// code but the unassigned 7). keyCompromise..certificateHold (bits 1-6) keep their number; privilegeWithdrawn (7) is code 9,
		/// aACompromise (8) code 10, the unused bit 0 code 0.</summary>
		internal static int ReadReasons(byte[] Bits)
		{
			int[] Codes = { 0, 1, 2, 3, 4, 5, 6, 9, 10 };
			int Result = 0;
			for (int n = 0; n < Codes.Length; n++)
				if (1 + n / 8 < Bits.Length && (Bits[1 + n / 8] & (0x80 >> (n % 8))) != 0)
					Result |= 1 << Codes[n];
			return Result;
		}

		internal static byte[] WriteReasons(int Flags)
		{
			int[] Codes = { 0, 1, 2, 3, 4, 5, 6, 9, 10 };
			byte[] Bits = new byte[3];
			int Last = -1;
			for (int n = 0; n < Codes.Length; n++)
				if ((Flags & (1 << Codes[n])) != 0)
				{
					Bits[1 + n / 8] |= (byte)(0x80 >> (n % 8));
					Last = n;
				}
			int Len = Last < 8 ? 1 : 2;
			byte[] Res = new byte[1 + Len];
			System.Array.Copy(Bits, 1, Res, 1, Len);
			Res[0] = (byte)(Last < 0 ? 0 : 7 - Last % 8);
			return Res;
		}
	}

	public class TElExtensionWriter : SBBaseClasses.TSBDisposableBase
	{
		protected internal TElCertificateExtensions FCertificateExtensions;
		protected internal bool FUseA3Prefix;

		public TElExtensionWriter(TElCertificateExtensions Exts, bool UseA3Prefix) : base()
		{
			FCertificateExtensions = Exts;
			FUseA3Prefix = UseA3Prefix;
		}

		/// <summary>Wraps the Extensions SEQUENCE in the certificate's explicit [3].</summary>
		public bool UseA3Prefix
		{
			get { return FUseA3Prefix; }
			set { FUseA3Prefix = value; }
		}

		/// <summary>Encodes the extensions whose Included bit is set (in the container's field order), then the other
		/// extensions. Each value is the extension's GetValue; the basic constraints are encoded from their fields.</summary>
		public byte[] WriteExtensions()
		{
			TElCertificateExtensions E = FCertificateExtensions;
			TElASN1ConstrainedTag Seq = TElASN1ConstrainedTag.CreateInstance();
			TElCustomExtension[] Known = TElExtensionReader.Known(E);
			for (int i = 0; i < Known.Length; i++)
			{
				if ((E.FIncluded & (1 << i)) == 0)
					continue;
				byte[] Val = Known[i] is TElBasicConstraintsExtension ? WriteBasicConstraints(E.FBasicConstraints) : Known[i].GetValue();
				AddExtension(Seq, TElExtensionReader.KnownOID(Known[i]), Known[i].Critical, Val);
			}
			for (int i = 0; i < E.FOtherList.Count; i++)
			{
				TElCustomExtension X = (TElCustomExtension)E.FOtherList[i];
				AddExtension(Seq, X.GetOID(), X.Critical, X.GetValue());
			}
			byte[] Res = Seq.Encode();
			if (FUseA3Prefix)
			{
				TElASN1SimpleTag A3 = TElASN1SimpleTag.CreateInstance();
				A3.TagId = 0xa3;
				A3.Content = Res;
				Res = A3.Encode();
			}
			return Res;
		}

		static void AddExtension(TElASN1ConstrainedTag Seq, byte[] Oid, bool Critical, byte[] Value)
		{
			TElASN1ConstrainedTag Ext = (TElASN1ConstrainedTag)Seq.GetField(Seq.AddField(true));
			Simple(Ext, 0x06, Oid);
			if (Critical)
				Simple(Ext, 0x01, new byte[] { 0xff });
			Simple(Ext, 0x04, Value);
		}

		static TElASN1SimpleTag Simple(TElASN1ConstrainedTag Parent, byte Id, byte[] Content)
		{
			TElASN1SimpleTag T = (TElASN1SimpleTag)Parent.GetField(Parent.AddField(false));
			T.TagId = Id;
			T.Content = Content;
			return T;
		}

		/// <summary>cA is written when set; pathLenConstraint when the CA flag is set and the value is not negative (-1: no limit).</summary>
		static byte[] WriteBasicConstraints(TElBasicConstraintsExtension Ext)
		{
			TElASN1ConstrainedTag Seq = TElASN1ConstrainedTag.CreateInstance();
			if (Ext.CA)
			{
				Simple(Seq, 0x01, new byte[] { 0xff });
				if (Ext.PathLenConstraint >= 0)
					SBASN1Tree.__Global.ASN1WriteInteger((TElASN1SimpleTag)Seq.GetField(Seq.AddField(false)), Ext.PathLenConstraint);
			}
			return Seq.Encode();
		}

		/// <summary>One DistributionPoint, with the parts its Included bits (1 name, 2 reasons, 4 issuer) mark and that hold data.</summary>
		public byte[] WriteDistributionPoint(TElDistributionPoint DP)
		{
			TElASN1ConstrainedTag Seq = TElASN1ConstrainedTag.CreateInstance();
			if ((DP.Included & 1) != 0 && DP.Name.Count > 0)
			{
				TElASN1ConstrainedTag A0 = (TElASN1ConstrainedTag)Seq.GetField(Seq.AddField(true));
				A0.TagId = 0xa0;
				TElASN1ConstrainedTag Full = (TElASN1ConstrainedTag)A0.GetField(A0.AddField(true));
				DP.Name.SaveToTag(Full);
				Full.TagId = 0xa0;
			}
			if ((DP.Included & 2) != 0)
				Simple(Seq, 0x81, TElExtensionReader.WriteReasons(DP.ReasonFlags));
			if ((DP.Included & 4) != 0 && DP.CRLIssuer.Count > 0)
			{
				TElASN1ConstrainedTag A2 = (TElASN1ConstrainedTag)Seq.GetField(Seq.AddField(true));
				DP.CRLIssuer.SaveToTag(A2);
				A2.TagId = 0xa2;
			}
			return Seq.Encode();
		}
	}
}
