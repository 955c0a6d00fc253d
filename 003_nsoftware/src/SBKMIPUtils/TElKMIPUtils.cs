using SBKMIPCommon;
using SBKMIPConstants;
using SBKMIPMessageEncoding;
using SBSymmetricCrypto;
using SBX509;
using C = SBConstants.__Global;

// Written from its callers (the KMIP client engine and the KMIP crypto provider): conversions between the library's
// key and certificate objects and KMIP managed objects, absent from the first commit. Symmetric keys travel as a Raw
// key block with a plaintext key value, certificates as X.509 DER, RSA public keys as SubjectPublicKeyInfo (X.509 key
// format) and RSA private keys as RSAPrivateKey (PKCS#1); other public-key algorithms and formats raise EElKMIPError
// "Operation is not supported".
namespace SBKMIPUtils
{
	public class TElKMIPUtils
	{
		/// <summary>A KMIP Object Type value as the servers' events pass it.</summary>
		public static short GetObjectType(int ObjectType)
		{
			return (short)ObjectType;
		}

		/// <summary>The HTTP content type of an encoder's messages.</summary>
		public static string GetEncoderContentType(TElKMIPEncoder Encoder)
		{
			if (Encoder is SBKMIPMessageXMLEncoding.TElKMIPXMLEncoder)
				return SBKMIPMessageXMLEncoding.TElKMIPXMLEncoder.GetContentType();
			if (Encoder is SBKMIPMessageJSONEncoding.TElKMIPJSONEncoder)
				return SBKMIPMessageJSONEncoding.TElKMIPJSONEncoder.GetContentType();
			if (Encoder is TElKMIPTTLVEncoder)
				return TElKMIPTTLVEncoder.GetContentType();
			throw new EElKMIPError("Operation is not supported");
		}

		/// <summary>A Symmetric Key object: KMIP Cryptographic Algorithm (DES 1, 3DES 2, AES 3, RC2 21), length and key bytes; key format Raw (1) when the request names none (0).</summary>
		public static TElKMIPSymmetricKeyObject SetSymmetricKey(TElSymmetricKeyMaterial Key, int KeyFormatType)
		{
			int Algorithm;
			switch (Key.Algorithm)
			{
				case C.SB_ALGORITHM_CNT_DES: Algorithm = 1; break;
				case C.SB_ALGORITHM_CNT_3DES: Algorithm = 2; break;
				case C.SB_ALGORITHM_CNT_AES128:
				case C.SB_ALGORITHM_CNT_AES192:
				case C.SB_ALGORITHM_CNT_AES256: Algorithm = 3; break;
				case C.SB_ALGORITHM_CNT_RC2: Algorithm = 21; break;
				default: throw new EElKMIPError("Unsupported symmetric algorithm");
			}
			byte[] Value = Key.Key;
			TElKMIPSymmetricKeyObject Result = new TElKMIPSymmetricKeyObject(KeyFormatType > 0 ? KeyFormatType : 1);
			Result.KeyBlock.CryptographicAlgorithm = Algorithm;
			Result.KeyBlock.CryptographicLength = (Value == null ? 0 : Value.Length) * 8;
			Result.KeyBlock.KeyValue = new TElKMIPPlaintextKeyValue(Value);
			return Result;
		}

		/// <summary>The key material of a Symmetric Key object with a plaintext key value.</summary>
		public static TElSymmetricKeyMaterial GetSymmetricKey(TElKMIPSymmetricKeyObject Obj)
		{
			TElKMIPPlaintextKeyValue Value = Obj.KeyBlock.KeyValue as TElKMIPPlaintextKeyValue;
			if (Value == null)
				throw new EElKMIPError("Operation is not supported");
			int Algorithm;
			switch (Obj.KeyBlock.CryptographicAlgorithm)
			{
				case 1: Algorithm = C.SB_ALGORITHM_CNT_DES; break;
				case 2: Algorithm = C.SB_ALGORITHM_CNT_3DES; break;
				case 3:
					Algorithm = Value.KeyMaterial.Length == 32 ? C.SB_ALGORITHM_CNT_AES256 : Value.KeyMaterial.Length == 24 ? C.SB_ALGORITHM_CNT_AES192 : C.SB_ALGORITHM_CNT_AES128;
					break;
				case 21: Algorithm = C.SB_ALGORITHM_CNT_RC2; break;
				default: throw new EElKMIPError("Unsupported symmetric algorithm");
			}
			TElSymmetricKeyMaterial Result = new TElSymmetricKeyMaterial(Algorithm);
			Result.Key = Value.KeyMaterial;
			return Result;
		}

		/// <summary>A Certificate object (Certificate Type X.509) with the certificate's DER.</summary>
		public static TElKMIPCertificateObject SetCertificate(TElX509Certificate Certificate, int CertificateType)
		{
			byte[] Der = SBUtils.__Global.EmptyArray();
			int Size = 0;
			Certificate.SaveToBuffer(ref Der, ref Size);
			Der = new byte[Size];
			Certificate.SaveToBuffer(ref Der, ref Size);
			return new TElKMIPCertificateObject(1, SBStrUtils.__Global.SBCopy(Der, 0, Size));
		}

