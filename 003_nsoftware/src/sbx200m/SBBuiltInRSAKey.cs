/*
 * Implements an RSA key object for the built-in crypto provider: it holds the modulus, the public
 * and private exponents, and their encoded public and secret blobs, together with padding-scheme
 * settings such as format, hash, MGF, salt size, trailer field and label. A key gets its values
 * from Generate, from ImportPublic or ImportSecret, or from setting components one by one through
 * SetKeyProp. Each of these paths sets the public and secret flags, rebuilds the public blob
 * through UpdatePublicKeyBlob where it applies, and re-initialises the anti-timing parameters from
 * the modulus and public exponent. The SBRSA generate, encode and decode routines are called in
 * two passes: the sizes written by the first call size the arrays, and the second call fills them.
 * A nested metaclass gives the provider a singleton factory that creates keys bound to a provider.
 */
using System;

namespace sbx200m
{
	// Type declarations

internal sealed class BuiltInRSAKey : SBCryptoProvBuiltIn.TElBuiltInCryptoKey
{
/// <summary>
/// Metaclass for BuiltInRSAKey: reports BuiltInRSAKey as the actual type, exposes one shared
/// Instance built in the static constructor, and creates new keys bound to the given provider.
/// </summary>
public sealed class RSAKeyMetaClass : SBCryptoProvBuiltIn.TElBuiltInCryptoKey.MetaClass
{
    internal static readonly BuiltInRSAKey.RSAKeyMetaClass Instance;
	public override System.Type get_ActualType() { return typeof(BuiltInRSAKey); }
static RSAKeyMetaClass() { Instance = new BuiltInRSAKey.RSAKeyMetaClass(); }
	public override object @new(SBCryptoProv.TElCustomCryptoProvider provider) { return new BuiltInRSAKey(provider); }
}
/// <summary>
/// Encoded private key, either copied verbatim from ImportSecret input or filled by generation;
/// ExportSecret returns it as stored.
/// </summary>
private byte[/* 0...2147483647 */] FSecretKeyBlob;
/// <summary>
/// Encoded public key; UpdatePublicKeyBlob rebuilds it from FModulus and FPublicExponent, except
/// after ImportPublic, which stores the input bytes.
/// </summary>
private byte[/* 0...2147483647 */] FPublicKeyBlob;
private byte[/* 0...2147483647 */] FModulus;
private byte[/* 0...2147483647 */] FPublicExponent;
private byte[/* 0...2147483647 */] FPrivateExponent;
private string FHashOID;
private bool FInputIsHash;
private byte[/* 0...2147483647 */] FStrLabel;
private int FSaltSize;
private int FHashAlgorithm;
private int FMGFAlgorithm;
private int FTrailerField;
private bool FSecretKey;
private bool FPublicKey;
/// <summary>
/// Selects which of three values GetKeyProp reports for the key-format property; Reset sets it to
/// Pkcs1.
/// </summary>
private WBF FKeyFormat;
/// <summary>
/// Chooses raw public-key encoding for import and export unless the standard-format parameter is
/// set; Reset does not touch it, so it survives Reset and ClearPublic and is only set false in the
/// constructor.
/// </summary>
private bool FRawPublicKey;
/// <summary>
/// Created in the constructor, re-initialised whenever the modulus or public exponent changes, and
/// freed in Destroy.
/// </summary>
protected internal SBRSA.TElRSAAntiTimingParams FAntiTimingParams;

// Routines

private static int LengthOf(byte[] value)
{
	// Null counts as length 0, so null and empty arrays are treated alike by the helpers below.
	return value != null ? value.Length : 0;
}

private static bool SameBytes(byte[] own, byte[] other)
{
	int length = LengthOf(own);
	// The lengths are compared first, so arrays of different length return false without
	// CompareMem being called.
	return length == LengthOf(other) && SBUtils.__Global.CompareMem(own, 0, other, 0, length);
}

private void UpdatePublicKeyBlob(bool raw)
{
	// The first EncodePublicKey call is used only for the size it writes into size; the array is
	// then sized and the second call fills it, throwing if it fails.
	int size = 0;
	SBRSA.__Global.EncodePublicKey(FModulus, FPublicExponent, (byte[])SBConstants.__Global.SB_OID_RSAENCRYPTION, ref FPublicKeyBlob, ref size, false);
	SBUtils.__Global.SetLength(ref FPublicKeyBlob, size);
	if (!SBRSA.__Global.EncodePublicKey(FModulus, FPublicExponent, (byte[])SBConstants.__Global.SB_OID_RSAENCRYPTION, ref FPublicKeyBlob, ref size, raw))
		throw new SBCryptoProv.EElCryptoKeyError(88094, "Primitive operation failed");
	
	// Trims the blob to the size reported by the second call.
	SBUtils.__Global.SetLength(ref FPublicKeyBlob, size);
}

private void NormalizeKeyValues()
{
	// Each component is passed through d and replaced by its result.
	FModulus = SBCryptoProvBuiltInPKI.__Global.d(FModulus);
	FPublicExponent = SBCryptoProvBuiltInPKI.__Global.d(FPublicExponent);
	// The private exponent is skipped when empty, so a public-only key keeps an empty private
	// exponent.
	if (LengthOf(FPrivateExponent) > 0)
		FPrivateExponent = SBCryptoProvBuiltInPKI.__Global.d(FPrivateExponent);
}

protected internal override bool GetIsPublic()
{
	return FPublicKey;
}

protected internal override bool GetIsSecret()
{
	return FSecretKey;
}

protected internal override bool GetIsExportable()
{
	return true;
}

protected internal override bool GetIsPersistent()
{
	return false;
}

protected internal override bool GetIsValid()
{
	// A key holding only public values always reports valid; a secret key is checked through
	// IsValidKey on its secret blob.
	if (FSecretKey)
		return SBRSA.__Global.IsValidKey(FSecretKeyBlob);
	else
		return true;
}

protected internal override int GetAlgorithm()
{
	// A fixed algorithm constant; Equals and Matches refuse keys whose Algorithm differs.
	return 29697;
}

protected internal override SBCryptoProv.TElCustomCryptoKeyContainer GetKeyContainer()
{
	// No container is used; the key lives only in this object's memory.
	return null;
}

protected internal void InitAntiTimingParams()
{
	// Must run after the modulus and public exponent hold their final values, which is why every
	// path that changes them calls this last.
	FAntiTimingParams.Init(FModulus, FPublicExponent);
}

public BuiltInRSAKey(SBCryptoProv.TElCustomCryptoProvider provider) : base(provider)
{
	// The anti-timing object must exist before Reset, because Reset calls
	// FAntiTimingParams.Reset().
	FAntiTimingParams = new SBRSA.TElRSAAntiTimingParams();
	Reset();
	FRawPublicKey = false;
}

public override void Destroy()
{
	SBUtils.__Global.ReleaseArray(ref FSecretKeyBlob);
	SBUtils.__Global.ReleaseArray(ref FPublicKeyBlob);
	SBUtils.__Global.ReleaseArray(ref FModulus);
	SBUtils.__Global.ReleaseArray(ref FPublicExponent);
	SBUtils.__Global.ReleaseArray(ref FPrivateExponent);
	SBUtils.__Global.ReleaseArray(ref FStrLabel);
	{
		// A typed field cannot be passed by ref as an object parameter, so it goes through an
		// object local and the result is written back to the field.
		object holder = FAntiTimingParams;
		SBUtils.__Global.FreeAndNil(ref holder);
		FAntiTimingParams = (SBRSA.TElRSAAntiTimingParams)holder;
	}
	// The base class is destroyed only after this key's own arrays and objects are released.
	base.Destroy();
}

public override void Reset()
{
	base.Reset();
	// Clears both flags and every key array, so after Reset the key reports neither public nor
	// secret.
	FPublicKey = false;
	FSecretKey = false;
	SBUtils.__Global.SetLength(ref FSecretKeyBlob, 0);
	SBUtils.__Global.SetLength(ref FPublicKeyBlob, 0);
	SBUtils.__Global.SetLength(ref FModulus, 0);
	SBUtils.__Global.SetLength(ref FPublicExponent, 0);
	SBUtils.__Global.SetLength(ref FPrivateExponent, 0);
	FInputIsHash = false;
	FHashAlgorithm = 28929;
	FStrLabel = SBUtils.__Global.EmptyArray();
	// The defaults here are a salt size of 20 and a trailer field of 1; FRawPublicKey and FHashOID
	// are not reset.
	FSaltSize = 20;
	FMGFAlgorithm = 513;
	FTrailerField = 1;
	FKeyFormat = WBF.Pkcs1;
	FAntiTimingParams.Reset();
}

private bool RunGeneration(int bits, bool external, ref int modulusSize, ref int publicExponentSize, ref int privateExponentSize, ref int blobSize)
{
	// Chooses platform generation through ExternalGenerate or built-in generation through
	// Generate, and returns that routine's success flag.
	if (external)
		return SBRSA.__Global.ExternalGenerate(bits, ref FModulus, ref modulusSize, ref FPublicExponent, ref publicExponentSize, ref FPrivateExponent, ref privateExponentSize, ref FSecretKeyBlob, ref blobSize, (SBMath.TSBMathProgressFunc)null, null);
	else
		return SBRSA.__Global.Generate(bits, ref FModulus, ref modulusSize, ref FPublicExponent, ref publicExponentSize, ref FPrivateExponent, ref privateExponentSize, ref FSecretKeyBlob, ref blobSize, (SBMath.TSBMathProgressFunc)null, null);
}

private void ApplyGeneratedSizes(int modulusSize, int publicExponentSize, int privateExponentSize, int blobSize)
{
	// Trims or grows each array to the size reported by the last generation call.
	SBUtils.__Global.SetLength(ref FModulus, modulusSize);
	SBUtils.__Global.SetLength(ref FPublicExponent, publicExponentSize);
	SBUtils.__Global.SetLength(ref FPrivateExponent, privateExponentSize);
	SBUtils.__Global.SetLength(ref FSecretKeyBlob, blobSize);
}

public override void Generate(int bits, SBCryptoProv.TElCPParameters parameters = null, SBTypes.TSBProgressFunc progressFunc = null, object progressData = null)
{
	// The size limit applies only when a provider is set and its MaxPublicKeySize is positive. For
	// example, a limit of 4096 rejects 8192 bits, while a limit of 0 allows any size.
	if (FCryptoProvider != null && FCryptoProvider.Options.MaxPublicKeySize > 0 && bits > FCryptoProvider.Options.MaxPublicKeySize)
		throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88071, "Public key is too long");
	
