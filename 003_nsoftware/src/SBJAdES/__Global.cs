// Written from its callers (LoadIssuerSerialFromBuffer for TElJAdESSigningCertInfo's "kid"): the SBJAdES unit's global functions and table are absent from the first commit.
using SBConstants;

namespace SBJAdES
{
	public partial class __Global
	{
		// The hash each JWS algorithm signs with, indexed by SBJWCrypto.TSBJWSignAlgorithm. ML-DSA (which signs the message
		// itself) and ESKP name no hash: unknown, so a hash function for them raises "unsupported".
		public static readonly int[] SignAlgHashAlg = new int[] {
			SBConstants.__Global.SB_ALGORITHM_UNKNOWN,
			SBConstants.__Global.SB_ALGORITHM_DGST_SHA256, SBConstants.__Global.SB_ALGORITHM_DGST_SHA384, SBConstants.__Global.SB_ALGORITHM_DGST_SHA512,
			SBConstants.__Global.SB_ALGORITHM_DGST_SHA256, SBConstants.__Global.SB_ALGORITHM_DGST_SHA384, SBConstants.__Global.SB_ALGORITHM_DGST_SHA512,
			SBConstants.__Global.SB_ALGORITHM_DGST_SHA256, SBConstants.__Global.SB_ALGORITHM_DGST_SHA384, SBConstants.__Global.SB_ALGORITHM_DGST_SHA512,
			SBConstants.__Global.SB_ALGORITHM_DGST_SHA256, SBConstants.__Global.SB_ALGORITHM_DGST_SHA384, SBConstants.__Global.SB_ALGORITHM_DGST_SHA512,
			SBConstants.__Global.SB_ALGORITHM_DGST_SHA256, SBConstants.__Global.SB_ALGORITHM_DGST_SHA384, SBConstants.__Global.SB_ALGORITHM_DGST_SHA512,
			SBConstants.__Global.SB_ALGORITHM_UNKNOWN, SBConstants.__Global.SB_ALGORITHM_UNKNOWN, SBConstants.__Global.SB_ALGORITHM_UNKNOWN,
			SBConstants.__Global.SB_ALGORITHM_UNKNOWN,
			SBConstants.__Global.SB_ALGORITHM_DGST_SHA256, SBConstants.__Global.SB_ALGORITHM_DGST_SHA512, SBConstants.__Global.SB_ALGORITHM_UNKNOWN,
			SBConstants.__Global.SB_ALGORITHM_DGST_SHA512, SBConstants.__Global.SB_ALGORITHM_DGST_SHA512 };

		/// <summary>Frees the hash functions in the list and empties it.</summary>
		public static void ClearHashFuncs(SBLists.ArrayList HashFuncs)
		{
			for (int i = 0; i < HashFuncs.Count; i++)
			{
				object o = HashFuncs[i];
				HashFuncs[i] = null;
				SBUtils.__Global.FreeAndNil(ref o);
			}
			HashFuncs.Clear();
		}

		/// <summary>The DER IssuerSerial (RFC 5035: SEQUENCE { GeneralNames { [4] Name }, INTEGER }) of a certificate.</summary>
		public static byte[] SaveIssuerSerialToBuffer(SBRDN.TElRelativeDistinguishedName IssuerRDN, byte[] SerialNumber)
		{
			byte[] Names = SBASN1.__Global.WritePrimitive(0x30, SBASN1.__Global.WritePrimitive(0xA4, IssuerRDN.SaveToBuffer()));
			return SBASN1.__Global.WritePrimitive(0x30, SBBufferUtils.__Global.SBConcatArrays(Names, SBASN1.__Global.WriteInteger(SerialNumber, 2)));
		}

		/// <summary>The worse of two chain validities (Invalid, StorageError, ChainUnvalidated, SelfSigned, Ok, worst first).</summary>
		public static SBX509.TSBCertificateValidity ChooseWorstCertificateValidity(SBX509.TSBCertificateValidity A, SBX509.TSBCertificateValidity B)
		{
			return Rank(A) >= Rank(B) ? A : B;
		}

		static int Rank(SBX509.TSBCertificateValidity V)
		{
			switch (V)
			{
				case SBX509.TSBCertificateValidity.cvOk: return 0;
				case SBX509.TSBCertificateValidity.cvSelfSigned: return 1;
				case SBX509.TSBCertificateValidity.cvChainUnvalidated: return 2;
				case SBX509.TSBCertificateValidity.cvStorageError: return 3;
				default: return 4;
			}
		}

		/// <summary>Reads a DER IssuerSerial: the issuer Name (the first directoryName) into IssuerRDN, the serial as result.
		/// Anything else leaves IssuerRDN empty and gives an empty serial.</summary>
		public static byte[] LoadIssuerSerialFromBuffer(byte[] Buffer, SBRDN.TElRelativeDistinguishedName IssuerRDN)
		{
			IssuerRDN.Clear();
			SBASN1Tree.TElASN1ConstrainedTag Root = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			if (Buffer == null || Buffer.Length == 0 || !Root.LoadFromBuffer(Buffer, 0, Buffer.Length) || Root.Count != 1 || !Root.GetField(0).CheckType(0x30, true))
				return SBUtils.__Global.EmptyArray();
			SBASN1Tree.TElASN1ConstrainedTag Seq = (SBASN1Tree.TElASN1ConstrainedTag)Root.GetField(0);
			if (Seq.Count != 2 || !Seq.GetField(0).CheckType(0x30, true) || !Seq.GetField(1).CheckType(2, false))
				return SBUtils.__Global.EmptyArray();
			SBASN1Tree.TElASN1ConstrainedTag Names = (SBASN1Tree.TElASN1ConstrainedTag)Seq.GetField(0);
			for (int i = 0; i < Names.Count; i++)
				if (Names.GetField(i).CheckType(0xA4, true))
				{
					SBASN1Tree.TElASN1ConstrainedTag DirName = (SBASN1Tree.TElASN1ConstrainedTag)Names.GetField(i);
					if (DirName.Count == 1 && DirName.GetField(0).CheckType(0x30, true))
						IssuerRDN.LoadFromTag((SBASN1Tree.TElASN1ConstrainedTag)DirName.GetField(0));
					break;
				}
			return ((SBASN1Tree.TElASN1SimpleTag)Seq.GetField(1)).Content;
		}
	}
}
