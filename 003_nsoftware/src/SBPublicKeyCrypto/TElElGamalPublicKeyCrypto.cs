/*
 * Wraps Elgamal signing, encryption, decryption and verification around a crypto provider, through
 * the Init/Update/Final hooks of TElPublicKeyCrypto. Each Init checks the key material, builds a
 * temporary parameter set carrying the hash algorithm OID, and stores the provider context in
 * FContext. Update and Final calls then append provider output to the shared FSpool buffer. Sign,
 * encrypt and decrypt Final write the whole spool to output, verify Final maps the provider's code
 * to a result, and all four release the context. The nested MetaClass answers algorithm-support,
 * name and factory queries.
 */
#pragma warning disable

using System;

using SBTypes;
using SBUtils;

namespace SBPublicKeyCrypto
{

[PopulateAsyncMethods(true)]
public partial class TElElGamalPublicKeyCrypto: TElPublicKeyCrypto
{
	/// <summary>
	/// Passed to provider lookup and to every provider Init call; SupportsAlgorithm accepts both it
	/// and CertAlgorithmElGamal.
	/// </summary>
	private const int AlgorithmElGamal = 29699;
	/// <summary>
	/// Used as the algorithm id by the constructors that take no Alg or OID.
	/// </summary>
	private const int CertAlgorithmElGamal = 14;
	/// <summary>
	/// Hash algorithm assigned by every constructor and by Reset; AdjustContextProps turns FHashAlg
	/// into an OID for the provider.
	/// </summary>
	private const int DefaultHashAlgorithm = 28929;

	/// <summary>
	/// Accumulates provider output across Update and Final calls; each Init empties it, so only the
	/// current operation's output is held.
	/// </summary>
	protected internal byte[] FSpool;
	
	/// <summary>
	/// Adds the OID of the current FHashAlg as the hash-algorithm property, after the base class
	/// has added its own properties.
	/// </summary>
	protected internal override void AdjustContextProps(SBCryptoProv.TElCPParameters Params)
	{
		base.AdjustContextProps(Params);
		Params.Add((byte[])SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM, SBConstants.__Global.GetOIDByHashAlgorithm(FHashAlg), 0);
	}
	
	/// <summary>
	/// Only checks that key material is present, then opens a sign context with the detached or
	/// attached operation kind. Must run before SignUpdate and SignFinal, which read FContext.
	/// </summary>
	protected internal override void SignInit(bool Detached)
	{
		if (FKeyMaterial == null)
			throw new EElPublicKeyCryptoError("Bad key material");
		SBUtils.__Global.SetLength(ref FSpool, 0);
		SBCryptoProv.TElCPParameters Params = new SBCryptoProv.TElCPParameters();
		try
		{
			AdjustContextProps(Params);
			TSBPublicKeyOperation Op;
			if (Detached)
				Op = TSBPublicKeyOperation.pkoSignDetached;
			else
				Op = TSBPublicKeyOperation.pkoSign;
			// The same operation kind is used both to choose a provider and to tell that
			// provider's SignInit whether the signature is detached.
			FContext = GetSuitableCryptoProvider(Op, AlgorithmElGamal, Params).SignInit(AlgorithmElGamal, FKeyMaterial.FCryptoKey, Detached, Params, (TSBProgressFunc)null, null);
		}
		finally
		{
			// FreeAndNil takes an object by reference, so the parameter set goes through an object
			// local; it is freed whether or not provider setup throws.
			object tmpRef = Params;
			SBUtils.__Global.FreeAndNil(ref tmpRef);
			Params = (SBCryptoProv.TElCPParameters)tmpRef;
		}
	}
	