	bool usePlatform = false;
	SBCryptoProvBuiltIn.TElBuiltInCryptoProvider builtInProvider = FCryptoProvider as SBCryptoProvBuiltIn.TElBuiltInCryptoProvider;
	if (builtInProvider != null)
	{
		SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions options = builtInProvider.Options as SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions;
		// Platform generation is used when requested and either supported or rollback is
		// disallowed. If it is unsupported and rollback is allowed, the built-in generator is used
		// instead.
		usePlatform = options.UsePlatformKeyGeneration
			&& (SBRSA.__Global.ExternalGenerationSupported() || !options.RollbackToBuiltInKeyGeneration);
	}
	// Clears earlier key material before the generator writes into the fields.
	Reset();
	int modulusSize = 0;
	int publicExponentSize = 0;
	int privateExponentSize = 0;
	int blobSize = 0;
	// The result of this first call is ignored; only the sizes it writes are used to size the
	// arrays before the second call, which must succeed.
	RunGeneration(bits, usePlatform, ref modulusSize, ref publicExponentSize, ref privateExponentSize, ref blobSize);
	ApplyGeneratedSizes(modulusSize, publicExponentSize, privateExponentSize, blobSize);
	if (!RunGeneration(bits, usePlatform, ref modulusSize, ref publicExponentSize, ref privateExponentSize, ref blobSize))
		throw new SBCryptoProv.EElCryptoProviderError(88095, "Key generation failed");
	