		public static TElX509Certificate GetCertificate(TElKMIPCertificateObject Obj)
		{
			TElX509Certificate Result = new TElX509Certificate();
			Result.LoadFromBuffer(Obj.CertificateValue);
			return Result;
		}

		/// <summary>An RSA Private Key object: the key's RSAPrivateKey (Key Format Type PKCS#1, 3), KMIP algorithm RSA (4).</summary>
		public static TElKMIPPrivateKeyObject SetPrivateKey(SBPublicKeyCrypto.TElPublicKeyMaterial Key, int KeyFormatType)
		{
			TElKMIPPrivateKeyObject Result = new TElKMIPPrivateKeyObject(RSAKeyFormat(Key, KeyFormatType, 3));
			FillKeyBlock(Result.KeyBlock, Key, true);
			return Result;
		}

		/// <summary>An RSA Public Key object: the key's SubjectPublicKeyInfo (Key Format Type X.509, 5), KMIP algorithm RSA (4).</summary>
		public static TElKMIPPublicKeyObject SetPublicKey(SBPublicKeyCrypto.TElPublicKeyMaterial Key, int KeyFormatType)
		{
			TElKMIPPublicKeyObject Result = new TElKMIPPublicKeyObject(RSAKeyFormat(Key, KeyFormatType, 5));
			FillKeyBlock(Result.KeyBlock, Key, false);
			return Result;
		}

		public static SBPublicKeyCrypto.TElPublicKeyMaterial GetPrivateKey(TElKMIPPrivateKeyObject Obj)
		{
			SBPublicKeyCrypto.TElRSAKeyMaterial Result = new SBPublicKeyCrypto.TElRSAKeyMaterial();
			byte[] Value = RSAKeyValue(Obj.KeyBlock);
			Result.LoadSecret(Value, 0, Value.Length);
			return Result;
		}

		public static SBPublicKeyCrypto.TElPublicKeyMaterial GetPublicKey(TElKMIPPublicKeyObject Obj)
		{
			SBPublicKeyCrypto.TElRSAKeyMaterial Result = new SBPublicKeyCrypto.TElRSAKeyMaterial();
			byte[] Value = RSAKeyValue(Obj.KeyBlock);
			Result.LoadPublic(Value, 0, Value.Length);
			return Result;
		}

		// RSA keys only (the KMIP algorithm 4), in the one format the built-in key saves (0 asks for it).
		static int RSAKeyFormat(SBPublicKeyCrypto.TElPublicKeyMaterial Key, int KeyFormatType, int Format)
		{
			if (!(Key is SBPublicKeyCrypto.TElRSAKeyMaterial) || (KeyFormatType != 0 && KeyFormatType != Format))
				throw new EElKMIPError("Operation is not supported");
			return Format;
		}

		static void FillKeyBlock(TElKMIPKeyBlock Block, SBPublicKeyCrypto.TElPublicKeyMaterial Key, bool Secret)
		{
			byte[] Value = null;
			int Size = 0;
			if (Secret) Key.SaveSecret(ref Value, 0, ref Size); else Key.SavePublic(ref Value, 0, ref Size);
			Value = new byte[Size];
			if (Secret) Key.SaveSecret(ref Value, 0, ref Size); else Key.SavePublic(ref Value, 0, ref Size);
			Block.CryptographicAlgorithm = 4;
			Block.CryptographicLength = Key.Bits;
			Block.KeyValue = new TElKMIPPlaintextKeyValue(SBStrUtils.__Global.SBCopy(Value, 0, Size));
		}

		static byte[] RSAKeyValue(TElKMIPKeyBlock Block)
		{
			TElKMIPPlaintextKeyValue Value = Block.KeyValue as TElKMIPPlaintextKeyValue;
			if (Value == null || Block.CryptographicAlgorithm != 4)
				throw new EElKMIPError("Operation is not supported");
			return Value.KeyMaterial;
		}

		/// <summary>The bytes an object carries: the certificate's DER, a key's plaintext key material, opaque data.</summary>
		public static byte[] GetObjectBytes(TElKMIPObject Obj)
		{
			if (Obj is TElKMIPCertificateObject)
				return SBBufferUtils.__Global.CloneArray(((TElKMIPCertificateObject)Obj).CertificateValue);
			if (Obj is TElKMIPOpaqueObject)
				return SBBufferUtils.__Global.CloneArray(((TElKMIPOpaqueObject)Obj).OpaqueDataValue);
			TElKMIPKeyBlock Block = Obj is TElKMIPSymmetricKeyObject ? ((TElKMIPSymmetricKeyObject)Obj).KeyBlock
				: Obj is TElKMIPKeyBlockObject ? ((TElKMIPKeyBlockObject)Obj).KeyBlock
				: Obj is TElKMIPPublicKeyObject ? ((TElKMIPPublicKeyObject)Obj).KeyBlock
				: Obj is TElKMIPPrivateKeyObject ? ((TElKMIPPrivateKeyObject)Obj).KeyBlock : null;
			if (Block != null && Block.KeyValue is TElKMIPPlaintextKeyValue)
				return SBBufferUtils.__Global.CloneArray(((TElKMIPPlaintextKeyValue)Block.KeyValue).KeyMaterial);
			return SBUtils.__Global.EmptyArray();
		}
	}
}
