using SBDumper;
using SBKMIPEncodingCommon;

// Written from its callers (the KMIP objects, operations and messages): the absent __Global of SBKMIPCommon.
namespace SBKMIPCommon
{
	public partial class __Global
	{
		public const int SB_KMIP_OP_SIGN = 33;
		public const int SB_KMIP_OP_SIGNATURE_VERIFY = 34;

		/// <summary>
		/// Reports a load problem of a message or batch item: the code (SBKMIPConstants.TSBKMIPLoadErrors) and text are
		/// recorded in the item's load result unless an earlier problem is recorded already; in strict mode the load
		/// stops with EElKMIPError.
		/// </summary>
		public static void ParsingError(int ErrorCode, string ErrorMessage, bool LiberalMode, ref int LoadResult, ref string LoadErrorMessage)
		{
			if (LoadResult == SBKMIPConstants.TSBKMIPLoadErrors.laeOK)
			{
				LoadResult = ErrorCode;
				LoadErrorMessage = ErrorMessage;
			}
			if (!LiberalMode)
				throw new SBKMIPConstants.EElKMIPError(ErrorMessage);
		}

		public static void ParsingError(SBSimpleTypes.KMIPValidationErrorCause ErrorCode, string ErrorMessage, bool LiberalMode, ref int LoadResult, ref string LoadErrorMessage)
		{
			ParsingError((int)ErrorCode, ErrorMessage, LiberalMode, ref LoadResult, ref LoadErrorMessage);
		}

		/// <summary>The KMIP Hashing Algorithm of an SB digest algorithm (MD2 1, MD5 3, SHA-1 4 ... SHA3-512 17).</summary>
		public static int KMIPHashAlgorithm(int Algorithm)
		{
			switch (Algorithm)
			{
				case SBConstants.__Global.SB_ALGORITHM_DGST_MD2: return 1;
				case SBConstants.__Global.SB_ALGORITHM_DGST_MD5: return 3;
				case SBConstants.__Global.SB_ALGORITHM_DGST_SHA1: return 4;
				case SBConstants.__Global.SB_ALGORITHM_DGST_SHA224: return 5;
				case SBConstants.__Global.SB_ALGORITHM_DGST_SHA256: return 6;
				case SBConstants.__Global.SB_ALGORITHM_DGST_SHA384: return 7;
				case SBConstants.__Global.SB_ALGORITHM_DGST_SHA512: return 8;
				case SBConstants.__Global.SB_ALGORITHM_DGST_RIPEMD160: return 9;
				case SBConstants.__Global.SB_ALGORITHM_DGST_WHIRLPOOL: return 11;
				case SBConstants.__Global.SB_ALGORITHM_DGST_SHA3_224: return 14;
				case SBConstants.__Global.SB_ALGORITHM_DGST_SHA3_256: return 15;
				case SBConstants.__Global.SB_ALGORITHM_DGST_SHA3_384: return 16;
				case SBConstants.__Global.SB_ALGORITHM_DGST_SHA3_512: return 17;
			}
			throw new SBKMIPConstants.EElKMIPError("Unsupported hash algorithm");
		}

		/// <summary>The KMIP Recommended Curve of an SB curve code (P-192 1 ... B-571 15).</summary>
		public static int KMIPEllipticCurve(int Curve)
		{
			string[] Names = { "secp192r1", "sect163k1", "sect163r2", "secp224r1", "sect233k1", "sect233r1", "secp256r1", "sect283k1",
				"sect283r1", "secp384r1", "sect409k1", "sect409r1", "secp521r1", "sect571k1", "sect571r1" };
			byte[] Oid = SBECCommon.__Global.GetOIDByCurve(Curve);
			string Name = Oid.Length == 0 ? null : Org.BouncyCastle.Asn1.Sec.SecNamedCurves.GetName(
				new Org.BouncyCastle.Asn1.DerObjectIdentifier(SBStrUtils.__Global.OIDToStr(Oid)));
			int Index = System.Array.IndexOf(Names, Name);
			if (Index < 0)
				throw new SBKMIPConstants.EElKMIPError("Unsupported elliptic curve");
			return Index + 1;
		}

