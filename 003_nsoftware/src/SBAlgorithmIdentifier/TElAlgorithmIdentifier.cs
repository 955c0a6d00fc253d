// Written from its callers (the EC/ML-DSA/ML-KEM identifiers of this unit; SBX509's CreateFromTag): the base TElAlgorithmIdentifier
// and its error class are absent from the first commit. Only the members the subclasses use or override and the callers (SBX509,
// SBCRL, SBPKCS10) call.
namespace SBAlgorithmIdentifier
{
	public class EElAlgorithmIdentifierError : SBBaseClasses.ESecureBlackboxError
	{
		public EElAlgorithmIdentifierError(string AMessage) : base(AMessage) { }
	}

	/// <summary>An AlgorithmIdentifier: the algorithm OID plus parameters the subclasses read and write.</summary>
	public class TElAlgorithmIdentifier : SBBaseClasses.TSBDisposableBase
	{
		protected internal byte[] FAlgorithmOID = new byte[0];

		internal virtual void LoadParameters(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
		}

		internal virtual void SaveParameters(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
		}

		internal virtual bool CheckAlgorithmOID(byte[] OID)
		{
			return true;
		}

		/// <summary>Sets the OID after the subclass has accepted it.</summary>
		internal virtual void SetAlgorithmOID(byte[] Value)
		{
			if (!CheckAlgorithmOID(Value))
				throw new EElAlgorithmIdentifierError("Invalid algorithm OID");
			FAlgorithmOID = SBBufferUtils.__Global.CloneArray(Value);
		}

		internal virtual bool GetIsSignatureAlgorithm()
		{
			return false;
		}

		internal virtual bool GetIsPublicKeyAlgorithm()
		{
			return false;
		}

		internal virtual bool GetIsEncryptionAlgorithm()
		{
			return false;
		}

		internal virtual int GetSignatureHashAlgorithm()
		{
			return SBConstants.ConstantGroups.SB_ALGORITHM_UNKNOWN;
		}

		/// <summary>The algorithm code of the OID (SBConstants' known-OID table; 32767 when unknown); the EC key OID's table code
		/// (29701) is given as SB_CERT_ALGORITHM_EC, the code SBX509 reads keys by.</summary>
		public int Algorithm
		{
			get { int a = SBConstants.__Global.GetAlgorithmByOID(FAlgorithmOID); return a == 29701 ? SBConstants.ConstantGroups.SB_CERT_ALGORITHM_EC : a; }
			set { SetAlgorithmOID(SBConstants.__Global.GetOIDByAlgorithm(value)); }
		}

		public byte[] AlgorithmOID
		{
			get { return FAlgorithmOID; }
			set { SetAlgorithmOID(value); }
		}

		/// <summary>Loads the AlgorithmIdentifier SEQUENCE { OID, parameters } in Tag: the OID, then the subclass's parameters.</summary>
		public void LoadFromTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			if (Tag == null || !Tag.CheckType(0x30, true) || Tag.Count < 1 || !Tag.GetField(0).CheckType(6, false))
				throw new EElAlgorithmIdentifierError("Invalid algorithm identifier");
			SetAlgorithmOID(Tag.GetField(0).Content);
			LoadParameters(Tag);
		}