	/// <summary>
	/// Uses two passes. The first call has no output buffer and reports the needed size in l.
	/// FSpool is then grown by that size and the second call writes at the old end. Finally FSpool
	/// is trimmed to the length actually written. Example: spool 10 bytes, provider asks for 16,
	/// spool grown to 26, 12 written at offset 10, spool cut to 22.
	/// </summary>
	protected internal override void SignUpdate(byte[] Buffer, int Index, int Size)
	{
		int i, l;
		byte[] dummy = null;
		SBCryptoProv.TElCustomCryptoProvider p = FContext.CryptoProvider;
		l = 0;
		// l starts at 0 so this call reports the required output size instead of writing.
		p.SignUpdate(FContext, Buffer, Index, Size, ref dummy, 0, ref l, null, null, null);
		i = FSpool == null ? 0 : FSpool.Length;
		SBUtils.__Global.SetLength(ref FSpool, i + l);
		p.SignUpdate(FContext, Buffer, Index, Size, ref FSpool, i, ref l, null, null, null);
		// Trims the spare capacity if the provider wrote less than it first reported.
		SBUtils.__Global.SetLength(ref FSpool, i + l);
	}

	/// <summary>
	/// Collects the last signature bytes with the same size-then-write passes as SignUpdate. It
	/// then emits the whole spool in one WriteToOutput call and releases the context, so a new
	/// SignInit is needed before signing again.
	/// </summary>
	protected internal override void SignFinal()
	{
		int i, l;
		byte[] dummy = null;
		SBCryptoProv.TElCustomCryptoProvider p = FContext.CryptoProvider;
		l = 0;
		p.SignFinal(FContext, ref dummy, 0, ref l, null, null, null);
		i = FSpool == null ? 0 : FSpool.Length;
		SBUtils.__Global.SetLength(ref FSpool, i + l);
		p.SignFinal(FContext, ref FSpool, i, ref l, null, null, null);
		SBUtils.__Global.SetLength(ref FSpool, i + l);
		WriteToOutput(FSpool, 0, FSpool == null ? 0 : FSpool.Length);
		FContext.CryptoProvider.ReleaseCryptoContext(ref FContext);
	}

	/// <summary>
	/// Encryption needs public key material. FSpool is cleared before the context is opened, so
	/// ciphertext from an earlier run is never mixed in.
	/// </summary>
	protected internal override void EncryptInit()
	{
		if (FKeyMaterial == null)
			throw new EElPublicKeyCryptoError("Bad key material");
		if (!FKeyMaterial.PublicKey)
			throw new EElPublicKeyCryptoError("Bad key material");
		SBUtils.__Global.SetLength(ref FSpool, 0);
		SBCryptoProv.TElCPParameters Params = new SBCryptoProv.TElCPParameters();
		try
		{
			AdjustContextProps(Params);
			FContext = GetSuitableCryptoProvider(TSBPublicKeyOperation.pkoEncrypt, AlgorithmElGamal, Params).EncryptInit(AlgorithmElGamal, 0, FKeyMaterial.FCryptoKey, Params, (TSBProgressFunc)null, null);
		}
		finally
		{
			object tmpRef = Params;
			SBUtils.__Global.FreeAndNil(ref tmpRef);
			Params = (SBCryptoProv.TElCPParameters)tmpRef;
		}
	}
	
	/// <summary>
	/// Same two-pass append as SignUpdate: query the size, grow FSpool, write at the old end, trim
	/// to the written length.
	/// </summary>
	protected internal override void EncryptUpdate(byte[] Buffer, int Index, int Size)
	{
		int i, l;
		byte[] dummy = null;
		SBCryptoProv.TElCustomCryptoProvider p = FContext.CryptoProvider;
		l = 0;
		p.EncryptUpdate(FContext, Buffer, Index, Size, ref dummy, 0, ref l, null, null, null);
		i = FSpool == null ? 0 : FSpool.Length;
		SBUtils.__Global.SetLength(ref FSpool, i + l);
		p.EncryptUpdate(FContext, Buffer, Index, Size, ref FSpool, i, ref l, null, null, null);
		SBUtils.__Global.SetLength(ref FSpool, i + l);
	}
	
	/// <summary>
	/// Here i holds the size reported by the provider and l the current spool length, the reverse
	/// of the other Final methods. The spool is grown at offset l by i bytes, written, trimmed,
	/// output in one piece, and the context is released.
	/// </summary>
	protected internal override void EncryptFinal()
	{
		int i, l;
		byte[] dummy = null;
		SBCryptoProv.TElCustomCryptoProvider p = FContext.CryptoProvider;
		i = 0;
		p.EncryptFinal(FContext, ref dummy, 0, ref i, null, null, null);
		l = FSpool == null ? 0 : FSpool.Length;
		SBUtils.__Global.SetLength(ref FSpool, l + i);
		p.EncryptFinal(FContext, ref FSpool, l, ref i, null, null, null);
		SBUtils.__Global.SetLength(ref FSpool, l + i);
		WriteToOutput(FSpool, 0, FSpool == null ? 0 : FSpool.Length);
		FContext.CryptoProvider.ReleaseCryptoContext(ref FContext);
	}
	
