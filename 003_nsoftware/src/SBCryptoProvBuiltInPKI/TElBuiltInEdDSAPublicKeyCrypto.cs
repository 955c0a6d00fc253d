/*
 * Signs and verifies messages with EdDSA over Ed25519 or Ed448. The curve comes from the OID given
 * at construction or, when none was given, from the key length (32 or 57 bytes). A caller runs
 * SignInit or VerifyInit, then any number of update calls, then SignFinal or VerifyFinal. The init
 * methods check the key against the OID and flags and, in prehash mode, create the hash function
 * that the update calls feed. Otherwise update data is appended to FSpool and passed whole to the
 * signing routine at the end. A nested MetaClass singleton reports the supported algorithms and
 * builds instances.
 */
namespace SBCryptoProvBuiltInPKI
{
using System;
using SBUtils;
using SBConstants;
using SBCryptoProv;
using SBCryptoProvBuiltIn;

/// <summary>
/// TElBuiltInEdDSAPublicKeyCrypto implements EdDSA signing algorithm.
/// </summary>
public class TElBuiltInEdDSAPublicKeyCrypto : TElBuiltInPublicKeyCrypto
{
	/// <summary>
	/// OID of the key material.
	/// </summary>
	protected internal byte[] FOID;
	
	/// <summary>
	/// Stores all input data.
	/// </summary>
	protected internal byte[] FSpool;
	
	/// <summary>
	/// Stores current signature.
	/// </summary>
	protected internal byte[] FSignature;
	
	/// <summary>
	/// Context to be provided to the signing function.
	/// </summary>
	protected internal byte[] FContextData;
	
	/// <summary>
	/// Hash object that absorbs the message in prehash mode; it is created by SignInit or
	/// VerifyInit and freed once its digest is taken in the final call, by Reset or by Destroy.
	/// </summary>
	protected internal SBCryptoProvBuiltInHash.TElBuiltInHashFunction FHashFunction;
	
	/// <summary>
	/// Indicates if the message should be hashed before signing or verification.
	/// </summary>
	protected internal bool FHashEdDSA;

	/// <summary>
	/// Numeric algorithm and error identifiers passed to the hash constructor and to
	/// EElBuiltInCryptoProviderError; they are used only by their names here.
	/// </summary>
	private const int AlgorithmUnknown = 32767;
	private const int HashAlgorithmSHA512 = 28934;
	private const int HashAlgorithmSHAKE256 = 28956;
	private const int CertAlgorithmEdDSA = 29707;
	private const int ErrorInvalidOperation = 88067;
	private const int ErrorInvalidKey = 88070;
	private const int ErrorInvalidPropValue = 88077;
	private const int ErrorBufferTooSmall = 88080;
	private const int ErrorInvalidAlgorithm = 88081;