	ApplyGeneratedSizes(modulusSize, publicExponentSize, privateExponentSize, blobSize);
	// Normalising before UpdatePublicKeyBlob makes the public blob encode the normalised values.
	NormalizeKeyValues();
	FSecretKey = true;
	FPublicKey = true;
	UpdatePublicKeyBlob(false);
	InitAntiTimingParams();
}

public override void ImportPublic(byte[] buffer, int startIndex, int count, SBCryptoProv.TElCPParameters parameters = null)
{
	byte[] algorithmParams = null;
	// The standard-format parameter, when true, forces non-raw decoding; otherwise the key's raw
	// setting decides.
	bool raw = SBCryptoProvUtils.__Global.GetBoolParameter(parameters, (byte[])SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, false) ? false : FRawPublicKey;
	byte[] data = null;
	try
	{
		// Reset clears the old values first, so if decoding throws, the key is left empty with
		// both flags false.
		Reset();
		int modulusSize = 0;
		int exponentSize = 0;
		// Decoding works on a copy of the requested range, which is released in finally.
		data = SBUtils.__Global.CloneArray(buffer, startIndex, count);
		SBRSA.__Global.DecodePublicKey(data, ref FModulus, ref modulusSize, ref FPublicExponent, ref exponentSize, ref algorithmParams, raw);
		// A first pass that reports a zero-length modulus or exponent is rejected before any
		// arrays are sized.
		if (modulusSize <= 0 || exponentSize <= 0)
			throw new SBCryptoProv.EElCryptoKeyError(88070, "Invalid public key");
		
		SBUtils.__Global.SetLength(ref FModulus, modulusSize);
		SBUtils.__Global.SetLength(ref FPublicExponent, exponentSize);
		if (!SBRSA.__Global.DecodePublicKey(data, ref FModulus, ref modulusSize, ref FPublicExponent, ref exponentSize, ref algorithmParams, raw))
			throw new SBCryptoProv.EElCryptoKeyError(88070, "Invalid public key");
		
		FPublicKey = true;
		// The public blob keeps the caller's original count bytes rather than a re-encoded form.
		SBUtils.__Global.SetLength(ref FPublicKeyBlob, count);
		SBUtils.__Global.SBMove(data, 0, FPublicKeyBlob, 0, LengthOf(FPublicKeyBlob));
		NormalizeKeyValues();
		InitAntiTimingParams();
	}
	finally
	{
		SBUtils.__Global.ReleaseArray(ref algorithmParams);
		SBUtils.__Global.ReleaseArray(ref data);
	}
}

public override void ImportSecret(byte[] buffer, int startIndex, int count, SBCryptoProv.TElCPParameters parameters = null)
{
	byte[] data = null;
	try
	{
		// As in ImportPublic, a failed import leaves the key reset and empty.
		Reset();
		int modulusSize = 0;
		int publicExponentSize = 0;
		int privateExponentSize = 0;
		data = SBUtils.__Global.CloneArray(buffer, startIndex, count);
		SBRSA.__Global.DecodePrivateKey(data, ref FModulus, ref modulusSize, ref FPublicExponent, ref publicExponentSize, ref FPrivateExponent, ref privateExponentSize);
		// All three components must be non-empty after the sizing pass, or the secret key is
		// rejected.
		if (modulusSize <= 0 || publicExponentSize <= 0 || privateExponentSize <= 0)
			throw new SBCryptoProv.EElCryptoKeyError(88070, "Invalid secret key");
		
		SBUtils.__Global.SetLength(ref FModulus, modulusSize);
		SBUtils.__Global.SetLength(ref FPublicExponent, publicExponentSize);
		SBUtils.__Global.SetLength(ref FPrivateExponent, privateExponentSize);
		if (!SBRSA.__Global.DecodePrivateKey(data, ref FModulus, ref modulusSize, ref FPublicExponent, ref publicExponentSize, ref FPrivateExponent, ref privateExponentSize))
			throw new SBCryptoProv.EElCryptoKeyError(88070, "Invalid secret key");
		
		FPublicKey = true;
		FSecretKey = true;
		// The secret blob keeps the input bytes as given, and the public blob is then rebuilt in
		// standard form from the decoded values.
		SBUtils.__Global.SetLength(ref FSecretKeyBlob, count);
		SBUtils.__Global.SBMove(data, 0, FSecretKeyBlob, 0, LengthOf(FSecretKeyBlob));
		NormalizeKeyValues();
		UpdatePublicKeyBlob(false);
		InitAntiTimingParams();
	}
	finally
	{
		SBUtils.__Global.ReleaseArray(ref data);
	}
}

public override void ExportPublic(ref byte[] buffer, int startIndex, ref int size, SBCryptoProv.TElCPParameters parameters = null)
{
	bool raw = SBCryptoProvUtils.__Global.GetBoolParameter(parameters, (byte[])SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, false) ? false : FRawPublicKey;
	// Rebuilds the blob on every call in the chosen encoding, which replaces any bytes stored by
	// ImportPublic.
	UpdatePublicKeyBlob(raw);
	int length = LengthOf(FPublicKeyBlob);
	// A size of 0 only queries the needed length. Otherwise the buffer must fit: for a 270-byte
	// blob, 300 copies 270 bytes and sets size to 270, while 100 throws.
	if (size == 0)
		size = length;
	else
	{
		if (size < length)
			throw new SBCryptoProv.EElCryptoKeyError(88080, "Buffer too small");
		
		size = length;
		SBUtils.__Global.SBMove(FPublicKeyBlob, 0, buffer, startIndex, size);
	}
}

public override void ExportSecret(ref byte[] buffer, int startIndex, ref int size, SBCryptoProv.TElCPParameters parameters = null)
{
	// Exports the stored secret blob without re-encoding; it uses the same size-query and capacity
	// rules as ExportPublic.
	int length = LengthOf(FSecretKeyBlob);
	if (size == 0)
		size = length;
	else
	{
		if (size < length)
			throw new SBCryptoProv.EElCryptoKeyError(88080, "Buffer too small");
		
		size = length;
		SBUtils.__Global.SBMove(FSecretKeyBlob, 0, buffer, startIndex, size);
	}
}

public override SBCryptoProv.TElCustomCryptoKey Clone(SBCryptoProv.TElCPParameters parameters = null)
{
	// The constructor's Reset gives the clone fresh arrays and its own anti-timing object; every
	// array copied below is a new copy, so the two keys share no buffers.
	BuiltInRSAKey result = new BuiltInRSAKey(FCryptoProvider);
	result.FSecretKeyBlob = SBUtils.__Global.CloneArray(FSecretKeyBlob);
	result.FPublicKeyBlob = SBUtils.__Global.CloneArray(FPublicKeyBlob);
	result.FModulus = SBUtils.__Global.CloneArray(FModulus);
	result.FPublicExponent = SBUtils.__Global.CloneArray(FPublicExponent);
	result.FPrivateExponent = SBUtils.__Global.CloneArray(FPrivateExponent);
	result.FHashOID = FHashOID;
	result.FInputIsHash = FInputIsHash;
	result.FStrLabel = SBUtils.__Global.CloneArray(FStrLabel);
	result.FSaltSize = FSaltSize;
	result.FHashAlgorithm = FHashAlgorithm;
	result.FMGFAlgorithm = FMGFAlgorithm;
	result.FTrailerField = FTrailerField;
	result.FPublicKey = FPublicKey;
	result.FSecretKey = FSecretKey;
	result.FKeyFormat = FKeyFormat;
	result.FRawPublicKey = FRawPublicKey;
	// The clone rebuilds its public blob in standard format, so a raw blob copied above is
	// replaced. FKeyFormat and FRawPublicKey are copied from this key.
	result.UpdatePublicKeyBlob(false);
	result.InitAntiTimingParams();
	return result;
}

public override SBCryptoProv.TElCustomCryptoKey ClonePublic(SBCryptoProv.TElCPParameters parameters = null)
{
	// The secret blob and private exponent are not copied, so they stay empty from the
	// constructor's Reset.
	BuiltInRSAKey result = new BuiltInRSAKey(FCryptoProvider);
	result.FPublicKeyBlob = SBUtils.__Global.CloneArray(FPublicKeyBlob);
	result.FModulus = SBUtils.__Global.CloneArray(FModulus);
	result.FPublicExponent = SBUtils.__Global.CloneArray(FPublicExponent);
	result.FHashOID = FHashOID;
	result.FInputIsHash = FInputIsHash;
	result.FStrLabel = SBUtils.__Global.CloneArray(FStrLabel);
	result.FSaltSize = FSaltSize;
	result.FHashAlgorithm = FHashAlgorithm;
	result.FMGFAlgorithm = FMGFAlgorithm;
	result.FTrailerField = FTrailerField;
	result.FPublicKey = FPublicKey;
	result.FKeyFormat = FKeyFormat;
	result.FRawPublicKey = FRawPublicKey;
	result.FSecretKey = false;
	result.UpdatePublicKeyBlob(false);
	result.InitAntiTimingParams();
	return result;
}

public override void ClearPublic()
{
	// Reset clears the secret values as well, so clearing the public part leaves an empty key.
	Reset();
}

public override void ClearSecret()
{
	// The modulus, public exponent and public flag are kept, so the key stays usable as a public
	// key.
	SBUtils.__Global.SetLength(ref FSecretKeyBlob, 0);
	FPrivateExponent = SBUtils.__Global.EmptyArray();
	FSecretKey = false;
}

public override byte[/* 0...2147483647 */] GetKeyProp(byte[/* 0...2147483647 */] propID, byte[/* 0...2147483647 */] defaultValue = null)
{
	byte[/* 0...2147483647 */] result;
	// Reports one of three constants from the PKI globals for Pkcs1, Oaep or Pss, and an empty
	// array for any other format value.
	if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_KEYFORMAT))
		switch (FKeyFormat)
		{
		case WBF.Pkcs1:
			result = (byte[])SBCryptoProvBuiltInPKI.__Global.R;
			break;
		case WBF.Oaep:
			result = (byte[])SBCryptoProvBuiltInPKI.__Global.v;
			break;
		case WBF.Pss:
			result = (byte[])SBCryptoProvBuiltInPKI.__Global.m;
			break;
		default:
			result = SBUtils.__Global.EmptyArray();
			break;
		}
	else
	if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_HASH_ALGORITHM))
	result = SBConstants.__Global.GetOIDByHashAlgorithm(FHashAlgorithm);
	else
	if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_MGF_ALGORITHM))
	result = SBConstants.__Global.GetOIDByAlgorithm(FMGFAlgorithm);
	else
	if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_TRAILER_FIELD))
	result = SBCryptoProvUtils.__Global.GetBufferFromInteger(FTrailerField);
	else
	if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_SALT_SIZE))
	result = SBCryptoProvUtils.__Global.GetBufferFromInteger(FSaltSize);
	else
	if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_STRLABEL))
	result = SBUtils.__Global.CloneArray(FStrLabel);
	else
	if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_RSA_RAWKEY))
	result = SBCryptoProvUtils.__Global.GetBufferFromBool(FRawPublicKey);
	else
	if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_RSA_M))
	result = SBUtils.__Global.CloneArray(FModulus);
	else
	if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_RSA_E))
	result = SBUtils.__Global.CloneArray(FPublicExponent);
	else
	if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_RSA_D))
	result = SBUtils.__Global.CloneArray(FPrivateExponent);
	else
	result = base.GetKeyProp(propID, defaultValue);
	return result;
}