		/// <summary>
		/// The KMIP Cryptographic Usage Mask of a certificate's key usage (digital signature: Sign|Verify, non-repudiation:
		/// Content Commitment, key/data encipherment: Wrap|Unwrap / Encrypt|Decrypt, key agreement, certificate and CRL
		/// signing); 0 without a certificate or a key usage extension.
		/// </summary>
		public static int GetCertificateKeyUsage(SBX509.TElX509Certificate Certificate)
		{
			if (Certificate == null || (Certificate.Extensions.Included & 4) == 0)
				return 0;
			SBX509Ext.TElKeyUsageExtension KU = Certificate.Extensions.KeyUsage;
			int Result = 0;
			if (KU.DigitalSignature) Result |= 1 | 2;
			if (KU.NonRepudiation) Result |= 0x400;
			if (KU.KeyEncipherment) Result |= 0x10 | 0x20;
			if (KU.DataEncipherment) Result |= 4 | 8;
			if (KU.KeyAgreement) Result |= 0x800;
			if (KU.KeyCertSign) Result |= 0x1000;
			if (KU.CRLSign) Result |= 0x2000;
			return Result;
		}

		/// <summary>Writes a managed object to the dumper: its kind, then its encoded node tree (when it is complete).</summary>
		public static void DumperKMIPObject(TSBDumperDetailLevel Level, string ObjectID, string Package, string Module, string ClassName, string Method, TElKMIPObject Obj)
		{
			TElDumper Dumper = SBDumper.__Global.Dumper();
			if (Dumper == null || Dumper.Level == TSBDumperDetailLevel.ddlNone)
				return;
			Dumper.WriteString(Level, ObjectID, Package, Module, ClassName, Method, "Object: " + (Obj == null ? "NULL" : Obj.GetType().Name));
			if (Obj != null && Obj.IsSet())
			{
				TElKMIPNode Node = new TElKMIPNode();
				Obj.SaveToNode(Node);
				SBKMIPEncodingCommon.__Global.DumperKMIPNode(Level, ObjectID, Package, Module, ClassName, Method, Node);
			}
		}

		/// <summary>Writes the credential types of a request's authentication to the dumper.</summary>
		public static void DumperKMIPCredentials(TSBDumperDetailLevel Level, string ObjectID, string Package, string Module, string ClassName, string Method, TElKMIPCredentialList Credentials)
		{
			TElDumper Dumper = SBDumper.__Global.Dumper();
			if (Dumper == null || Dumper.Level == TSBDumperDetailLevel.ddlNone)
				return;
			int Count = Credentials == null ? 0 : Credentials.Count;
			Dumper.WriteString(Level, ObjectID, Package, Module, ClassName, Method, "Credentials: " + Count);
			for (int i = 0; i < Count; i++)
				Dumper.WriteString(Level, ObjectID, Package, Module, ClassName, Method, "Credential Type: " + Credentials[i].CredentialType);
		}

		/// <summary>Writes a key value to the dumper: its kind, then its encoded node tree (when it is complete).</summary>
		public static void DumperKMIPKeyValue(TSBDumperDetailLevel Level, string ObjectID, string Package, string Module, string ClassName, string Method, TElKMIPKeyValue KeyValue)
		{
			TElDumper Dumper = SBDumper.__Global.Dumper();
			if (Dumper == null || Dumper.Level == TSBDumperDetailLevel.ddlNone)
				return;
			if (KeyValue == null)
			{
				Dumper.WriteString(Level, ObjectID, Package, Module, ClassName, Method, "Key Value: NULL");
				return;
			}
			Dumper.WriteString(Level, ObjectID, Package, Module, ClassName, Method, "Key Value: " + KeyValue.GetType().Name);
			if (KeyValue.IsSet())
			{
				TElKMIPNode Node = new TElKMIPNode();
				KeyValue.SaveToNode(Node);
				SBKMIPEncodingCommon.__Global.DumperKMIPNode(Level, ObjectID, Package, Module, ClassName, Method, Node);
			}
		}
	}
}