	/// <summary>
	/// Decryption needs secret key material; otherwise it has the same setup as EncryptInit.
	/// </summary>
	protected internal override void DecryptInit()
	{
		if (FKeyMaterial == null)
			throw new EElPublicKeyCryptoError("Bad key material");
		if (!FKeyMaterial.SecretKey)
			throw new EElPublicKeyCryptoError("Bad key material");
		SBUtils.__Global.SetLength(ref FSpool, 0);
		SBCryptoProv.TElCPParameters Params = new SBCryptoProv.TElCPParameters();
		try
		{
			AdjustContextProps(Params);
			FContext = GetSuitableCryptoProvider(TSBPublicKeyOperation.pkoDecrypt, AlgorithmElGamal, Params).DecryptInit(AlgorithmElGamal, 0, FKeyMaterial.FCryptoKey, Params, (TSBProgressFunc)null, null);
		}
		finally
		{
			object tmpRef = Params;
			SBUtils.__Global.FreeAndNil(ref tmpRef);
			Params = (SBCryptoProv.TElCPParameters)tmpRef;
		}
	}
	
	/// <summary>
	/// Appends decrypted bytes to FSpool with the query-then-write pattern.
	/// </summary>
	protected internal override void DecryptUpdate(byte[] Buffer, int Index, int Size)
	{
		int i, l;
		byte[] dummy = null;
		SBCryptoProv.TElCustomCryptoProvider p = FContext.CryptoProvider;
		l = 0;
		p.DecryptUpdate(FContext, Buffer, Index, Size, ref dummy, 0, ref l, null, null, null);
		i = FSpool == null ? 0 : FSpool.Length;
		SBUtils.__Global.SetLength(ref FSpool, i + l);
		p.DecryptUpdate(FContext, Buffer, Index, Size, ref FSpool, i, ref l, null, null, null);
		SBUtils.__Global.SetLength(ref FSpool, i + l);
	}
	
	/// <summary>
	/// Writes the whole accumulated plaintext to output only here, then releases the context.
	/// </summary>
	protected internal override void DecryptFinal()
	{
		int i, l;
		byte[] dummy = null;
		SBCryptoProv.TElCustomCryptoProvider p = FContext.CryptoProvider;
		l = 0;
		p.DecryptFinal(FContext, ref dummy, 0, ref l, null, null, null);
		i = FSpool == null ? 0 : FSpool.Length;
		SBUtils.__Global.SetLength(ref FSpool, i + l);
		p.DecryptFinal(FContext, ref FSpool, i, ref l, null, null, null);
		SBUtils.__Global.SetLength(ref FSpool, i + l);
		WriteToOutput(FSpool, 0, FSpool == null ? 0 : FSpool.Length);
		FContext.CryptoProvider.ReleaseCryptoContext(ref FContext);
	}

	/// <summary>
	/// Verification needs public key material. The signature bytes go to the provider at init,
	/// before any data passes through VerifyUpdate.
	/// </summary>
	protected internal override void VerifyInit(bool Detached, byte[] Signature, int Index, int SigSize)
	{
		if (FKeyMaterial == null)
			throw new EElPublicKeyCryptoError("Bad key material");
		if (!FKeyMaterial.PublicKey)
			throw new EElPublicKeyCryptoError("Bad key material");
		SBUtils.__Global.SetLength(ref FSpool, 0);
		SBCryptoProv.TElCPParameters Params = new SBCryptoProv.TElCPParameters();
		try
		{
			AdjustContextProps(Params);
			TSBPublicKeyOperation Op;
			if (Detached)
				Op = TSBPublicKeyOperation.pkoVerifyDetached;
			else
				Op = TSBPublicKeyOperation.pkoVerify;
			FContext = GetSuitableCryptoProvider(Op, AlgorithmElGamal, Params).VerifyInit(AlgorithmElGamal, FKeyMaterial.FCryptoKey, Signature, Index, SigSize, Params, (TSBProgressFunc)null, null);
		}
		finally
		{
			object tmpRef = Params;
			SBUtils.__Global.FreeAndNil(ref tmpRef);
			Params = (SBCryptoProv.TElCPParameters)tmpRef;
		}
	}
	