public override void SetKeyProp(byte[/* 0...2147483647 */] propID, byte[/* 0...2147483647 */] value)
{
	if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_KEYFORMAT))
	{
		// Only the two recognised values select Oaep or Pss; any other value, including an unknown
		// one, sets Pkcs1.
		if (SBUtils.__Global.CompareContent(value, SBCryptoProvBuiltInPKI.__Global.v))
			FKeyFormat = WBF.Oaep;
		else if (SBUtils.__Global.CompareContent(value, SBCryptoProvBuiltInPKI.__Global.m))
			FKeyFormat = WBF.Pss;
		else
			FKeyFormat = WBF.Pkcs1;
	}
	else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_HASH_ALGORITHM))
		FHashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(value);
	else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_MGF_ALGORITHM))
		FMGFAlgorithm = SBConstants.__Global.GetAlgorithmByOID(value, false);
	else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_TRAILER_FIELD))
		FTrailerField = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
	else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_SALT_SIZE))
		FSaltSize = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
	else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_STRLABEL))
		FStrLabel = SBUtils.__Global.CloneArray(value);
	else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_RSA_RAWKEY))
		FRawPublicKey = SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false);
	else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_RSA_M))
	{
		FModulus = SBUtils.__Global.CloneArray(value);
		// The key counts as public only once both the modulus and the exponent are non-empty. Each
		// change rebuilds the public blob in the current raw mode and re-initialises the
		// anti-timing parameters.
		FPublicKey = LengthOf(FModulus) > 0 && LengthOf(FPublicExponent) > 0;
		UpdatePublicKeyBlob(FRawPublicKey);
		InitAntiTimingParams();
	}
	else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_RSA_E))
	{
		FPublicExponent = SBUtils.__Global.CloneArray(value);
		FPublicKey = LengthOf(FModulus) > 0 && LengthOf(FPublicExponent) > 0;
		UpdatePublicKeyBlob(FRawPublicKey);
		InitAntiTimingParams();
	}
	else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_RSA_D))
	{
		// Setting the private exponent rebuilds neither blob. The secret flag needs all three
		// components to be non-empty, so setting it before M and E leaves the flag false.
		FPrivateExponent = SBUtils.__Global.CloneArray(value);
		FSecretKey = LengthOf(FModulus) > 0 && LengthOf(FPublicExponent) > 0 && LengthOf(FPrivateExponent) > 0;
	}
	else
		base.SetKeyProp(propID, value);
}