	/// <summary>
	/// Returns the hash identifier for prehash mode. A prehash OID decides it directly; otherwise
	/// the public key length does, so a 57-byte key gives HashAlgorithmSHAKE256. Any other length
	/// gives AlgorithmUnknown.
	/// </summary>
	protected internal int GetUsedHashFunction()
	{
		var result = AlgorithmUnknown;
		var A = 0;
		if (SBBufferUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_EDDSA_ED25519_PH))
			result = HashAlgorithmSHA512;
		else if (SBBufferUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_EDDSA_ED448_PH))
			result = HashAlgorithmSHAKE256;
		else
		{
			// Reached for the plain OIDs and for instances built from an algorithm number, whose
			// FOID is the empty array left by Reset.
			A = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EDDSA_PUBLIC_KEY, null)?.Length ?? 0;
			if (A == 32)
				result = HashAlgorithmSHA512;
			else if (A == 57)
				result = HashAlgorithmSHAKE256;
		}
		return result;
	}
	
	/// <summary>
	/// Called by both init methods before any data is taken. It checks that the key length matches
	/// the curve named by FOID and that the hashing flags fit that variant. It also limits the
	/// context to 255 bytes.
	/// </summary>
	protected internal void ValidateKeyAndSettings()
	{
		var A = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EDDSA_PUBLIC_KEY, null)?.Length ?? 0;
		if ((FOID?.Length ?? 0) > 0)
		{
			// Plain Ed25519 and Ed448 sign the raw message, so both FInputIsHash and FHashEdDSA
			// must be off for them.
			if (SBBufferUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_EDDSA_ED25519))
			{
				if (A != 32)
					throw new EElBuiltInCryptoProviderError(ErrorInvalidKey, "Bad key material");
				if (FInputIsHash || FHashEdDSA)
					throw new EElBuiltInCryptoProviderError(ErrorInvalidPropValue, "Invalid property value");
			}
			else if (SBBufferUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_EDDSA_ED25519_PH))
			{
				if (A != 32)
					throw new EElBuiltInCryptoProviderError(ErrorInvalidKey, "Bad key material");
				if (!FHashEdDSA)
					throw new EElBuiltInCryptoProviderError(ErrorInvalidPropValue, "Invalid property value");
			}
			else if (SBBufferUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_EDDSA_ED448))
			{
				if (A != 57)
					throw new EElBuiltInCryptoProviderError(ErrorInvalidKey, "Bad key material");
				if (FInputIsHash || FHashEdDSA)
					throw new EElBuiltInCryptoProviderError(ErrorInvalidPropValue, "Invalid property value");
			}
			else if (SBBufferUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_EDDSA_ED448_PH))
			{
				if (A != 57)
					throw new EElBuiltInCryptoProviderError(ErrorInvalidKey, "Bad key material");
				if (!FHashEdDSA)
					throw new EElBuiltInCryptoProviderError(ErrorInvalidPropValue, "Invalid property value");
			}
		}
		else
		{
			// Without an OID the key alone picks the curve, and a pre-hashed input is accepted
			// only when hash mode is also on.
			if ((A != 32) && (A != 57))
				throw new EElBuiltInCryptoProviderError(ErrorInvalidKey, "Bad key material");
			if (!FHashEdDSA && FInputIsHash)
				throw new EElBuiltInCryptoProviderError(ErrorInvalidPropValue, "Invalid property value");
		}

		if ((FContextData?.Length ?? 0) > 255)
			throw new EElBuiltInCryptoProviderError(ErrorInvalidPropValue, "Invalid context data length");
	}
	
	protected internal override bool GetSupportsEncryption()
	{
		bool result;
		result = false;
		return result;
	}
	
	protected internal override bool GetSupportsSigning()
	{
		bool result;
		result = true;
		return result;
	}
	
	/// <summary>
	/// A null key is accepted and clears the key. A non-null key must report the EdDSA algorithm
	/// number.
	/// </summary>
	protected internal override void SetKeyMaterial(SBCryptoProv.TElCustomCryptoKey Material)
	{
		if ((Material != null) && (Material.Algorithm != CertAlgorithmEdDSA))
			throw new EElBuiltInCryptoProviderError(ErrorInvalidKey, "Bad key material");
		FKeyMaterial = Material;
	}
	
	protected internal static bool IsAlgorithmSupported(int Alg)
	{
		return CheckAlgorithm(MetaClass.Instance, Alg);
	}
	
	protected internal static bool IsAlgorithmSupported(byte[] OID)
	{
		return CheckAlgorithm(MetaClass.Instance, OID);
	}
	
	protected internal static string GetName()
	{
		return GetAlgorithmName(MetaClass.Instance);
	}
	
	protected internal static string GetDescription()
	{
		return GetAlgorithmDescription(MetaClass.Instance);
	}
	
	protected internal override void WriteToOutput(byte[] Buffer, int Index, int Size)
	{
		base.WriteToOutput(Buffer, Index, Size);
	}
	
	/// <summary>
	/// Clears the spool, the OID and both hashing flags, and frees any live hash object. The
	/// constructors call it first so that they start from empty state.
	/// </summary>
	protected internal override void Reset()
	{
		base.Reset();
		SBUtils.__Global.SetLength(ref FSpool, 0);
		FOID = SBUtils.__Global.EmptyArray();
		FInputIsHash = false;
		FHashEdDSA = false;
		if (FHashFunction != null)
		{
			object HashFunction = FHashFunction;
			SBUtils.__Global.FreeAndNil(ref HashFunction);
			FHashFunction = (SBCryptoProvBuiltInHash.TElBuiltInHashFunction)HashFunction;
		}
	}

	/// <summary>
	/// Creates a new instance of the component with a given OID.
	/// </summary>
	/// 
	/// <param name="OID">The OID of the algorithm we're providing.</param>
	public TElBuiltInEdDSAPublicKeyCrypto(byte[] OID)
	{
		Reset();
		// FOID is set after Reset, because Reset would otherwise overwrite it with the empty
		// array.
		FOID = SBBufferUtils.__Global.CloneArray(OID);
		if (!GetMetaClass().IsAlgorithmSupported(OID))
			throw new EElBuiltInCryptoProviderError(ErrorInvalidAlgorithm, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(OID));
		// The prehash OIDs switch hash mode on here, which ValidateKeyAndSettings then requires.
		if (SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_EDDSA_ED25519_PH) || SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_EDDSA_ED448_PH))
			FHashEdDSA = true;
	}

	/// <summary>
	/// Creates a new instance of the component with a given algorithm identifier.
	/// </summary>
	/// <param name="Alg">The algorithm we're providing.</param>
	public TElBuiltInEdDSAPublicKeyCrypto(int Alg)
	{
		Reset();
		if (!GetMetaClass().IsAlgorithmSupported(Alg))
			throw new EElBuiltInCryptoProviderError(ErrorInvalidAlgorithm, "Unsupported algorithm ({0})", Alg);
	}

	/// <summary>
	/// Creates a new instance of the component.
	/// </summary>
	public TElBuiltInEdDSAPublicKeyCrypto() : this(CertAlgorithmEdDSA)
	{
	}

	/// <inheritdoc />
	public override void Destroy()
	{
		SBUtils.__Global.ReleaseArray(ref FOID);
		SBUtils.__Global.ReleaseArray(ref FSpool);
		SBUtils.__Global.ReleaseArray(ref FSignature);
		if (FHashFunction != null)
		{
			object HashFunction = FHashFunction;
			SBUtils.__Global.FreeAndNil(ref HashFunction);
			FHashFunction = (SBCryptoProvBuiltInHash.TElBuiltInHashFunction)HashFunction;
		}
		base.Destroy();
	}

	/// <inheritdoc />
	public override void SignInit(bool Detached)
	{
		var Self = this;
		// Signing needs a key that has both its public and its secret parts.
		if ((FKeyMaterial == null) || !FKeyMaterial.IsPublic || !FKeyMaterial.IsSecret)
			throw new EElBuiltInCryptoProviderError(ErrorInvalidKey, "Bad key material");
		SBUtils.__Global.SetLength(ref FSpool, 0);
		Self.ValidateKeyAndSettings();
		// The hash object is built only after validation, because GetUsedHashFunction reads the
		// same key and OID that were just checked.
		if (Self.HashEdDSA && !FInputIsHash)
			FHashFunction = new SBCryptoProvBuiltInHash.TElBuiltInHashFunction(Self.GetUsedHashFunction(), FHardwareCryptoUsePolicy, null, null);
	}

	/// <inheritdoc />
	public override void SignUpdate(byte[] Buffer, int Index, int Size)
	{
		// Appends data to the spool unless the message is being hashed here. For example, with 10
		// bytes spooled and Size 5, the spool grows to 15 and the new bytes land at index 10. In
		// hash mode the data goes to FHashFunction, which only exists after SignInit.
		if (!FHashEdDSA || FInputIsHash)
		{
			var SpoolIndex = FSpool?.Length ?? 0;
			SBUtils.__Global.SetLength(ref FSpool, SpoolIndex + Size);
			SBBufferUtils.__Global.SBMove(Buffer, Index, FSpool, SpoolIndex, Size);
		}
		else
			FHashFunction.Update(Buffer, Index, Size);
	}

	/// <inheritdoc />
	public override void SignFinal(ref byte[] Buffer, int StartIndex, ref int Size)
	{
		byte[] HashBuf = null;
		byte[] PublicKey = null;
		byte[] SecretKey = null;
		byte[] Signature = null;
	#region Finally
	try
	{
	#endregion
		if (!FFinished)
		{
			PublicKey = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EDDSA_PUBLIC_KEY, null);
			SecretKey = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EDDSA_SECRET_KEY, null);
			// Both key parts must have the same length, since that length selects the curve and
			// the signature size.
			if ((PublicKey?.Length ?? 0) != (SecretKey?.Length ?? 0))
				throw new EElBuiltInCryptoProviderError(ErrorInvalidKey, "Bad key material");
			if (!FHashEdDSA)
			{
				if ((PublicKey?.Length ?? 0) == 32)
				{
					SBUtils.__Global.SetLength(ref Signature, 64);
					// For Ed25519 the routine depends on the context: an empty context uses plain
					// Ed25519 and any other uses Ed25519ctx. Ed448 always receives the context,
					// which may be null.
					if ((FContextData?.Length ?? 0) == 0)
						SBEdDSA.__Global.Ed25519_Sign(FSpool, 0, FSpool?.Length ?? 0, PublicKey, SecretKey, Signature);
					else
						SBEdDSA.__Global.Ed25519ctx_Sign(FSpool, 0, FSpool?.Length ?? 0, FContextData, PublicKey, SecretKey, Signature);
				}
				else if ((PublicKey?.Length ?? 0) == 57)
				{
					SBUtils.__Global.SetLength(ref Signature, 114);
					SBEdDSA.__Global.Ed448_Sign(FSpool, 0, FSpool?.Length ?? 0, FContextData, PublicKey, SecretKey, Signature);
				}
				else
					throw new EElBuiltInCryptoProviderError(ErrorInvalidKey, "Bad key material");
			}
			else
			{
				// When the caller supplied a digest, it is the spool content; otherwise the
				// running hash is finished and freed at once, so a second SignInit creates a fresh
				// one.
				if (FInputIsHash)
				{
					SBUtils.__Global.SetLength(ref HashBuf, FSpool?.Length ?? 0);
					SBBufferUtils.__Global.SBMove(FSpool, 0, HashBuf, 0, HashBuf?.Length ?? 0);
				}
				else
				{
					HashBuf = FHashFunction.Finish();
					object HashFunction = FHashFunction;
					SBUtils.__Global.FreeAndNil(ref HashFunction);
					FHashFunction = (SBCryptoProvBuiltInHash.TElBuiltInHashFunction)HashFunction;
				}
				if ((PublicKey?.Length ?? 0) == 32)
				{
					SBUtils.__Global.SetLength(ref Signature, 64);
					SBEdDSA.__Global.Ed25519ph_Sign(HashBuf, 0, HashBuf?.Length ?? 0, true, FContextData, PublicKey, SecretKey, Signature);
				}
				else if ((PublicKey?.Length ?? 0) == 57)
				{
					SBUtils.__Global.SetLength(ref Signature, 114);
					SBEdDSA.__Global.Ed448ph_Sign(HashBuf, 0, HashBuf?.Length ?? 0, true, FContextData, PublicKey, SecretKey, Signature);
				}
				else
					throw new EElBuiltInCryptoProviderError(ErrorInvalidKey, "Bad key material");
			}
			// An empty signature is treated as a failure instead of being written out.
			if ((Signature?.Length ?? 0) == 0)
				throw new EElBuiltInCryptoProviderError("Signing failed");
			var Self = this;
			Self.WriteToOutput(Signature, 0, Signature?.Length ?? 0);
			FFinished = true;
		}

		// When output is not a stream, a null Buffer asks only for the size. A large enough Buffer
		// receives FOutput at StartIndex, and Size is set to the bytes written.
		if (!FOutputIsStream)
		{
			if (Buffer == null)
				Size = FOutput?.Length ?? 0;
			else if (Size >= (FOutput?.Length ?? 0))
			{
				Size = FOutput?.Length ?? 0;
				SBBufferUtils.__Global.SBMove(FOutput, 0, Buffer, StartIndex, Size);
			}
			else
				throw new EElBuiltInCryptoProviderError(ErrorBufferTooSmall, "Buffer too small");
		}
	#region Finally
	}
	finally
	{
		// Key copies, the signature and the digest are released on every path, including
		// exceptions.
		SBUtils.__Global.ReleaseArray(ref PublicKey);
		SBUtils.__Global.ReleaseArray(ref SecretKey);
		SBUtils.__Global.ReleaseArray(ref Signature);
		SBUtils.__Global.ReleaseArray(ref HashBuf);
	}
	#endregion
	}

	/// <inheritdoc />
	public override void VerifyInit(bool Detached, byte[] Signature, int Index, int SigSize)
	{
		var Self = this;
		byte[] SigBuffer = null;
		if ((FKeyMaterial == null) || !FKeyMaterial.IsPublic)
			throw new EElBuiltInCryptoProviderError(ErrorInvalidKey, "Bad key material");
	#region Try
		try
		{
	#endregion
			SBUtils.__Global.SetLength(ref FSpool, 0);
			SBUtils.__Global.SetLength(ref SigBuffer, SigSize);
			SBBufferUtils.__Global.SBMove(Signature, Index, SigBuffer, 0, SigSize);
			var Size = SigSize;
			SBUtils.__Global.SetLength(ref FSignature, Size);
			SBBufferUtils.__Global.SBMove(SigBuffer, 0, FSignature, 0, Size);
			Self.ValidateKeyAndSettings();
			if (Self.HashEdDSA && !FInputIsHash)
				FHashFunction = new SBCryptoProvBuiltInHash.TElBuiltInHashFunction(Self.GetUsedHashFunction(), FHardwareCryptoUsePolicy, null, null);
		}
	#region Finally
		finally
		{
			SBUtils.__Global.ReleaseArray(ref SigBuffer);
		}
	#endregion
	}

	/// <inheritdoc />
	public override void VerifyUpdate(byte[] Buffer, int Index, int Size)
	{
		// Routes data exactly as SignUpdate does, so the verifier sees the same bytes or digest
		// that the signer did.
		if (!FHashEdDSA || FInputIsHash)
		{
			var SpoolIndex = FSpool?.Length ?? 0;
			SBUtils.__Global.SetLength(ref FSpool, SpoolIndex + Size);
			SBBufferUtils.__Global.SBMove(Buffer, Index, FSpool, SpoolIndex, Size);
		}
		else
			FHashFunction.Update(Buffer, Index, Size);
	}

	/// <inheritdoc />
	public override int VerifyFinal()
	{
		int result;
		byte[] PublicKey = null;
		byte[] HashBuf = null;
		if (!FKeyMaterial.IsPublic)
			throw new EElBuiltInCryptoProviderError(ErrorInvalidKey, "Bad key material");
	#region Try
		try
		{
	#endregion
			PublicKey = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EDDSA_PUBLIC_KEY, null);
			bool Verified;
			if (!FHashEdDSA)
			{
				if ((PublicKey?.Length ?? 0) == 32)
				{
					if ((FSignature?.Length ?? 0) != 64)
						return result = 1;
					// The same context rule as signing: an empty context selects plain Ed25519
					// verification, and any other selects Ed25519ctx.
					if ((FContextData?.Length ?? 0) == 0)
						Verified = SBEdDSA.__Global.Ed25519_Verify(FSpool, 0, FSpool?.Length ?? 0, PublicKey, FSignature);
					else
						Verified = SBEdDSA.__Global.Ed25519ctx_Verify(FSpool, 0, FSpool?.Length ?? 0, FContextData, PublicKey, FSignature);
				}
				else if ((PublicKey?.Length ?? 0) == 57)
				{
					if ((FSignature?.Length ?? 0) != 114)
						return result = 1;
					Verified = SBEdDSA.__Global.Ed448_Verify(FSpool, 0, FSpool?.Length ?? 0, FContextData, PublicKey, FSignature);
				}
				else
					throw new EElBuiltInCryptoProviderError(ErrorInvalidKey, "Bad key material");
			}
			else
			{
				// Obtains the digest in the same way as SignFinal and frees the hash object once
				// it is finished.
				if (FInputIsHash)
				{
					SBUtils.__Global.SetLength(ref HashBuf, FSpool?.Length ?? 0);
					SBBufferUtils.__Global.SBMove(FSpool, 0, HashBuf, 0, HashBuf?.Length ?? 0);
				}
				else
				{
					HashBuf = FHashFunction.Finish();
					object HashFunction = FHashFunction;
					SBUtils.__Global.FreeAndNil(ref HashFunction);
					FHashFunction = (SBCryptoProvBuiltInHash.TElBuiltInHashFunction)HashFunction;
				}
				if ((PublicKey?.Length ?? 0) == 32)
				{
					if ((FSignature?.Length ?? 0) != 64)
						return result = 1;
					Verified = SBEdDSA.__Global.Ed25519ph_Verify(HashBuf, 0, HashBuf?.Length ?? 0, true, FContextData, PublicKey, FSignature);
				}
				else if ((PublicKey?.Length ?? 0) == 57)
				{
					if ((FSignature?.Length ?? 0) != 114)
						return result = 1;
					Verified = SBEdDSA.__Global.Ed448ph_Verify(HashBuf, 0, HashBuf?.Length ?? 0, true, FContextData, PublicKey, FSignature);
				}
				else
					throw new EElBuiltInCryptoProviderError(ErrorInvalidKey, "Bad key material");
			}
			if (Verified)
				result = 0;
			else
				result = 1;
		}
	#region Finally
		finally
		{
			SBUtils.__Global.ReleaseArray(ref PublicKey);
			SBUtils.__Global.ReleaseArray(ref HashBuf);
		}
	#endregion
		return result;
	}

	/// <inheritdoc />
	public override long EstimateOutputSize(byte[] InBuffer, long InIndex, long InSize, TSBBuiltInPublicKeyOperation Operation)
	{
		int KeySize;
		long result;
		if ((Operation == TSBBuiltInPublicKeyOperation.pkoEncrypt) || (Operation == TSBBuiltInPublicKeyOperation.pkoDecrypt))
			throw new EElBuiltInCryptoProviderError(ErrorInvalidOperation, "Unsupported operation");
		if (Operation == TSBBuiltInPublicKeyOperation.pkoVerify)
			return result = 0;
		if ((Operation == TSBBuiltInPublicKeyOperation.pkoSign) && !FKeyMaterial.IsSecret)
			throw new EElBuiltInCryptoProviderError(ErrorInvalidKey, "Bad key material");
		KeySize = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EDDSA_SECRET_KEY, null)?.Length ?? 0;
		if (KeySize == 32)
			result = 2 * 32;
		else if (KeySize == 57)
			result = 2 * 57;
		else
			throw new EElBuiltInCryptoProviderError(ErrorInvalidKey, "Bad key material");
		return result;
	}

	/// <summary>
	/// Indicates if the signing or verification input data should be hashed before signing or verification.
	/// </summary>
	public bool HashEdDSA
	{
		get
		{
			return FHashEdDSA;
		}

		set
		{
			// A change takes effect at the next SignInit or VerifyInit, where
			// ValidateKeyAndSettings checks it against the OID.
			FHashEdDSA = value;
		}
	}

	/// <summary>
	/// Context to be provided to the signing function.
	/// </summary>
	public byte[] ContextData
	{
		get
		{
			return FContextData;
		}

		set
		{
			// The array is kept by reference, so later changes by the caller affect signing. Its
			// length of at most 255 is enforced only at init.
			FContextData = value;
		}
	}

	public override TElBuiltInPublicKeyCrypto.MetaClass GetMetaClass()
	{
		return MetaClass.Instance;
	}

	/// <summary>
	/// The only algorithm number accepted is CertAlgorithmEdDSA, which the parameterless
	/// constructor passes on.
	/// </summary>
	protected internal static bool CheckAlgorithm(TElBuiltInPublicKeyCrypto.MetaClass Meta, int Alg)
	{
		bool result;
		result = (Alg == CertAlgorithmEdDSA);
		return result;
	}

	/// <summary>
	/// Accepts the four EdDSA OIDs: plain and prehash for each of the two curves.
	/// </summary>
	protected internal static bool CheckAlgorithm(TElBuiltInPublicKeyCrypto.MetaClass Meta, byte[] OID)
	{
		bool result;
		result = SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_EDDSA_ED25519) || SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_EDDSA_ED25519_PH) || SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_EDDSA_ED448) || SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_EDDSA_ED448_PH);
		return result;
	}

	protected internal static string GetAlgorithmName(TElBuiltInPublicKeyCrypto.MetaClass Meta)
	{
		string result;
		result = "EdDSA";
		return result;
	}

	protected internal static string GetAlgorithmDescription(TElBuiltInPublicKeyCrypto.MetaClass Meta)
	{
		string result;
		result = "Implements EdDSA signing functionality";
		return result;
	}
	
	/// <summary>
	/// Class is a metaclass for TElBuiltInEdDSAPublicKeyCrypto.
	/// </summary>
	
	public new class MetaClass : TElBuiltInPublicKeyCrypto.MetaClass
	{
		public override Type ActualType()
		{
			return typeof(TElBuiltInEdDSAPublicKeyCrypto);
		}
		
		protected internal override bool IsAlgorithmSupported(int Alg)
		{
			return TElBuiltInEdDSAPublicKeyCrypto.CheckAlgorithm(this, Alg);
		}
		
		protected internal override bool IsAlgorithmSupported(byte[] OID)
		{
			return TElBuiltInEdDSAPublicKeyCrypto.CheckAlgorithm(this, OID);
		}
		
		protected internal override string GetName()
		{
			return TElBuiltInEdDSAPublicKeyCrypto.GetAlgorithmName(this);
		}
		
		protected internal override string GetDescription()
		{
			return TElBuiltInEdDSAPublicKeyCrypto.GetAlgorithmDescription(this);
		}
		
		public static readonly MetaClass Instance;

		/// <summary>
		/// Creates the shared Instance once, before first use of the class.
		/// </summary>
		static MetaClass()
		{
			Instance = new MetaClass();
		}
		
		protected internal MetaClass() : base()
		{
		}
		
		public override object CreateInstance(byte[] OID)
		{
			return new TElBuiltInEdDSAPublicKeyCrypto(OID);
		}

		public override object CreateInstance(int Alg)
		{
			return new TElBuiltInEdDSAPublicKeyCrypto(Alg);
		}

		public override object CreateInstance()
		{
			return new TElBuiltInEdDSAPublicKeyCrypto();
		}
	}
}
}