	/// <summary>
	/// Feeds signed data to the provider. Any bytes the provider returns are kept in FSpool but
	/// never written to output.
	/// </summary>
	protected internal override void VerifyUpdate(byte[] Buffer, int Index, int Size)
	{
		int i, l;
		byte[] dummy = null;
		SBCryptoProv.TElCustomCryptoProvider p = FContext.CryptoProvider;
		l = 0;
		p.VerifyUpdate(FContext, Buffer, Index, Size, ref dummy, 0, ref l, null, null, null);
		i = FSpool == null ? 0 : FSpool.Length;
		SBUtils.__Global.SetLength(ref FSpool, i + l);
		p.VerifyUpdate(FContext, Buffer, Index, Size, ref FSpool, i, ref l, null, null, null);
		SBUtils.__Global.SetLength(ref FSpool, i + l);
	}
	
	/// <summary>
	/// Uses the same two-pass call as the other Finals and keeps the provider's return code from
	/// the second call. The code maps to a verification result and the context is released before
	/// returning.
	/// </summary>
	protected internal override TSBPublicKeyVerificationResult VerifyFinal()
	{
		int i, l, r;
		byte[] dummy = null;
		SBCryptoProv.TElCustomCryptoProvider p = FContext.CryptoProvider;
		i = 0;
		p.VerifyFinal(FContext, ref dummy, 0, ref i, null, null, null);
		l = FSpool == null ? 0 : FSpool.Length;
		SBUtils.__Global.SetLength(ref FSpool, l + i);
		r = p.VerifyFinal(FContext, ref FSpool, l, ref i, null, null, null);
		SBUtils.__Global.SetLength(ref FSpool, l + i);
		TSBPublicKeyVerificationResult result;
		// 0 maps to success, 1 to invalid signature, 2 to key not found; any other code, negative
		// ones included, maps to failure.
		switch (r)
		{
			case 0: result = TSBPublicKeyVerificationResult.pkvrSuccess;
			break;
			case 1: result = TSBPublicKeyVerificationResult.pkvrInvalidSignature;
			break;
			case 2: result = TSBPublicKeyVerificationResult.pkvrKeyNotFound;
			break;
			default: result = TSBPublicKeyVerificationResult.pkvrFailure;
			break;
		}
		FContext.CryptoProvider.ReleaseCryptoContext(ref FContext);
		return result;
	}
	
	/// <summary>
	/// The static helpers forward to the MetaClass singleton, so static and metaclass queries give
	/// the same answers.
	/// </summary>
	protected internal static bool IsAlgorithmSupported(int Alg)
	{
		return SupportsAlgorithm(MetaClass.Instance, Alg);
	}

	protected internal static bool IsAlgorithmSupported(byte[] OID)
	{
		return SupportsAlgorithm(MetaClass.Instance, OID);
	}

	protected internal static string GetName()
	{
		return GetDisplayName(MetaClass.Instance);
	}

	protected internal static string GetDescription()
	{
		return GetLongDescription(MetaClass.Instance);
	}
	
	/// <summary>
	/// Restores defaults: input is taken as an already computed hash, both encodings are binary,
	/// and the hash algorithm goes back to DefaultHashAlgorithm.
	/// </summary>
	protected internal void Reset()
	{
		FInputIsHash = true;
		FInputEncoding = TSBPublicKeyCryptoEncoding.pkeBinary;
		FOutputEncoding = TSBPublicKeyCryptoEncoding.pkeBinary;
		FHashAlg = DefaultHashAlgorithm;
	}

	protected internal override bool GetSupportsEncryption()
	{
		bool result;
		result = true;
		return result;
	}

	protected internal override bool GetSupportsSigning()
	{
		bool result;
		result = true;
		return result;
	}