private bool SameSettings(SBCryptoProv.TElCustomCryptoKey source)
{
	// Only the MGF algorithm and the key format are compared; hash, salt size, trailer and label
	// differences do not affect Equals or Matches.
	return SBUtils.__Global.CompareContent(GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_MGF_ALGORITHM, (byte[])null), source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_MGF_ALGORITHM, null))
		&& SBUtils.__Global.CompareContent(GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_KEYFORMAT, (byte[])null), source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_KEYFORMAT, null));
}

/// <summary>
/// Compares the settings, modulus and public exponent, read through the source's GetKeyProp, and
/// also the private exponent unless publicOnly is set.
/// </summary>
public override bool Equals(SBCryptoProv.TElCustomCryptoKey source, bool publicOnly, SBCryptoProv.TElCPParameters parameters = null)
{
	if (Algorithm != source.Algorithm)
		return false;
	
	byte[] value = null;
	try
	{
		bool result = SameSettings(source);
		value = source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_RSA_M, null);
		result = result && SameBytes(FModulus, value);
		value = source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_RSA_E, null);
		result = result && SameBytes(FPublicExponent, value);
		value = source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_RSA_D, null);
		// Unless publicOnly is set, the private exponents must match too, so a public key and the
		// matching private key compare equal only when publicOnly is true.
		result = result && (publicOnly || SameBytes(FPrivateExponent, value));
		return result;
	}
	finally
	{
		SBUtils.__Global.ReleaseArray(ref value);
	}
}

/// <summary>
/// Matches checks the same settings, modulus and public exponent as Equals with publicOnly, but
/// never reads the private exponent, so a public key matches its private counterpart.
/// </summary>
public override bool Matches(SBCryptoProv.TElCustomCryptoKey source, SBCryptoProv.TElCPParameters parameters = null)
{
	if (Algorithm != source.Algorithm)
		return false;
	
	byte[] value = null;
	try
	{
		bool result = SameSettings(source);
		value = source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_RSA_M, null);
		result = result && SameBytes(FModulus, value);
		value = source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_RSA_E, null);
		result = result && SameBytes(FPublicExponent, value);
		return result;
	}
	finally
	{
		SBUtils.__Global.ReleaseArray(ref value);
	}
}

public override SBCryptoProv.TElCustomCryptoKey.MetaClass GetMetaClass()
{
	// Every key returns the same shared metaclass instance.
	return BuiltInRSAKey.RSAKeyMetaClass.Instance;
}

}}
