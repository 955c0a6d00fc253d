// Written from their callers (SBX509: TElAlgorithmIdentifier.CreateFromTag makes them, the certificate picks the key material by
// class; SBPKCS10 reads the signature's hash algorithm): the RSA, RSA-PSS, RSA-OAEP, DSA and GOST R 34.11/34.10 signature algorithm
// identifier classes are absent from the first commit. Only the members called: whether the identifier names a signature and its
// hash algorithm (for RSA-PSS the RSASSA-PSS-params hashAlgorithm, SHA-1 by default, RFC 8017 A.2.3); no other parameter is read.
namespace SBAlgorithmIdentifier
{
	public class TElRSAAlgorithmIdentifier : TElAlgorithmIdentifier
	{
		/// <summary>The signature algorithm code of a signature OID (sha256WithRSAEncryption ...); unknown for rsaEncryption.</summary>
		protected internal int FSigAlgorithm = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_UNKNOWN;

		internal override bool GetIsSignatureAlgorithm()
		{
			return FSigAlgorithm != SBConstants.ConstantGroups.SB_CERT_ALGORITHM_UNKNOWN;
		}

		internal override int GetSignatureHashAlgorithm()
		{
			return GetIsSignatureAlgorithm() ? SBConstants.__Global.GetHashAlgorithmBySigAlgorithm(FSigAlgorithm) : SBConstants.ConstantGroups.SB_ALGORITHM_UNKNOWN;
		}

		public int HashAlgorithm
		{
			get { return GetSignatureHashAlgorithm(); }
		}

		public override void Assign(TElAlgorithmIdentifier Source)
		{
			base.Assign(Source);
			if (Source is TElRSAAlgorithmIdentifier)
				FSigAlgorithm = ((TElRSAAlgorithmIdentifier)Source).FSigAlgorithm;
		}
	}

	public class TElRSAPSSAlgorithmIdentifier : TElAlgorithmIdentifier
	{
		protected internal int FHashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA1;

		internal override void LoadParameters(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			FHashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA1;
			if (Tag.Count < 2 || !Tag.GetField(1).CheckType(0x30, true))
				return;
			SBASN1Tree.TElASN1ConstrainedTag Params = SBASN1Tree.TElASN1CustomTag.op_Implicit(Tag.GetField(1));
			if (Params.Count > 0 && Params.GetField(0).CheckType(0xA0, true))
			{
				SBASN1Tree.TElASN1ConstrainedTag Hash = SBASN1Tree.TElASN1CustomTag.op_Implicit(Params.GetField(0));
				if (Hash.Count != 1 || !Hash.GetField(0).CheckType(0x30, true))
					throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
				SBASN1Tree.TElASN1ConstrainedTag HashId = SBASN1Tree.TElASN1CustomTag.op_Implicit(Hash.GetField(0));
				if (HashId.Count < 1 || !HashId.GetField(0).CheckType(6, false))
					throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
				FHashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(HashId.GetField(0).Content);
			}
		}

		internal override bool GetIsSignatureAlgorithm()
		{
			return true;
		}

		internal override int GetSignatureHashAlgorithm()
		{
			return FHashAlgorithm;
		}

		public int HashAlgorithm
		{
			get { return FHashAlgorithm; }
			set { FHashAlgorithm = value; }
		}

		// The RSASSA-PSS parameters the certificate manager sets and reads (RFC 4055 defaults); LoadParameters reads only the hash.
		protected internal int FSaltSize = 20, FMGF = SBConstants.__Global.SB_CERT_MGF1, FMGFHashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA1, FTrailerField = 1;
		public int SaltSize { get { return FSaltSize; } set { FSaltSize = value; } }
		public int MGF { get { return FMGF; } set { FMGF = value; } }
		public int MGFHashAlgorithm { get { return FMGFHashAlgorithm; } set { FMGFHashAlgorithm = value; } }
		public int TrailerField { get { return FTrailerField; } set { FTrailerField = value; } }

		public override void Assign(TElAlgorithmIdentifier Source)
		{
			base.Assign(Source);
			if (Source is TElRSAPSSAlgorithmIdentifier)
				FHashAlgorithm = ((TElRSAPSSAlgorithmIdentifier)Source).FHashAlgorithm;
		}
	}

	public class TElRSAOAEPAlgorithmIdentifier : TElAlgorithmIdentifier
	{
	}

	public class TElDSAAlgorithmIdentifier : TElAlgorithmIdentifier
	{
		/// <summary>The signature algorithm code of a dsa-with-SHA* OID; unknown for the DSA key OID.</summary>
		protected internal int FSigAlgorithm = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_UNKNOWN;

		internal override bool GetIsSignatureAlgorithm()
		{
			return FSigAlgorithm != SBConstants.ConstantGroups.SB_CERT_ALGORITHM_UNKNOWN;
		}

		internal override int GetSignatureHashAlgorithm()
		{
			return GetIsSignatureAlgorithm() ? SBConstants.__Global.GetHashAlgorithmBySigAlgorithm(FSigAlgorithm) : SBConstants.ConstantGroups.SB_ALGORITHM_UNKNOWN;
		}

		public override void Assign(TElAlgorithmIdentifier Source)
		{
			base.Assign(Source);
			if (Source is TElDSAAlgorithmIdentifier)
				FSigAlgorithm = ((TElDSAAlgorithmIdentifier)Source).FSigAlgorithm;
		}
	}

	public class TElGOST3411WithGOST3410AlgorithmIdentifier : TElAlgorithmIdentifier
	{
		internal override bool GetIsSignatureAlgorithm()
		{
			return true;
		}
	}
}