	/// <summary>
	/// Ignored without error while an operation is busy. Any material that is not
	/// TElElGamalKeyMaterial is rejected.
	/// </summary>
	protected internal override void SetKeyMaterial(TElPublicKeyMaterial Material)
	{
		if (FBusy)
			return;
		if (!(Material is TElElGamalKeyMaterial))
			throw new EElPublicKeyCryptoError("Invalid key material type");
		FKeyMaterial = Material;
	}

	/// <summary>
	/// SupportsAlgorithm returns false for every OID, so this constructor always throws.
	/// </summary>
	public TElElGamalPublicKeyCrypto(byte[] OID, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null): base(CryptoProvider)
	{
		if (!GetMetaClass().IsAlgorithmSupported(OID))
			throw new EElPublicKeyCryptoError("Unsupported algorithm: {0}");
		FHashAlg = DefaultHashAlgorithm;
	}
	
	/// <summary>
	/// Alg is only checked; it must equal AlgorithmElGamal or CertAlgorithmElGamal.
	/// </summary>
	public TElElGamalPublicKeyCrypto(int Alg, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null): base(CryptoProvider)
	{
		if (!GetMetaClass().IsAlgorithmSupported(Alg))
			throw new EElPublicKeyCryptoError("Unsupported algorithm: {0}");
		FHashAlg = DefaultHashAlgorithm;
	}
	
	public TElElGamalPublicKeyCrypto(SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) : this(CertAlgorithmElGamal, CryptoProvider)
	{
	}

	public TElElGamalPublicKeyCrypto(byte[] OID, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider): base(Manager, CryptoProvider)
	{
		if (!GetMetaClass().IsAlgorithmSupported(OID))
			throw new EElPublicKeyCryptoError("Unsupported algorithm: {0}");
		FHashAlg = DefaultHashAlgorithm;
	}
	
	public TElElGamalPublicKeyCrypto(int Alg, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider): base(Manager, CryptoProvider)
	{
		if (!GetMetaClass().IsAlgorithmSupported(Alg))
			throw new EElPublicKeyCryptoError("Unsupported algorithm: {0}");
		FHashAlg = DefaultHashAlgorithm;
	}