		/// <summary>
		/// A new identifier of the class OID's algorithm calls for: RSA (plain and signature OIDs), RSA-PSS, RSA-OAEP, DSA (key and
		/// signature), EC key, ECDSA signature, EdDSA, GOST R 34.10 key, GOST R 34.11/34.10 signature, ML-DSA, ML-KEM; any other OID
		/// gives the base class. The OID is set, the parameters are not read.
		/// </summary>
		static TElAlgorithmIdentifier CreateByOID(byte[] OID)
		{
			int Alg = SBConstants.__Global.GetAlgorithmByOID(OID);
			int KeyAlg = SBConstants.__Global.GetKeyAlgorithmBySigAlgorithm(Alg);
			bool IsSig = KeyAlg != SBConstants.ConstantGroups.SB_CERT_ALGORITHM_UNKNOWN && KeyAlg != Alg;
			if (KeyAlg == SBConstants.ConstantGroups.SB_CERT_ALGORITHM_UNKNOWN)
				KeyAlg = Alg;
			TElAlgorithmIdentifier Result;
			TElMLDSAAlgorithmIdentifier MLDSA = new TElMLDSAAlgorithmIdentifier();
			TElMLKEMAlgorithmIdentifier MLKEM = new TElMLKEMAlgorithmIdentifier();
			if (KeyAlg == SBConstants.ConstantGroups.SB_CERT_ALGORITHM_ID_RSAPSS)
				Result = new TElRSAPSSAlgorithmIdentifier();
			else if (KeyAlg == SBConstants.ConstantGroups.SB_CERT_ALGORITHM_ID_RSAOAEP)
				Result = new TElRSAOAEPAlgorithmIdentifier();
			else if (KeyAlg == SBConstants.ConstantGroups.SB_CERT_ALGORITHM_ID_RSAENCRYPTION)
				Result = new TElRSAAlgorithmIdentifier { FSigAlgorithm = IsSig ? Alg : SBConstants.ConstantGroups.SB_CERT_ALGORITHM_UNKNOWN };
			else if (KeyAlg == SBConstants.ConstantGroups.SB_CERT_ALGORITHM_ID_DSA)
				Result = new TElDSAAlgorithmIdentifier { FSigAlgorithm = IsSig ? Alg : SBConstants.ConstantGroups.SB_CERT_ALGORITHM_UNKNOWN };
			else if (KeyAlg == SBConstants.ConstantGroups.SB_CERT_ALGORITHM_EC && IsSig)
				Result = new TElECDSAAlgorithmIdentifier { FHashAlgorithm = SBConstants.__Global.GetHashAlgorithmBySigAlgorithm(Alg) };
			else if (KeyAlg == SBConstants.ConstantGroups.SB_CERT_ALGORITHM_EC || KeyAlg == 29701) // the EC key OID's table code
				Result = new TElECAlgorithmIdentifier();
			else if ((KeyAlg == SBConstants.ConstantGroups.SB_CERT_ALGORITHM_GOST_R3410_1994 || KeyAlg == SBConstants.ConstantGroups.SB_CERT_ALGORITHM_GOST_R3410_2001) && IsSig)
				Result = new TElGOST3411WithGOST3410AlgorithmIdentifier();
			else if (KeyAlg == SBConstants.ConstantGroups.SB_CERT_ALGORITHM_GOST_R3410_1994 || KeyAlg == SBConstants.ConstantGroups.SB_CERT_ALGORITHM_GOST_R3410_2001)
				Result = new TElGOST3410AlgorithmIdentifier();
			else if (SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_EDDSA_ED25519) || SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_EDDSA_ED448))
				Result = new TElEdDSAAlgorithmIdentifier { FVariant = SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_EDDSA_ED448) ? TSBEdDSAAlgorithmVariant.edvEd448 : TSBEdDSAAlgorithmVariant.edvEd25519 };
			else if (MLDSA.CheckAlgorithmOID(OID))
				Result = MLDSA;
			else if (MLKEM.CheckAlgorithmOID(OID))
				Result = MLKEM;
			else
				Result = new TElAlgorithmIdentifier();
			Result.SetAlgorithmOID(OID);
			return Result;
		}

		/// <summary>
		/// Reads the AlgorithmIdentifier SEQUENCE { OID, parameters } in Tag into the identifier class its algorithm calls for (SBX509's
		/// certificate and key parsing). Raises EElAlgorithmIdentifierError for a malformed identifier.
		/// </summary>
		public static TElAlgorithmIdentifier CreateFromTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			if (Tag == null || Tag.Count < 1 || !Tag.GetField(0).CheckType(6, false))
				throw new EElAlgorithmIdentifierError("Invalid algorithm identifier");
			TElAlgorithmIdentifier Result = CreateByOID(Tag.GetField(0).Content);
			Result.LoadParameters(Tag);
			return Result;
		}

		/// <summary>The identifier of an algorithm code (SBPKCS10): the signature OID of a signature code, else the key OID of a
		/// public-key code, else the algorithm's OID; an unknown code raises EElAlgorithmIdentifierError.</summary>
		public static TElAlgorithmIdentifier CreateByAlgorithm(int Algorithm)
		{
			byte[] OID = SBConstants.__Global.GetOIDBySigAlgorithm(Algorithm);
			if (OID == null || OID.Length == 0)
				OID = SBConstants.__Global.GetOIDByPKAlgorithm(Algorithm);
			if (OID == null || OID.Length == 0)
				OID = SBConstants.__Global.GetOIDByAlgorithm(Algorithm);
			if (OID == null || OID.Length == 0)
				throw new EElAlgorithmIdentifierError("Unsupported algorithm");
			return CreateByOID(OID);
		}

		/// <summary>A copy of the same class (Assign copies what the class holds).</summary>
		public TElAlgorithmIdentifier Clone()
		{
			TElAlgorithmIdentifier Result = (TElAlgorithmIdentifier)System.Activator.CreateInstance(GetType(), true);
			Result.Assign(this);
			return Result;
		}

		public bool IsSignatureAlgorithm
		{
			get { return GetIsSignatureAlgorithm(); }
		}

		/// <summary>The hash algorithm a signature identifier names (SB_ALGORITHM_UNKNOWN for other identifiers).</summary>
		public int SignatureHashAlgorithm
		{
			get { return GetSignatureHashAlgorithm(); }
		}

		/// <summary>CreateFromTag over the DER AlgorithmIdentifier in Buffer[Index..Index+Size) (SBCRL's signature algorithms).</summary>
		public static TElAlgorithmIdentifier CreateFromBuffer(byte[] Buffer, int Index, int Size)
		{
			SBASN1Tree.TElASN1ConstrainedTag Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (!Tag.LoadFromBuffer(Buffer, Index, Size) || Tag.Count != 1 || !Tag.GetField(0).CheckType(0x30, true))
					throw new EElAlgorithmIdentifierError("Invalid algorithm identifier");
				return CreateFromTag(SBASN1Tree.TElASN1CustomTag.op_Implicit(Tag.GetField(0)));
			}
			finally
			{
				object Obj = Tag;
				SBUtils.__Global.FreeAndNil(ref Obj);
			}
		}

		/// <summary>Writes the AlgorithmIdentifier SEQUENCE { OID, parameters } into Tag (SBCRL's TBS list).</summary>
		public void SaveToTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			Tag.TagId = 0x30;
			SBASN1Tree.TElASN1SimpleTag Oid = SBASN1Tree.TElASN1CustomTag.op_Implicit(Tag.GetField(Tag.AddField(false)));
			Oid.TagId = 6;
			Oid.Content = FAlgorithmOID;
			SaveParameters(Tag);
		}

		/// <summary>Writes the AlgorithmIdentifier SEQUENCE into Buffer (Size: room on entry, length on return).</summary>
		public bool SaveToBuffer(ref byte[] Buffer, ref int Size)
		{
			SBASN1Tree.TElASN1ConstrainedTag Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			Tag.TagId = 0x30;
			SBASN1Tree.TElASN1SimpleTag Oid = SBASN1Tree.TElASN1CustomTag.op_Implicit(Tag.GetField(Tag.AddField(false)));
			Oid.TagId = 6;
			Oid.Content = FAlgorithmOID;
			SaveParameters(Tag);
			return Tag.SaveToBuffer(ref Buffer, ref Size);
		}

		/// <summary>Same algorithm: the OIDs are equal (SBCRL compares the outer and TBS signature algorithms).</summary>
		public virtual bool Equals(TElAlgorithmIdentifier Other)
		{
			return Other != null && SBBufferUtils.__Global.CompareContent(FAlgorithmOID, Other.FAlgorithmOID);
		}

		public virtual void Assign(TElAlgorithmIdentifier Source)
		{
			FAlgorithmOID = SBBufferUtils.__Global.CloneArray(Source.FAlgorithmOID);
		}
	}
}
