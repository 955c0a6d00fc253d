/*
 * Encrypts and decrypts data under a key derived from a password, using one of two schemes. In the
 * first scheme, key and IV come from repeated hashing of the password and an 8-byte salt
 * (DeriveKeyKDF1). In the second, a key comes from HMAC blocks (DeriveKeyKDF2) and the IV comes
 * from the parameters. An instance is set up either from an algorithm OID plus DER parameters,
 * which are parsed into fields, or from a cipher and hash choice, which fills in defaults, a
 * random salt and IV, and encoded parameters. Encrypt and Decrypt then pick a path through the
 * global tables at FIndex, derive the key and run a factory-made symmetric cipher.
 */
using System;
using SBUtils;
using SBConstants;
using SBHashFunction;
using SBX509;
using SBRSA;
using SBSymmetricCrypto;
using SBStrUtils;
using SBCustomCrypto;
using SBASN1Tree;
using SBSHA2;
using SBBufferUtils;
using SBCryptoProv;

namespace SBPKCS5
{
/// <summary>
/// PKCS#5 password-based encryption.
/// </summary>
public partial class TElPKCS5PBE : SBBaseClasses.TSBDisposableBase
{
	internal int FAlgorithm;
	internal int FKeyLength;
	internal int FIVLength;
	internal int FIterationCount;
	/// <summary>
	/// DeriveKeyKDF1 accepts only exactly 8 bytes here. KDF2 takes any length.
	/// </summary>
	internal byte[] FSalt;
	internal int FKeyDerivationFunction;
	internal int FPseudoRandomFunction;
	/// <summary>
	/// PRF output length in bytes. DeriveKeyKDF2 uses it as the block size, so it must change
	/// together with FPseudoRandomFunction.
	/// </summary>
	internal int FPseudoRandomFunctionSize;
	internal int FHashFunction;
	/// <summary>
	/// Index into the global SB_PKCS5_* tables (supported OIDs, PBES, hash and block functions).
	/// Every dispatch reads it, so both constructors set it before anything else.
	/// </summary>
	internal int FIndex;
	/// <summary>
	/// Used as the cipher IV on the PBES2 paths only. The PBES1 paths take their IV from the
	/// derived key instead.
	/// </summary>
	internal byte[] FIV;
	internal byte[] FEncryptionAlgorithm;
	internal byte[] FEncryptionAlgorithmParams;
	internal byte[] FSymmetricAlgorithm;
	/// <summary>
	/// Chooses which encoder WriteESParams uses.
	/// </summary>
	internal TSBPKCS5Version FVersion;

	/// <summary>
	/// Hashes password followed by salt once, then hashes each digest again, FIterationCount rounds
	/// in all, and truncates the last digest to Size bytes. For example, with a 20-byte digest,
	/// 2048 iterations and Size 16, the code runs 2048 hash rounds and keeps the first 16 bytes.
	/// </summary>
	internal void DeriveKeyKDF1(byte[] Password, int Size, ref byte[] Key)
	{
		int DigestSize;
		TElHashFunction Hash;
		byte[] Pass;
		int i;

		try
		{
			DigestSize = SBHashFunction.TElHashFunction.GetDigestSizeBits(FHashFunction, (TElCustomCryptoProvider)null);
		}
		catch(EElHashFunctionUnsupportedError ex)
		{
			throw new EElPKCS5UnsupportedError(ex.Message);
		}
		
		// The output is a single digest, so Size may not exceed the digest length in bytes. For
		// example, a 128-bit digest allows at most 16 bytes.
		if (DigestSize / 8 < Size)
		{
			throw new EElPKCS5InternalError("Digest too short");
		}
		
		// A null salt counts as length 0 and is rejected, as is a zero or negative iteration
		// count.
		if (((FSalt != null) ? FSalt.Length : 0) != 8 || FIterationCount <= 0)
		{
			throw new EElPKCS5InvalidParameterError("Invalid salt or iteration count");
		}
		
		try
		{
			Hash = new SBHashFunction.TElHashFunction(FHashFunction, (TElCustomCryptoProvider)null);
		}
		catch(EElHashFunctionUnsupportedError ex)
		{
			throw new EElPKCS5UnsupportedError(ex.Message);
		}
		
		try
		{
			try
			{
				// Only the first round sees password and salt. Each later round hashes just the
				// previous digest, which replaces Pass.
				Pass = SBBufferUtils.__Global.SBConcatArrays(Password, FSalt);
				
				for (i = 0; i < FIterationCount; i++)
				{
					// Reset clears state between rounds, so each round is an independent hash of
					// the previous output.
					Hash.Reset();
					Hash.Update(Pass, 0, ((Pass != null) ? Pass.Length : 0));
					Pass = Hash.Finish();
				}
			}
			finally
			{
				object HashObj = Hash;
				SBUtils.__Global.FreeAndNil(ref HashObj);
			}
		}
		catch(Exception ex)
		{
			// The unsupported-hash errors above are thrown outside this block and pass through
			// unchanged. Failures inside are re-thrown as-is or wrapped, as
			// DefaultExceptionHandler decides.
			if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
			{
				throw;
			}
			else
			{
				throw new EElPKCS5InternalError("Internal error");
			}
			
		}
		
		// Cuts the final digest down to the requested key size.
		SBUtils.__Global.SetLength(ref Pass, Size);
		Key = Pass;
	}

	/// <summary>
	/// Builds the key block by block. For block n, the first PRF input is the salt followed by n as
	/// a 4-byte big-endian number. Each later iteration feeds the previous PRF output back in, and
	/// all outputs are XORed into U. The blocks are appended and the result truncated to Size.
	/// </summary>
	internal void DeriveKeyKDF2(byte[] Password, int Size, ref byte[] Key)
	{
		int HLen;
		int nblocks;
		byte[] T = null, U = null;
		
		try
		{
			byte[] Tmp;
			
			try
			{
				HLen = FPseudoRandomFunctionSize;
				// Ceiling division. For example, HLen 20 and Size 24 give (23/20)+1 = 2 blocks, so
				// 40 bytes are built and cut to 24.
				nblocks = (Size - 1) / HLen + 1;
			}
			catch(SBHashFunction.EElHashFunctionUnsupportedError ex)
			{
				throw new EElPKCS5UnsupportedError(ex.Message);
			}
			
			// Key grows by concatenation, so it is emptied first. Any buffer the caller passed in
			// is discarded.
			SBUtils.__Global.SetLength(ref Key, 0);
			
			for (int n = 1; n <= nblocks; n++)
			{
				SBUtils.__Global.SetLength(ref U, HLen);
				// U starts at zero, so after the first XOR it equals the first PRF output.
				SBBufferUtils.__Global.FillChar(U, HLen, 0, 0);
				// Block counter starts at 1. For example, n = 1 is encoded as 00 00 00 01.
				Tmp = SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)(n));
				T = SBBufferUtils.__Global.SBConcatArrays(FSalt, Tmp);
				SBUtils.__Global.ReleaseArray(ref Tmp);
				
				for (int i = 0; i <= FIterationCount - 1; i++)
				{
					// The password bytes become a string here, and ComputeHmacDigest turns that
					// string back into bytes. The same G_UseUTF8AwarePRF flag picks the matching
					// conversion pair on both sides.
					if (__Global.G_UseUTF8AwarePRF)
					{
						T = ComputePrfOutput(SBStrUtils.__Global.UTF8ToStr(Password), T);
					}
					else
					{
						T = ComputePrfOutput(SBUtils.__Global.StringOfBytes(Password), T);
					}
					
					
					// XORs over the PRF output length. That matches U only while
					// FPseudoRandomFunctionSize equals the real output size of
					// FPseudoRandomFunction.
					for (int j = 0; j <= ((T != null) ? T.Length : 0) - 1; j++)
					{
						U[j] = (byte)(U[j] ^ T[j]);
						
					}
					
				}
				
				Key = SBBufferUtils.__Global.SBConcatArrays(Key, U);
			}
			