	public TElElGamalPublicKeyCrypto(SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : this(CertAlgorithmElGamal, Manager, CryptoProvider)
	{
	}

	public override void Destroy()
	{
		base.Destroy();
	}
	
	/// <summary>
	/// The A and B slices are copied and encoded into a scratch buffer as large as the caller's
	/// BlobSize. The encoded bytes are copied into Blob only if they fit. BlobSize always comes
	/// back as the encoded length. Example: capacity 64 with an encoding of 70 copies nothing and
	/// returns BlobSize 70, which tells the caller to retry with a larger buffer.
	/// </summary>
	public void EncodeResult(byte[] A, int AIndex, int ASize, byte[] B, int BIndex, int BSize, ref byte[] Blob, int BlobIndex, ref int BlobSize)
	{
		byte[] AoA, BoA, BlobBuf = null;
		AoA = SBBufferUtils.__Global.CloneArray(A, AIndex, ASize);
		BoA = SBBufferUtils.__Global.CloneArray(B, BIndex, BSize);
		SBUtils.__Global.SetLength(ref BlobBuf, BlobSize);
		int tmpRef = BlobSize;
		SBElgamal.__Global.EncodeResult(AoA, BoA, ref BlobBuf, ref tmpRef);
		if (tmpRef <= BlobSize)
			SBBufferUtils.__Global.SBMove(BlobBuf, 0, Blob, BlobIndex, tmpRef);
		BlobSize = tmpRef;
		SBUtils.__Global.ReleaseArrays(ref AoA, ref BoA, ref BlobBuf);
	}
	
	/// <summary>
	/// Decodes into scratch buffers sized to the given capacities and copies into A and B only when
	/// both parts fit. ASize and BSize always come back as the decoded lengths, so a caller can
	/// detect too-small buffers and retry.
	/// </summary>
	public void DecodeResult(byte[] Blob, int BlobIndex, int BlobSize, ref byte[] A, int AIndex, ref int ASize, ref byte[] B, int BIndex, ref int BSize)
	{
		// on input ASize and BSize MUST be equal to corresponding capacities
		byte[] BlobBuf = null, ABuf = null, BBuf = null;
		BlobBuf = SBBufferUtils.__Global.CloneArray(Blob, BlobIndex, BlobSize);
		SBUtils.__Global.SetLength(ref ABuf, ASize);
		SBUtils.__Global.SetLength(ref BBuf, BSize);
		int tmpRef = ASize;
		int tmpRef2 = BSize;
		SBElgamal.__Global.DecodeResult(BlobBuf, ref ABuf, ref tmpRef, ref BBuf, ref tmpRef2);
		// Both parts are checked before either is copied, so A and B are never left half filled.
		if (tmpRef <= ASize && tmpRef2 <= BSize)
		{
			SBBufferUtils.__Global.SBMove(ABuf, 0, A, AIndex, tmpRef);
			SBBufferUtils.__Global.SBMove(BBuf, 0, B, BIndex, tmpRef2);
		}
		ASize = tmpRef;
		BSize = tmpRef2;
		SBUtils.__Global.ReleaseArrays(ref ABuf, ref BBuf, ref BlobBuf);
	}

	public override TElPublicKeyCrypto.MetaClass GetMetaClass()
	{
		return MetaClass.Instance;
	}

	/// <summary>
	/// Both algorithm ids are accepted; any other value is not.
	/// </summary>
	protected internal static bool SupportsAlgorithm(TElPublicKeyCrypto.MetaClass @this, int Alg)
	{
		bool result;
		result = (Alg == CertAlgorithmElGamal) || (Alg == AlgorithmElGamal);
		return result;
	}

	protected internal static bool SupportsAlgorithm(TElPublicKeyCrypto.MetaClass @this, byte[] OID)
	{
		bool result;
		result = false;
		return result;
	}

	protected internal static string GetDisplayName(TElPublicKeyCrypto.MetaClass @this)
	{
		string result;
		result = "Elgamal";
		return result;
	}

	protected internal static string GetLongDescription(TElPublicKeyCrypto.MetaClass @this)
	{
		string result;
		result = "Implements Elgamal signing and encryption operations.";
		return result;
	}

	/// <summary>
	/// Singleton metaclass. Each query and factory method forwards to the static members or
	/// constructors of the outer class.
	/// </summary>
	public class MetaClass : TElPublicKeyCrypto.MetaClass
	{
		public static readonly MetaClass Instance = new MetaClass();

		protected internal MetaClass()
		{
		}

		public override global::System.Type ActualType()
		{
			return typeof(TElElGamalPublicKeyCrypto);
		}

		protected internal override bool IsAlgorithmSupported(int Alg)
		{
			return TElElGamalPublicKeyCrypto.SupportsAlgorithm(this, Alg);
		}

		protected internal override bool IsAlgorithmSupported(byte[] OID)
		{
			return TElElGamalPublicKeyCrypto.SupportsAlgorithm(this, OID);
		}

		protected internal override string GetName()
		{
			return TElElGamalPublicKeyCrypto.GetDisplayName(this);
		}

		protected internal override string GetDescription()
		{
			return TElElGamalPublicKeyCrypto.GetLongDescription(this);
		}

		public override object Create(byte[] OID, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
		{
			return new TElElGamalPublicKeyCrypto(OID, CryptoProvider);
		}

		public override object Create(int Alg, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
		{
			return new TElElGamalPublicKeyCrypto(Alg, CryptoProvider);
		}

		public override object Create(SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
		{
			return new TElElGamalPublicKeyCrypto(CryptoProvider);
		}

		public override object Create(byte[] OID, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
		{
			return new TElElGamalPublicKeyCrypto(OID, Manager, CryptoProvider);
		}

		public override object Create(int Alg, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
		{
			return new TElElGamalPublicKeyCrypto(Alg, Manager, CryptoProvider);
		}

		public override object Create(SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
		{
			return new TElElGamalPublicKeyCrypto(Manager, CryptoProvider);
		}

		public override object Create()
		{
			return new TElElGamalPublicKeyCrypto();
		}
	}
}

} // namespace SBPublicKeyCrypto