			SBUtils.__Global.SetLength(ref Key, Size);
		}
		finally
		{
			// Intermediate buffers are released whether derivation succeeds or throws.
			SBUtils.__Global.ReleaseArrays(ref T, ref U);
		}
	}

	internal void SetSalt(byte[] V)
	{
		// Stores a copy, so later changes to the caller's array do not affect key derivation.
		FSalt = SBBufferUtils.__Global.CloneArray(V);
	}

	/// <summary>
	/// Setting the current value again does nothing. An unsupported value throws and leaves the
	/// fields as they were. FPseudoRandomFunctionSize is recomputed only for MAC algorithms;
	/// otherwise it keeps its previous value.
	/// </summary>
	internal void SetPseudoRandomFunction(int Value)
	{
		
		if (FPseudoRandomFunction != Value)
		{
			if (this.IsPRFSupported(Value))
			{
				FPseudoRandomFunction = Value;
				
				if (SBConstants.__Global.IsMACAlgorithm(Value))
				{
					FPseudoRandomFunctionSize = SBHashFunction.TElHashFunction.GetDigestSizeBits(Value, (TElCustomCryptoProvider)null) / 8;
				}
				
			}
			else
			{
				throw new EElPKCS5UnsupportedError(string.Format("Unsupported pseudorandom function: {0}", SBStrUtils.__Global.IntToStr(Value)));
			}
			
		}
		
	}

	/// <summary>
	/// Expects a DER SEQUENCE (tag 48) holding an OCTET STRING salt (tag 4) and an INTEGER
	/// iteration count (tag 2). Hash and cipher are not encoded; they come from the tables at
	/// FIndex, so FIndex must be set before this call.
	/// </summary>
	internal void ProcessPBES1Params(byte[] Params)
	{
		TElASN1ConstrainedTag Tag;
		
		Tag = TElASN1ConstrainedTag.CreateInstance();
		try
		{
			if (!Tag.LoadFromBuffer(Params, 0, ((Params != null) ? Params.Length : 0)))
			{
				throw new EElPKCS5InvalidParameterError("Invalid parameters");
			}
			
			if (Tag.Count != 1 || !(Tag.GetField(0).CheckType(48, true)) || ((TElASN1ConstrainedTag)Tag.GetField(0)).Count != 2 || !((TElASN1ConstrainedTag)Tag.GetField(0)).GetField(0).CheckType(4, false) || !((TElASN1ConstrainedTag)Tag.GetField(0)).GetField(1).CheckType(2, false))
			{
				throw new EElPKCS5InvalidParameterError("Invalid parameters");
			}
			
			// The salt is taken straight from the parsed content and is checked for 8 bytes below.
			FSalt = ((TElASN1SimpleTag)((TElASN1ConstrainedTag)Tag.GetField(0)).GetField(0)).Content;
			FIterationCount = SBASN1Tree.__Global.ASN1ReadInteger((TElASN1SimpleTag)((TElASN1ConstrainedTag)Tag.GetField(0)).GetField(1));
			
			if (((FSalt != null) ? FSalt.Length : 0) != 8 || FIterationCount <= 0)
			{
				throw new EElPKCS5InvalidParameterError("Invalid parameters");
			}
			
			FHashFunction = SBPKCS5.__Global.SB_PKCS5_HASH_FUNCTIONS[FIndex];
			FAlgorithm = SBPKCS5.__Global.SB_PKCS5_BLOCK_FUNCTIONS[FIndex];
		}
		finally
		{
			object TagObj = Tag;
			SBUtils.__Global.FreeAndNil(ref TagObj);
		}
	}

	/// <summary>
	/// Expects a SEQUENCE of two AlgorithmIdentifier SEQUENCEs: key derivation first, then
	/// encryption scheme. Both are split into OID and parameters before either is processed. A
	/// malformed second entry therefore fails before any field is changed by the first.
	/// </summary>
	internal void ProcessPBES2Params(byte[] Params)
	{
		TElASN1ConstrainedTag Tag, T;
		byte[] OID1 = null, Params1 = null, OID2 = null, Params2 = null;
		
		Tag = TElASN1ConstrainedTag.CreateInstance();
		try
		{
			if (!Tag.LoadFromBuffer(Params, 0, ((Params != null) ? Params.Length : 0)))
			{
				throw new EElPKCS5InvalidParameterError("Invalid parameters");
			}
			
			if (Tag.Count != 1 || !(Tag.GetField(0).CheckType(48, true)) || ((TElASN1ConstrainedTag)Tag.GetField(0)).Count != 2 || !((TElASN1ConstrainedTag)Tag.GetField(0)).GetField(0).CheckType(48, true) || !((TElASN1ConstrainedTag)Tag.GetField(0)).GetField(1).CheckType(48, true))
			{
				throw new EElPKCS5InvalidParameterError("Invalid parameters");
			}
			
			T = (TElASN1ConstrainedTag)((TElASN1ConstrainedTag)Tag.GetField(0)).GetField(0);
			
			if (SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(T, ref OID1, ref Params1, false) != 0)
			{
				throw new EElPKCS5InvalidParameterError("Invalid parameters");
			}
			
			T = (TElASN1ConstrainedTag)((TElASN1ConstrainedTag)Tag.GetField(0)).GetField(1);
			
			if (SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(T, ref OID2, ref Params2, false) != 0)
			{
				throw new EElPKCS5InvalidParameterError("Invalid parameters");
			}
			
			// The order matters. ProcessEncryptionSchemeParams runs second and sets FKeyLength
			// from the cipher, replacing any key length read from the PBKDF2 parameters.
			ProcessKeyDerivationParams(OID1, Params1);
			ProcessEncryptionSchemeParams(OID2, Params2);
		}
		finally
		{
			object TagObj = Tag;
			SBUtils.__Global.FreeAndNil(ref TagObj);
			SBUtils.__Global.ReleaseArrays(ref OID1, ref Params1, ref OID2, ref Params2);
		}
	}

	/// <summary>
	/// Encodes the parameters that match FVersion. The result is stored as
	/// EncryptionAlgorithmParams.
	/// </summary>
	internal byte[] WriteESParams()
	{
		byte[] result = null;
		
		if (FVersion == TSBPKCS5Version.sbP5v1)
		{
			result = EncodePbes1Params();
		}
		else
		{
			result = EncodePbes2Params();
		}
		
		return result;
	}

	/// <summary>
	/// Creates an instance of the 
	///  <b>TElPKCS5PBE</b>
	///  class.
	/// </summary>
	/// <param name="OID">
	/// OID of algorithm.
	/// </param>
	/// <param name="Params">
	/// Encryption parameters.
	/// </param>
	public TElPKCS5PBE(byte[] OID, byte[] Params)
	{
		// A negative index means the OID matches no entry in the supported table.
		FIndex = SBPKCS5.__Global.FindAlgIndexByOID(OID);
		
		if (FIndex < 0)
		{
			throw new EElPKCS5UnsupportedError(7169, "Unsupported algorithm: %s", SBStrUtils.__Global.OIDToStr(OID));
		}
		
		// These are kept as received. They are returned by EncryptionAlgorithmOID and
		// EncryptionAlgorithmParams.
		FEncryptionAlgorithm = OID;
		FEncryptionAlgorithmParams = Params;
		
		// The PBES table value at FIndex decides which parameter format applies. 29249 takes the
		// PBES1 parse and 29250 the PBES2 parse; any other value throws.
		if (SBPKCS5.__Global.SB_PKCS5_PBES_FUNCTIONS[FIndex] == 29249)
		{
			this.ProcessPBES1Params(Params);
			FVersion = TSBPKCS5Version.sbP5v1;
		}
		else if (SBPKCS5.__Global.SB_PKCS5_PBES_FUNCTIONS[FIndex] == 29250)
		{
			this.ProcessPBES2Params(Params);
			FVersion = TSBPKCS5Version.sbP5v2;
		}
		else
		{
			throw new EElPKCS5UnsupportedError(7169, "Unsupported algorithm: %d", SBPKCS5.__Global.SB_PKCS5_PBES_FUNCTIONS[FIndex]);
		}
		
	}

	/// <summary>
	/// Creates an instance of the 
	///  <b>TElPKCS5PBE</b>
	///  class.
	/// </summary>
	/// <param name="StreamAlg">
	/// Data encryption algorithm. May be one of
	///  <b>SB_ALGORITHM_CNT_</b>
	/// xxx constants.
	/// </param>
	/// <param name="HashAlg">
	/// Hash function or HMAC algorithms. May be one of
	///  <b>SB_ALGORITHM_DGST_</b>
	/// xxx constants.
	/// </param>
	/// <param name="UseNewVersion">
	/// Specifies whether to use PKCS #5 v1.5 or PKCS #5 v2.0.
	/// </param>
	public TElPKCS5PBE(int StreamAlg, int HashAlg, bool UseNewVersion = true)
	{
		// Builds a new setup rather than parsing one. It fills in cipher, key and IV sizes and the
		// PRF, generates a random salt (and an IV for the new version), sets the iteration count
		// to 2048, and encodes the parameters at the end.
		TElASN1ConstrainedTag Tag;
		
		if (UseNewVersion)
		{
			// Table slot used for every cipher in the new-version scheme. FEncryptionAlgorithm is
			// read from this slot below.
			FIndex = 6;
			
			switch(StreamAlg)
			{
				case SBConstants.__Global.SB_ALGORITHM_CNT_DES:
					FKeyLength = 8;
					FIVLength = 8;
					FSymmetricAlgorithm = (byte[])SBConstants.__Global.SB_OID_DES_CBC;
					FAlgorithm = SBConstants.__Global.SB_ALGORITHM_CNT_DES;
					break;
				case SBConstants.__Global.SB_ALGORITHM_CNT_3DES:
					FKeyLength = 24;
					FIVLength = 8;
					FSymmetricAlgorithm = (byte[])SBConstants.__Global.SB_OID_DES_EDE3_CBC;
					FAlgorithm = SBConstants.__Global.SB_ALGORITHM_CNT_3DES;
					break;
				case SBConstants.__Global.SB_ALGORITHM_CNT_RC2:
					FKeyLength = 16;
					FIVLength = 8;
					FSymmetricAlgorithm = (byte[])SBConstants.__Global.SB_OID_RC2_CBC;
					FAlgorithm = SBConstants.__Global.SB_ALGORITHM_CNT_RC2;
					break;
				// Key and IV sizes are stored per cipher. For example, AES-256 gets a 32-byte key
				// and a 16-byte IV, while 3DES gets 24 and 8.
				case SBConstants.__Global.SB_ALGORITHM_CNT_AES128:
					FKeyLength = 16;
					FIVLength = 16;
					FSymmetricAlgorithm = (byte[])SBConstants.__Global.SB_OID_AES128_CBC;
					FAlgorithm = SBConstants.__Global.SB_ALGORITHM_CNT_AES128;
					break;
				case SBConstants.__Global.SB_ALGORITHM_CNT_AES192:
					FKeyLength = 24;
					FIVLength = 16;
					FSymmetricAlgorithm = (byte[])SBConstants.__Global.SB_OID_AES192_CBC;
					FAlgorithm = SBConstants.__Global.SB_ALGORITHM_CNT_AES192;
					break;
				case SBConstants.__Global.SB_ALGORITHM_CNT_AES256:
					FKeyLength = 32;
					FIVLength = 16;
					FSymmetricAlgorithm = (byte[])SBConstants.__Global.SB_OID_AES256_CBC;
					FAlgorithm = SBConstants.__Global.SB_ALGORITHM_CNT_AES256;
					break;
				default:
					throw new EElPKCS5UnsupportedError(7169, "Unsupported algorithm: %d", StreamAlg);
			}
			
			// This value routes DecryptPbes2, EncryptPbes2 and DeriveKey to DeriveKeyKDF2.
			FKeyDerivationFunction = 29266;
			
			// HashAlg may be an HMAC or a plain hash. The missing half is derived from whichever
			// is given. The PRF size is the digest size of the hash in both cases.
			if (SBConstants.__Global.IsMACAlgorithm(HashAlg))
			{
				FPseudoRandomFunction = HashAlg;
				FHashFunction = SBConstants.__Global.GetHashAlgorithmByHMACAlgorithm(HashAlg);
				FPseudoRandomFunctionSize = SBUtils.__Global.GetDigestSizeBytes(FHashFunction);
			}
			else if (SBConstants.__Global.IsHashAlgorithm(HashAlg))
			{
				FHashFunction = HashAlg;
				FPseudoRandomFunction = SBConstants.__Global.GetHMACAlgorithmByHashAlgorithm(FHashFunction);
				FPseudoRandomFunctionSize = SBUtils.__Global.GetDigestSizeBytes(FHashFunction);
			}
			else
			{
				// Fallback when HashAlg is neither a MAC nor a hash algorithm. It uses fixed
				// values with a 20-byte PRF output.
				FPseudoRandomFunction = 29441;
				FPseudoRandomFunctionSize = 20;
				FHashFunction = 28929;
			}
			
			SBUtils.__Global.SetLength(ref FIV, FIVLength);
			// The IV is random and is carried in the encoded parameters for the new-version
			// scheme.
			SBRandom.__Global.SBRndGenerate(FIV, 0, FIVLength);
			FVersion = TSBPKCS5Version.sbP5v2;
			Tag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				Tag.TagId = (byte)(48);
			}
			finally
			{
				object TagObj = Tag;
				SBUtils.__Global.FreeAndNil(ref TagObj);
			}
			
		}
		else
		{
			// The old-version scheme supports only DES (table slot 2) and RC2 (table slot 5). No
			// IV is generated, because PBES1 takes it from the derived key.
			switch(StreamAlg)
			{
				case SBConstants.__Global.SB_ALGORITHM_CNT_DES:
					FKeyLength = 8;
					FSymmetricAlgorithm = (byte[])SBConstants.__Global.SB_OID_DES_CBC;
					FAlgorithm = SBConstants.__Global.SB_ALGORITHM_CNT_DES;
					FIndex = 2;
					break;
				case SBConstants.__Global.SB_ALGORITHM_CNT_RC2:
					FKeyLength = 16;
					FSymmetricAlgorithm = (byte[])SBConstants.__Global.SB_OID_RC2_CBC;
					FAlgorithm = SBConstants.__Global.SB_ALGORITHM_CNT_RC2;
					FIndex = 5;
					break;
				default:
					throw new EElPKCS5UnsupportedError(string.Format("Unsupported algorithm: {0}", SBStrUtils.__Global.IntToStr(StreamAlg)));
			}
			
			// This value routes DeriveKey to DeriveKeyKDF1.
			FKeyDerivationFunction = 29265;
			FHashFunction = 28929;
			FVersion = TSBPKCS5Version.sbP5v1;
		}
		
		FEncryptionAlgorithm = (byte[])SBPKCS5.__Global.SB_PKCS5_SUPPORTED_OIDs[FIndex];
		
		// Defaults shared by both versions. They must be set before WriteESParams, which encodes
		// the salt and count.
		FIterationCount = 2048;
		SBUtils.__Global.SetLength(ref FSalt, 8);
		SBRandom.__Global.SBRndGenerate(FSalt, 0, 8);
		FEncryptionAlgorithmParams = this.WriteESParams();
	}

	/// <summary>
	/// Destroys the instance of the
	///  <b>TElPKCS5PBE</b>
	/// class.
	/// </summary>
	public override void Destroy()
	{
		// Releases the buffer fields before the base class cleanup.
		SBUtils.__Global.ReleaseArrays(ref FSalt, ref FIV, ref FEncryptionAlgorithm, ref FEncryptionAlgorithmParams, ref FSymmetricAlgorithm);
		base.Destroy();
	}

	/// <summary>
	/// Decrypts data with the preloaded settings.
	/// </summary>
	/// <param name="InBuffer">
	/// Input data.
	/// </param>
	/// <param name="InStartIndex">
	/// Offset of encrypted data in the input data buffer.
	/// </param>
	/// <param name="InCount">
	/// Number of encrypted bytes in the input buffer.
	/// </param>
	/// <param name="OutBuffer">
	/// Output data.
	/// </param>
	/// <param name="OutStartIndex">
	/// Offset of decrypted data in the output buffer.
	/// </param>
	/// <param name="OutCount">
	/// Number of decrypted data on input. Number of decrypted bytes on output.
	/// </param>
	/// <param name="Password">
	/// Password.
	/// </param>
	public void Decrypt(byte[] InBuffer, int InStartIndex, int InCount, byte[] OutBuffer, int OutStartIndex, ref int OutCount, string Password)
	{
		SBUtils.__Global.CheckLicenseKey();

		// An OutCount of 0 is a size query. It reports InCount as the required output size and
		// decrypts nothing.
		if (OutCount == 0)
		{
			OutCount = InCount;
		}
		else
		{
			// Dispatch uses the table value at FIndex, the same way the OID constructor did.
			if (SBPKCS5.__Global.SB_PKCS5_PBES_FUNCTIONS[FIndex] == 29249)
			{
				DecryptPbes1(InBuffer, InStartIndex, InCount, OutBuffer, OutStartIndex, ref OutCount, Password);
			}
			else if (SBPKCS5.__Global.SB_PKCS5_PBES_FUNCTIONS[FIndex] == 29250)
			{
				DecryptPbes2(InBuffer, InStartIndex, InCount, OutBuffer, OutStartIndex, ref OutCount, Password);
			}
			else
			{
				throw new EElPKCS5UnsupportedError(string.Format("Unsupported algorithm: {0}", SBStrUtils.__Global.IntToStr(SBPKCS5.__Global.SB_PKCS5_PBES_FUNCTIONS[FIndex])));
			}
			
		}
	}

	/// <summary>
	/// Encrypts data with the preloaded settings.
	/// </summary>
	/// <param name="InBuffer">
	/// Input data.
	/// </param>
	/// <param name="InStartIndex">
	/// Offset of unencrypted data in the input data buffer.
	/// </param>
	/// <param name="InCount">
	/// Number of unencrypted bytes in the input buffer.
	/// </param>
	/// <param name="OutBuffer">
	/// Output data.
	/// </param>
	/// <param name="OutStartIndex">
	/// Offset of encrypted data in the output buffer.
	/// </param>
	/// <param name="OutCount">
	/// Number of encrypted data on input. Number of encrypted bytes on output.
	/// </param>
	/// <param name="Password">
	/// Password.
	/// </param>
	public void Encrypt(byte[] InBuffer, int InStartIndex, int InCount, byte[] OutBuffer, int OutStartIndex, ref int OutCount, string Password)
	{
		SBUtils.__Global.CheckLicenseKey();

		if (OutCount == 0)
		{
			// Size query. It reports InCount + 32 bytes as the output size to reserve and encrypts
			// nothing.
			OutCount = InCount + 32;
		}
		else
		{
			if (SBPKCS5.__Global.SB_PKCS5_PBES_FUNCTIONS[FIndex] == 29249)
			{
				EncryptPbes1(InBuffer, InStartIndex, InCount, OutBuffer, OutStartIndex, ref OutCount, Password);
			}
			else if (SBPKCS5.__Global.SB_PKCS5_PBES_FUNCTIONS[FIndex] == 29250)
			{
				EncryptPbes2(InBuffer, InStartIndex, InCount, OutBuffer, OutStartIndex, ref OutCount, Password);
			}
			else
			{
				throw new EElPKCS5UnsupportedError(string.Format("Unsupported algorithm: {0}", SBStrUtils.__Global.IntToStr(SBPKCS5.__Global.SB_PKCS5_PBES_FUNCTIONS[FIndex])));
			}
			
		}
	}

	/// <summary>
	/// Derives key from the
	///  <paramref name="Password">
	/// password
	/// </paramref>
	/// using the preloaded encryption setup.
	/// </summary>
	/// <param name="Password">
	/// Password.
	/// </param>
	/// <param name="Bits">
	/// Number of bits of the key to be generated.
	/// </param>
	public byte[] DeriveKey(string Password, int Bits)
	{
		int Size;
		byte[] Key = null;
		
		// Rounds bits up to whole bytes. For example, 128 bits gives ((127 >> 3) + 1) = 16, 129
		// bits gives 17, and 0 bits gives 0.
		Size = ((Bits - 1) >> 3) + 1;
		
		if (FKeyDerivationFunction == 29266)
		{
			// The string overload encodes the password as UTF-8 before derivation.
			this.DeriveKeyKDF2(SBStrUtils.__Global.StrToUTF8(Password), Size, ref Key);
		}
		else
		{
			this.DeriveKeyKDF1(SBStrUtils.__Global.StrToUTF8(Password), Size, ref Key);
		}
		
		return Key;
	}

	/// <summary>
	/// Same as the string overload, but uses the password bytes as given.
	/// </summary>
	public byte[] DeriveKey(byte[] Password, int Bits)
	{
		int Size;
		byte[] Key = null;
		
		Size = ((Bits - 1) >> 3) + 1;
		
		if (FKeyDerivationFunction == 29266)
		{
			this.DeriveKeyKDF2(Password, Size, ref Key);
		}
		else
		{
			this.DeriveKeyKDF1(Password, Size, ref Key);
		}
		
		return Key;
	}

	/// <summary>
	/// Checks whether a PRF algorithm is supported.
	/// </summary>
	/// <param name="Alg">
	/// PRF algorithm to be checked.
	/// </param>
	public bool IsPRFSupported(int Alg)
	{
		int i;
		bool result = false;
		
		// A null table reports every PRF as unsupported.
		if (SBPKCS5.__Global.SB_PKCS5_PR_FUNCTIONS != null)
		{
			for (i = 0; i < SBPKCS5.__Global.SB_PKCS5_PR_FUNCTIONS.Length; i++)
			{
				if (Alg == SBPKCS5.__Global.SB_PKCS5_PR_FUNCTIONS[i])
				{
					result = true;
					break;
				}
			}
			
		}
		
		return result;
	}

	/// <summary>
	/// Checks whether an encryption algorithm is supported by this implementation.
	/// </summary>
	/// <param name="Alg">
	/// Algorithm to be tested.
	/// </param>
	/// <returns>True if the algorithm is supported.</returns>
	public static bool IsAlgorithmSupported(int Alg)
	{
		int i;
		bool result = false;
		
		// Scans table slots 0 to 6, so the supported-algorithm table must have at least seven
		// entries.
		for (i = 0; i <= 6; i++)
		{
			if (Alg == SBPKCS5.__Global.SB_PKCS5_SUPPORTED_ALGs[i])
			{
				result = true;
				break;
			}
		}
		
		return result;
	}

	/// <summary>
	/// Checks whether an encryption algorithm is supported by this implementation.
	/// </summary>
	/// <param name="OID">
	/// OID of the algorithm to be tested.
	/// </param>
	/// <returns>True if the algorithm is supported.</returns>
	public static bool IsAlgorithmSupported(byte[] OID)
	{
		int i;
		bool result = false;
		
		// Compares the OID byte by byte against the same seven OID table slots.
		for (i = 0; i <= 6; i++)
		{
			if (SBBufferUtils.__Global.CompareContent(OID, SBPKCS5.__Global.SB_PKCS5_SUPPORTED_OIDs[i]))
			{
				result = true;
				break;
			}
		}
		
		return result;
	}

	/// <summary>
	/// Returns algorithm matching the specified OID.
	/// </summary>
	/// <param name="OID">
	/// OID to match.
	/// </param>
	/// <returns>The matching algorithm, or SB_ALGORITHM_UNKNOWN if the OID is not supported.</returns>
	public static int GetAlgorithmByOID(byte[] OID)
	{
		int i;
		// Returns SB_ALGORITHM_UNKNOWN when no slot matches.
		int result = SBConstants.__Global.SB_ALGORITHM_UNKNOWN;
		
		for (i = 0; i <= 6; i++)
		{
			if (SBBufferUtils.__Global.CompareContent(OID, SBPKCS5.__Global.SB_PKCS5_SUPPORTED_OIDs[i]))
			{
				result = SBPKCS5.__Global.SB_PKCS5_SUPPORTED_ALGs[i];
				break;
			}
		}
		
		return result;
	}

	/// <summary>
	/// Encryption algorithm being used.
	/// </summary>
	public int Algorithm
	{
		get
		{
			return FAlgorithm;
		}
		
	}
	
	/// <summary>
	/// PKCS #5 ecnryption scheme version.
	/// </summary>
	public TSBPKCS5Version Version
	{
		get
		{
			return FVersion;
		}
		
	}
	
	/// <summary>
	/// OID of the encryption algorithm being used.
	/// </summary>
	public byte[] EncryptionAlgorithmOID
	{
		get
		{
			return FEncryptionAlgorithm;
		}
		
	}
	
	/// <summary>
	/// Encryption algorithm parameters.
	/// </summary>
	public byte[] EncryptionAlgorithmParams
	{
		get
		{
			return FEncryptionAlgorithmParams;
		}
		
	}
	
	/// <summary>
	/// Salt value.
	/// </summary>
	public byte[] Salt
	{
		get
		{
			return FSalt;
		}
		set
		{
			this.SetSalt(value);
		}
		
	}
	
	/// <summary>
	/// PBKDF2 iteration count.
	/// </summary>
	public int IterationCount
	{
		get
		{
			return FIterationCount;
		}
		// The value is not checked here. DeriveKeyKDF1 rejects non-positive counts when it runs,
		// and the parsers reject them when reading parameters.
		set
		{
			FIterationCount = value;
		}
		
	}
	
	/// <summary>
	/// PBKDF2 pseudorandom function. May be one of
	/// <b>SB_ALGORITHM_MAC_</b> xxx constants.
	/// </summary>
	public int PseudoRandomFunction
	{
		get
		{
			return FPseudoRandomFunction;
		}
		set
		{
			this.SetPseudoRandomFunction(value);
		}
		
	}
	

	/// <summary>
	/// Uses the password as the HMAC key and the Salt argument as the single message, then returns
	/// the MAC. DeriveKeyKDF2 passes the previous block output as Salt on every iteration after the
	/// first.
	/// </summary>
	internal byte[] ComputeHmacDigest(string Password, byte[] Salt, int Algorithm)
	{
		byte[] result = null;
		TElHashFunction Hash = null;
		TElHMACKeyMaterial Key = new SBHashFunction.TElHMACKeyMaterial((TElCustomCryptoProvider)null);
		
		// Turns the string back into bytes with the reverse of the conversion DeriveKeyKDF2
		// applied, chosen by the same flag.
		if (__Global.G_UseUTF8AwarePRF)
		{
			Key.Key = SBStrUtils.__Global.StrToUTF8(Password);
		}
		else
		{
			Key.Key = SBUtils.__Global.BytesOfString(Password);
		}
		
		Hash = new SBHashFunction.TElHashFunction(Algorithm, Key);
		Hash.Update(Salt, 0, ((Salt != null) ? Salt.Length : 0));
		result = Hash.Finish();
		// The hash object and the key material are both freed once the MAC is computed.
		object Obj = Hash;
		SBUtils.__Global.FreeAndNil(ref Obj);
		Obj = Key;
		SBUtils.__Global.FreeAndNil(ref Obj);
		return result;
	}

	/// <summary>
	/// Throws for an unsupported PRF. For a supported PRF that is not a MAC algorithm, it returns
	/// null.
	/// </summary>
	internal byte[] ComputePrfOutput(string Password, byte[] Salt)
	{
		byte[] result = null;
		
		if (this.IsPRFSupported(FPseudoRandomFunction))
		{
			if (SBConstants.__Global.IsMACAlgorithm(FPseudoRandomFunction))
			{
				result = ComputeHmacDigest(Password, Salt, FPseudoRandomFunction);
			}
			
		}
		else
		{
			throw new EElPKCS5UnsupportedError(string.Format("Unsupported algorithm: {0}", SBStrUtils.__Global.IntToStr(FPseudoRandomFunction)));
		}
		
		return result;
	}


	/// <summary>
	/// Reads PBKDF2 parameters in order: OCTET STRING salt, INTEGER iteration count, optional
	/// INTEGER key length, and optional AlgorithmIdentifier for the PRF. The index i tracks how
	/// many elements have been consumed.
	/// </summary>
	internal void ProcessPbkdf2Params(byte[] Params)
	{
		TElASN1ConstrainedTag Tag;
		TElASN1ConstrainedTag T;
		int i;
		byte[] OID = null, Tmp = null;
		
		Tag = TElASN1ConstrainedTag.CreateInstance();
		try
		{
			if (!Tag.LoadFromBuffer(Params, 0, ((Params != null) ? Params.Length : 0)))
			{
				throw new EElPKCS5InvalidParameterError("Invalid parameters");
			}
			
			if (Tag.Count != 1 || !(Tag.GetField(0).CheckType(48, true)))
			{
				throw new EElPKCS5InvalidParameterError("Invalid parameters");
			}
			
			T = (TElASN1ConstrainedTag)Tag.GetField(0);
			i = 0;
			
			if (i >= T.Count || !T.GetField(i).CheckType(4, false))
			{
				throw new EElPKCS5InvalidParameterError("Invalid parameters");
			}
			
			// The salt length is not restricted on this path, unlike the 8-byte rule in PBES1.
			FSalt = ((TElASN1SimpleTag)T.GetField(i)).Content;
			i = i + 1;
			
			if (i >= T.Count || !T.GetField(i).CheckType(2, false))
			{
				throw new EElPKCS5InvalidParameterError("Invalid parameters");
			}
			
			FIterationCount = SBASN1Tree.__Global.ASN1ReadInteger((TElASN1SimpleTag)T.GetField(i));
			i = i + 1;
			
			if (FIterationCount <= 0)
			{
				throw new EElPKCS5InvalidParameterError("Invalid parameters");
			}
			
			if (i < T.Count && T.GetField(i).CheckType(2, false))
			{
				// The key length is read and checked. ProcessEncryptionSchemeParams, which runs
				// afterwards, sets FKeyLength again from the cipher.
				FKeyLength = SBASN1Tree.__Global.ASN1ReadInteger((TElASN1SimpleTag)T.GetField(i));
				i = i + 1;
				
				if (FKeyLength <= 0)
				{
					throw new EElPKCS5InvalidParameterError("Invalid parameters");
				}
			}
			
			if (i < T.Count && T.GetField(i).CheckType(48, true))
			{
				if (SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(T.GetField(i), ref OID, ref Tmp, false) != 0)
				{
					throw new EElPKCS5InvalidParameterError("Invalid parameters");
				}
				
				// Only the two OIDs SB_OID_RSA_HMACSHA1 and SB_OID_RSA_HMACSHA256 are accepted as
				// the PRF.
				if (!SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_RSA_HMACSHA1) && !SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_RSA_HMACSHA256))
				{
					throw new EElPKCS5UnsupportedError(string.Format("Unsupported algorithm: {0}", SBStrUtils.__Global.OIDToStr(OID)));
				}
				
				i = i + 1;
			}
			else
			{
				
				// With no elements left, the PRF defaults to the HMAC-SHA1 OID. If an element
				// remains that is not a SEQUENCE, OID stays null, the 20-byte branch below is
				// chosen, and the trailing-element check then rejects the input.
				if (i >= T.Count)
				{
					OID = (byte[])SBConstants.__Global.SB_OID_RSA_HMACSHA1;
					Tmp = SBUtils.__Global.BytesOfString("\u0005\0");
				}
				
			}
			
			
			
			// Maps the PRF OID to a PRF code and output size: 32 bytes for the SHA-256 OID, 20
			// bytes otherwise.
			if (SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_RSA_HMACSHA256))
			{
				FPseudoRandomFunction = 29443;
				FPseudoRandomFunctionSize = 32;
			}
			else
			{
				FPseudoRandomFunction = 29441;
				FPseudoRandomFunctionSize = 20;
			}
			
			// Any element left after the optional fields makes the parameters invalid.
			if (i < T.Count)
			{
				throw new EElPKCS5InvalidParameterError("Invalid parameters");
			}
			
		}
		finally
		{
			object TagObj = Tag;
			SBUtils.__Global.FreeAndNil(ref TagObj);
			SBUtils.__Global.ReleaseArrays(ref OID, ref Tmp);
		}
		
		// Set only after a complete parse, so a failed parse does not switch the derivation
		// function.
		FKeyDerivationFunction = 29266;
	}

	internal void ProcessKeyDerivationParams(byte[] OID, byte[] Params)
	{
		// PBKDF2 is the only key derivation OID accepted.
		if (SBBufferUtils.__Global.CompareContent(SBConstants.__Global.SB_OID_PBKDF2, OID))
		{
			ProcessPbkdf2Params(Params);
		}
		else
		{
			throw new EElPKCS5UnsupportedError(string.Format("Unsupported algorithm: {0}", SBStrUtils.__Global.OIDToStr(OID)));
		}
		
	}

	/// <summary>
	/// Maps the cipher OID to an algorithm, then reads the IV and fixes the key size in bytes. The
	/// fields are assigned only at the end, so an exception leaves the previous values in place.
	/// </summary>
	internal void ProcessEncryptionSchemeParams(byte[] OID, byte[] Params)
	{
		int Alg;
		int ks;
		TElASN1ConstrainedTag Tag;
		byte[] IV = null;
		
		Alg = SBConstants.__Global.GetAlgorithmByOID(OID, false);
		ks = 0;
		
		if (Alg == SBConstants.__Global.SB_ALGORITHM_UNKNOWN)
		{
			throw new EElPKCS5UnsupportedError(string.Format("Unsupported algorithm: {0}", SBStrUtils.__Global.OIDToStr(OID)));
		}
		
		if (Alg == SBConstants.__Global.SB_ALGORITHM_CNT_RC2)
		{
			if (!SBRC2.__Global.ParseASN1Params(Params, ref IV, ref ks))
			{
				return;
			}
			
			// The RC2 helper reports key size in bits, so it is converted to bytes. For example,
			// 128 bits becomes 16.
			ks = ks >> 3;
		}
		else
		{
			Tag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (!Tag.LoadFromBuffer(Params, 0, ((Params != null) ? Params.Length : 0)))
				{
					throw new EElPKCS5UnsupportedError("Invalid parameters");
				}
				
				// For the other ciphers, the parameters must be a single OCTET STRING, which is
				// the IV.
				if (Tag.Count != 1 || !(Tag.GetField(0).CheckType(4, false)))
				{
					throw new EElPKCS5UnsupportedError("Invalid parameters");
				}
				
				IV = SBBufferUtils.__Global.CloneArray(((TElASN1SimpleTag)Tag.GetField(0)).Content);
			}
			finally
			{
				object TagObj = Tag;
				SBUtils.__Global.FreeAndNil(ref TagObj);
			}
			
			
			// Fixed key sizes per cipher. For example, 3DES and AES-192 both use 24 bytes.
			if (Alg == SBConstants.__Global.SB_ALGORITHM_CNT_DES)
			{
				ks = 8;
			}
			else if (Alg == SBConstants.__Global.SB_ALGORITHM_CNT_3DES)
			{
				ks = 24;
			}
			else if (Alg == SBConstants.__Global.SB_ALGORITHM_CNT_AES128)
			{
				ks = 16;
			}
			else if (Alg == SBConstants.__Global.SB_ALGORITHM_CNT_AES192)
			{
				ks = 24;
			}
			else if (Alg == SBConstants.__Global.SB_ALGORITHM_CNT_AES256)
			{
				ks = 32;
			}
			else
			{
				throw new EElPKCS5UnsupportedError(string.Format("Unsupported algorithm: {0}", SBStrUtils.__Global.OIDToStr(OID)));
			}
			
			
		}
		
		FKeyLength = ks;
		FIV = IV;
		FSymmetricAlgorithm = OID;
		FAlgorithm = Alg;
	}

	/// <summary>
	/// Encodes SEQUENCE { OCTET STRING salt, INTEGER iteration count }, the same layout
	/// ProcessPBES1Params reads.
	/// </summary>
	internal byte[] EncodePbes1Params()
	{
		byte[] result = null;
		TElASN1ConstrainedTag Tag = TElASN1ConstrainedTag.CreateInstance();
		TElASN1SimpleTag SaltTag, IterTag;
		int len;
		
		try
		{
			Tag.TagId = 48;
			SaltTag = (TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
			SaltTag.TagId = 4;
			SaltTag.Content = FSalt;
			IterTag = (TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
			IterTag.TagId = 2;
			SBASN1Tree.__Global.ASN1WriteInteger(IterTag, FIterationCount);
			// Saves twice. The first call starts with an empty buffer and zero length and yields
			// the length needed. The buffer is then sized and written, and trimmed to the final
			// length.
			len = 0;
			Tag.SaveToBuffer(ref result, ref len);
			SBUtils.__Global.SetLength(ref result, len);
			Tag.SaveToBuffer(ref result, ref len);
			SBUtils.__Global.SetLength(ref result, len);
		}
		finally
		{
			object TagObj = Tag;
			SBUtils.__Global.FreeAndNil(ref TagObj);
		}
		
		return result;
	}

	/// <summary>
	/// Derives 16 bytes with KDF1. This requires a digest of at least 16 bytes, or KDF1 throws.
	/// Bytes 0 to 7 go into IV, which becomes the cipher key. Bytes 8 to 15 go into II, which
	/// becomes the cipher IV. FIV is not used on this path.
	/// </summary>
	internal void DecryptPbes1(byte[] InBuffer, int InStartIndex, int InCount, byte[] OutBuffer, int OutStartIndex, ref int OutCount, string Password)
	{
		byte[] Key = null;
		byte[] IV = null, II = null;
		
		this.DeriveKeyKDF1(SBUtils.__Global.BytesOfString(Password), 16, ref Key);
		TElSymmetricCrypto Crypto;
		TElSymmetricKeyMaterial KeyMaterial;
		TElSymmetricCryptoFactory Factory = new SBSymmetricCrypto.TElSymmetricCryptoFactory();
		
		KeyMaterial = new TElSymmetricKeyMaterial((TElCustomCryptoProvider)null);
		try
		{
			SBUtils.__Global.SetLength(ref IV, 8);
			SBUtils.__Global.SetLength(ref II, 8);
			SBBufferUtils.__Global.SBMove(Key, 0, IV, 0, 8);
			SBBufferUtils.__Global.SBMove(Key, 8, II, 0, 8);
			Crypto = Factory.CreateInstance(FAlgorithm, TSBSymmetricCryptoMode.cmDefault);
			
			// The factory returns null for an algorithm it cannot create.
			if (Crypto == null)
			{
				throw new EElPKCS5UnsupportedError(string.Format("Unsupported algorithm: {0}", SBStrUtils.__Global.IntToStr(SBPKCS5.__Global.SB_PKCS5_BLOCK_FUNCTIONS[FIndex])));
			}
			
			KeyMaterial.Key = IV;
			KeyMaterial.IV = II;
			
			try
			{
				Crypto.KeyMaterial = KeyMaterial;
				Crypto.Decrypt(InBuffer, InStartIndex, InCount, ref OutBuffer, OutStartIndex, ref OutCount);
			}
			finally
			{
				object CryptoObj = Crypto;
				SBUtils.__Global.FreeAndNil(ref CryptoObj);
			}
		}
		finally
		{
			// Factory, key material and every buffer holding key bytes are released even when
			// decryption throws.
			object Obj = Factory;
			SBUtils.__Global.FreeAndNil(ref Obj);
			Obj = KeyMaterial;
			SBUtils.__Global.FreeAndNil(ref Obj);
			SBUtils.__Global.ReleaseArrays(ref Key, ref IV, ref II);
		}
	}

	/// <summary>
	/// Derives FKeyLength bytes with KDF2 and decrypts with FIV as the IV. Only the derivation
	/// value that selects DeriveKeyKDF2 is accepted.
	/// </summary>
	internal void DecryptPbes2(byte[] InBuffer, int InStartIndex, int InCount, byte[] OutBuffer, int OutStartIndex, ref int OutCount, string Password)
	{
		byte[] Key = null;
		
		try
		{
			if (FKeyDerivationFunction == 29266)
			{
				DeriveKeyKDF2(SBUtils.__Global.BytesOfString(Password), FKeyLength, ref Key);
			}
			else
			{
				throw new EElPKCS5UnsupportedError(string.Format("Unsupported algorithm: {0}", SBStrUtils.__Global.IntToStr(FKeyDerivationFunction)));
			}
			
			TElSymmetricCrypto Crypto;
			TElSymmetricKeyMaterial KeyMaterial;
			TElSymmetricCryptoFactory Factory = new SBSymmetricCrypto.TElSymmetricCryptoFactory();
			
			KeyMaterial = new TElSymmetricKeyMaterial((TElCustomCryptoProvider)null);
			try
			{
				Crypto = Factory.CreateInstance(FAlgorithm, TSBSymmetricCryptoMode.cmDefault);
				
				if (Crypto == null)
				{
					throw new EElPKCS5UnsupportedError(string.Format("Unsupported algorithm: {0}", SBStrUtils.__Global.IntToStr(SBPKCS5.__Global.SB_PKCS5_BLOCK_FUNCTIONS[FIndex])));
				}
				
				KeyMaterial.Key = Key;
				KeyMaterial.IV = FIV;
				Crypto.KeyMaterial = KeyMaterial;
				
				try
				{
					Crypto.Decrypt(InBuffer, InStartIndex, InCount, ref OutBuffer, OutStartIndex, ref OutCount);
				}
				catch(Exception)
				{
					throw new EElPKCS5InvalidPasswordError("Invalid password");
				}
				finally
				{
					object CryptoObj = Crypto;
					SBUtils.__Global.FreeAndNil(ref CryptoObj);
				}
			}
			finally
			{
				object Obj = KeyMaterial;
				SBUtils.__Global.FreeAndNil(ref Obj);
				Obj = Factory;
				SBUtils.__Global.FreeAndNil(ref Obj);
			}
		}
		finally
		{
			SBUtils.__Global.ReleaseArray(ref Key);
		}
	}

	/// <summary>
	/// Mirror of DecryptPbes1. The same 16-byte KDF1 output is split into 8 key bytes and 8 IV
	/// bytes, so output from one decrypts with the other under the same password, salt and count.
	/// </summary>
	internal void EncryptPbes1(byte[] InBuffer, int InStartIndex, int InCount, byte[] OutBuffer, int OutStartIndex, ref int OutCount, string Password)
	{
		byte[] Key = null;
		byte[] IV = null, II = null;
		
		try
		{
			this.DeriveKeyKDF1(SBUtils.__Global.BytesOfString(Password), 16, ref Key);
			TElSymmetricCrypto Crypto;
			TElSymmetricKeyMaterial KeyMaterial;
			TElSymmetricCryptoFactory Factory = new SBSymmetricCrypto.TElSymmetricCryptoFactory();
			
			KeyMaterial = new TElSymmetricKeyMaterial((TElCustomCryptoProvider)null);
			try
			{
				SBUtils.__Global.SetLength(ref IV, 8);
				SBUtils.__Global.SetLength(ref II, 8);
				SBBufferUtils.__Global.SBMove(Key, 0, IV, 0, 8);
				SBBufferUtils.__Global.SBMove(Key, 8, II, 0, 8);
				Crypto = Factory.CreateInstance(FAlgorithm, TSBSymmetricCryptoMode.cmDefault);
				
				if (Crypto == null)
				{
					throw new EElPKCS5UnsupportedError(string.Format("Unsupported algorithm: {0}", SBStrUtils.__Global.IntToStr(SBPKCS5.__Global.SB_PKCS5_BLOCK_FUNCTIONS[FIndex])));
				}
				
				KeyMaterial.Key = IV;
				KeyMaterial.IV = II;
				
				try
				{
					Crypto.KeyMaterial = KeyMaterial;
					Crypto.Encrypt(InBuffer, InStartIndex, InCount, ref OutBuffer, OutStartIndex, ref OutCount);
				}
				finally
				{
					object CryptoObj = Crypto;
					SBUtils.__Global.FreeAndNil(ref CryptoObj);
				}
			}
			finally
			{
				object Obj = KeyMaterial;
				SBUtils.__Global.FreeAndNil(ref Obj);
				Obj = Factory;
				SBUtils.__Global.FreeAndNil(ref Obj);
			}
		}
		finally
		{
			SBUtils.__Global.ReleaseArray(ref Key);
		}
	}

	/// <summary>
	/// Mirror of DecryptPbes2 with the same KDF2 key and FIV. Cipher errors here propagate
	/// unchanged rather than being mapped to a password error.
	/// </summary>
	internal void EncryptPbes2(byte[] InBuffer, int InStartIndex, int InCount, byte[] OutBuffer, int OutStartIndex, ref int OutCount, string Password)
	{
		byte[] Key = null;
		
		try
		{
			if (FKeyDerivationFunction == 29266)
			{
				this.DeriveKeyKDF2(SBUtils.__Global.BytesOfString(Password), FKeyLength, ref Key);
			}
			else
			{
				throw new EElPKCS5UnsupportedError(string.Format("Unsupported algorithm: {0}", SBStrUtils.__Global.IntToStr(FKeyDerivationFunction)));
			}
			
			TElSymmetricCrypto Crypto;
			TElSymmetricKeyMaterial KeyMaterial;
			TElSymmetricCryptoFactory Factory = new SBSymmetricCrypto.TElSymmetricCryptoFactory();
			
			KeyMaterial = new TElSymmetricKeyMaterial((TElCustomCryptoProvider)null);
			try
			{
				Crypto = Factory.CreateInstance(FAlgorithm, TSBSymmetricCryptoMode.cmDefault);
				
				if (Crypto == null)
				{
					throw new EElPKCS5UnsupportedError(string.Format("Unsupported algorithm: {0}", SBStrUtils.__Global.IntToStr(SBPKCS5.__Global.SB_PKCS5_BLOCK_FUNCTIONS[FIndex])));
				}
				
				KeyMaterial.Key = Key;
				KeyMaterial.IV = FIV;
				Crypto.KeyMaterial = KeyMaterial;
				
				try
				{
					Crypto.Encrypt(InBuffer, InStartIndex, InCount, ref OutBuffer, OutStartIndex, ref OutCount);
				}
				finally
				{
					object CryptoObj = Crypto;
					SBUtils.__Global.FreeAndNil(ref CryptoObj);
				}
			}
			finally
			{
				object Obj = KeyMaterial;
				SBUtils.__Global.FreeAndNil(ref Obj);
				Obj = Factory;
				SBUtils.__Global.FreeAndNil(ref Obj);
			}
		}
		finally
		{
			SBUtils.__Global.ReleaseArray(ref Key);
		}
	}
}

}
