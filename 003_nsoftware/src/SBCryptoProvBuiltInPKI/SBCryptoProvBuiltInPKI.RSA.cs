/*
 * Holds an RSA key for the built-in provider as raw components (M, E, optional D) together with an
 * encoded private blob and an encoded public blob, and keeps these in step. Generate, ImportPublic
 * and ImportSecret first call Reset, then call the RSA library twice: the first call reports the
 * lengths needed, and the second fills the buffers once they are resized. After any change to M or
 * E, the public blob is rebuilt and the anti-timing parameters are re-initialised from M and E.
 * Export uses a Size protocol: 0 returns the needed length, and any other value must be large
 * enough to take the copy. Validity is checked only for secret keys and is cached until Reset,
 * ClearSecret or SetKeyProp clears it.
 */
using System;

using SBUtils;
using SBMath;
using SBRSA;
using SBCryptoProv;
using SBConstants;
using SBCryptoProvUtils;
using SBCryptoProvBuiltIn;
using Unit = System.Object;

namespace SBCryptoProvBuiltInPKI
{
	//--------------------------------------------------------------------------

	internal class TElBuiltInRSACryptoKey : TElBuiltInCryptoKey
	{
		/// <summary>
		/// Private key in encoded form, exactly as imported or generated; it is what GetIsValid
		/// checks and what ExportSecret copies out.
		/// </summary>
		Byte[] FKeyBlob;
		/// <summary>
		/// Encoded public key. ImportPublic stores the caller's bytes here; every other path
		/// rebuilds it through RecalculatePublicKeyBlob.
		/// </summary>
		Byte[] FPublicKeyBlob;
		/// <summary>
		/// Components read and written through the RSA_M, RSA_E and RSA_D properties; an empty FD
		/// means there is no private part.
		/// </summary>
		Byte[] FM;
		Byte[] FE;
		Byte[] FD;

		String FPassphrase;
		Boolean FPEMEncode;
		Byte[] FStrLabel;
		Int32 FSaltSize;
		Int32 FHashAlgorithm;
		Int32 FMGFAlgorithm;
		Int32 FTrailerField;
		/// <summary>
		/// FSecretKey implies FPublicKey on every path that sets it true: Generate, ImportSecret,
		/// and SetKeyProp for D, which requires M and E to be non-empty.
		/// </summary>
		Boolean FSecretKey;
		Boolean FPublicKey;
		TSBBuiltInRSACryptoKeyFormat FKeyFormat;
		Boolean FRawPublicKey;
		/// <summary>
		/// Cache used by GetIsValid. It must be cleared whenever FKeyBlob or any property changes,
		/// or a stale result would be returned.
		/// </summary>
		Boolean FKeyValidityIsCached;
		Boolean FCachedKeyValidity;

	/// <summary>
	/// Must be re-initialised from FM and FE after they change; InitAntiTimingParams does this.
	/// </summary>
	protected internal TElRSAAntiTimingParams FAntiTimingParams;

		/// <summary>
		/// Encodes M and E into FPublicKeyBlob in two passes. The first call reports the required
		/// size in TempSize and the buffer is resized to it. The second call encodes in the
		/// requested raw or standard form and reports the real length, which the final SetLength
		/// trims to.
		/// </summary>
		internal void RecalculatePublicKeyBlob(Boolean RawPublicKey)
		{
			Int32 TempSize = 0;

			SBRSA.__Global.EncodePublicKey(this.FM, this.FE, (Byte[])SBConstants.__Global.SB_OID_RSAENCRYPTION, ref this.FPublicKeyBlob, ref TempSize, false);

			SBUtils.__Global.SetLength(ref this.FPublicKeyBlob, TempSize);

			if (!SBRSA.__Global.EncodePublicKey(this.FM, this.FE, (Byte[])SBConstants.__Global.SB_OID_RSAENCRYPTION,
				ref this.FPublicKeyBlob, ref TempSize, RawPublicKey))
			{
				// Only a failure of the second, real encoding pass raises an error; the result of
				// the sizing pass is ignored.
				throw new EElCryptoKeyError(88094/*SB_CPERROR_PRIMITIVEFAILED*/, "Primitive operation failed");
			}

			SBUtils.__Global.SetLength(ref this.FPublicKeyBlob, TempSize);
		}

		/// <summary>
		/// Each component is passed through TrimParam. D is skipped when empty, so a public-only
		/// key keeps an empty FD.
		/// </summary>
		internal void TrimParams()
		{
			this.FM = __Global.TrimParam(this.FM);
			this.FE = __Global.TrimParam(this.FE);

			if (SBUtils.__Global.Length(this.FD ) > 0)
				this.FD = __Global.TrimParam(this.FD);
		}

	protected internal override bool GetIsPublic()
	{
		bool Result = this.FPublicKey;
		return Result;
	}

	protected internal override bool GetIsSecret()
	{
		bool Result = this.FSecretKey;
		return Result;
	}

	protected internal override bool GetIsExportable()
	{
		bool Result = true;
		return Result;
	}

	protected internal override bool GetIsPersistent()
	{
		bool Result = false;
		return Result;
	}

	/// <summary>
	/// A public-only key always reports valid. A secret key is checked once against FKeyBlob, and
	/// that result is reused until the cache is cleared.
	/// </summary>
	protected internal override bool GetIsValid()
	{
		bool Result;

		if (this.FSecretKey)
		{ 

			if (this.FKeyValidityIsCached)
				Result = this.FCachedKeyValidity;
			else
			{
				Result = SBRSA.__Global.IsValidKey(this.FKeyBlob);
				this.FCachedKeyValidity = Result;
				this.FKeyValidityIsCached = true;
			}
		}
		else
			Result = true;

		return Result;
	}

	protected internal override int GetAlgorithm()
	{
		Int32 Result = 29697;
		return Result;
	}

	// The key size is the modulus length in bits (leading zero octets and bits not counted).
	protected internal override int GetBits()
	{
		// Example: FM = {0x00, 0x01, 0x00} stops at i = 1, starts with (3 - 1 - 1) * 8 = 8, and
		// the loop over 0x01 adds 1, so the result is 9. A null or all-zero FM gives 0.
		int i = 0;
		while (FM != null && i < FM.Length && FM[i] == 0)
			i++;
		if (FM == null || i == FM.Length)
			return 0;
		int Result = (FM.Length - i - 1) * 8;
		for (int b = FM[i]; b != 0; b >>= 1)
			Result++;
		return Result;
	}

	protected internal override TElCustomCryptoKeyContainer GetKeyContainer()
	{
		TElCustomCryptoKeyContainer Result = null;
		return Result;
	}

	protected internal void InitAntiTimingParams()
	{
		this.FAntiTimingParams.Init(this.FM, this.FE);
	}


	/// <summary>
	/// The anti-timing object has to exist before Reset runs, because Reset calls
	/// FAntiTimingParams.Reset().
	/// </summary>
	public TElBuiltInRSACryptoKey(TElCustomCryptoProvider CryptoProvider)
		: base(CryptoProvider)
	{
		FAntiTimingParams = new TElRSAAntiTimingParams();

		this.Reset();
		// Reset leaves FRawPublicKey alone, so the raw-key setting is chosen once here and
		// survives later Reset calls and imports.
		this.FRawPublicKey = false;
	}

	public override void Destroy()
	{
		SBUtils.__Global.ReleaseArray(ref this.FKeyBlob);
		SBUtils.__Global.ReleaseArray(ref this.FPublicKeyBlob);
		SBUtils.__Global.ReleaseArray(ref this.FM);
		SBUtils.__Global.ReleaseArray(ref this.FE);
		SBUtils.__Global.ReleaseArray(ref this.FD);
		SBUtils.__Global.ReleaseArray(ref this.FStrLabel);

// FreeAndNil takes an object by ref, so the field goes through a local of that type and the nulled
// value is written back.
Unit o = this.FAntiTimingParams;
SBUtils.__Global.FreeAndNil(ref o);
this.FAntiTimingParams = (TElRSAAntiTimingParams)o;

		base.Destroy();
	}

	/// <summary>
	/// Clears the key material and both flags, and restores the default padding settings and PKCS1
	/// format. FRawPublicKey and FPassphrase are kept.
	/// </summary>
	public override void Reset()
	{
		base.Reset();

		this.FPublicKey = false;
		this.FSecretKey = false;
		
		SBUtils.__Global.SetLength(ref this.FKeyBlob, 0);
		SBUtils.__Global.SetLength(ref this.FPublicKeyBlob, 0);
		SBUtils.__Global.SetLength(ref this.FM, 0);
		SBUtils.__Global.SetLength(ref this.FE, 0);
		SBUtils.__Global.SetLength(ref this.FD, 0);

		this.FPEMEncode = false;
		
		this.FHashAlgorithm = 28929;
		this.FStrLabel = SBUtils.__Global.EmptyArray();
		this.FSaltSize = 20;
		this.FMGFAlgorithm = 513;
		this.FTrailerField = 1;
		this.FKeyFormat = TSBBuiltInRSACryptoKeyFormat.rsaPKCS1;

		this.FAntiTimingParams.Reset();
		this.FKeyValidityIsCached = false;
		this.FCachedKeyValidity = false;
	}

	public override void Generate(Int32 Bits, TElCPParameters Params = null, SBTypes.TSBProgressFunc ProgressFunc = null, Unit ProgressData = null)
	{
		// A MaxPublicKeySize of 0 or below means there is no limit.
		if ((this.FCryptoProvider != null) && (this.FCryptoProvider.Options.MaxPublicKeySize > 0) && (Bits > this.FCryptoProvider.Options.MaxPublicKeySize))
			throw new EElBuiltInCryptoProviderError(88071/*SB_CPERROR_PUBKEYTOOLONG*/, "Public key is too long");

		Boolean UseExternalGeneration;
		var _compVar0 = this.FCryptoProvider as TElBuiltInCryptoProvider;
		if (_compVar0 != null) //with
		{
			var cp = _compVar0;
			// The platform generator is used only when the options ask for it and either it is
			// supported or falling back to built-in generation is turned off.
			UseExternalGeneration = (cp.Options as TElBuiltInCryptoProviderOptions).UsePlatformKeyGeneration &&
				(SBRSA.__Global.ExternalGenerationSupported() || !(cp.Options as TElBuiltInCryptoProviderOptions).RollbackToBuiltInKeyGeneration);
		}
		else
			UseExternalGeneration = false;

		// Reset is called here, after the size check, so a rejected request leaves the existing
		// key untouched.
		this.Reset();

		Int32 CurrentML = 0;
		Int32 CurrentEL = 0;
		Int32 CurrentDL = 0;
		Int32 CurrentKeyBlobL = 0;

		// First pass with all lengths at 0: the generator reports the length each output needs,
		// and the arrays are sized to match below.
		if (UseExternalGeneration)
			SBRSA.__Global.ExternalGenerate(Bits, ref this.FM, ref CurrentML, ref this.FE, ref CurrentEL, ref this.FD, ref CurrentDL, ref this.FKeyBlob, ref CurrentKeyBlobL, null, null);
		else
			SBRSA.__Global.Generate(Bits, ref this.FM, ref CurrentML, ref this.FE, ref CurrentEL, ref this.FD, ref CurrentDL, ref this.FKeyBlob, ref CurrentKeyBlobL, null, null);

		SBUtils.__Global.SetLength(ref this.FM, CurrentML);
		SBUtils.__Global.SetLength(ref this.FE, CurrentEL);
		SBUtils.__Global.SetLength(ref this.FD, CurrentDL);
		SBUtils.__Global.SetLength(ref this.FKeyBlob, CurrentKeyBlobL);

		// Second pass fills the sized arrays. Its lengths are then applied again, trimming any
		// slack.
		Boolean GeneratedOK;
		if (UseExternalGeneration)
			GeneratedOK = SBRSA.__Global.ExternalGenerate(Bits, ref this.FM, ref CurrentML, ref this.FE, ref CurrentEL, ref this.FD,
				ref CurrentDL, ref this.FKeyBlob, ref CurrentKeyBlobL, null, null);
		else
			GeneratedOK = SBRSA.__Global.Generate(Bits, ref this.FM, ref CurrentML, ref this.FE, ref CurrentEL, ref this.FD,
				ref CurrentDL, ref this.FKeyBlob, ref CurrentKeyBlobL, null, null);

		if (!GeneratedOK)
			throw new EElCryptoProviderError(88095/*SB_CPERROR_KEYGENERATIONFAILED*/, "Key generation failed");

		SBUtils.__Global.SetLength(ref this.FM, CurrentML);
		SBUtils.__Global.SetLength(ref this.FE, CurrentEL);
		SBUtils.__Global.SetLength(ref this.FD, CurrentDL);
		SBUtils.__Global.SetLength(ref this.FKeyBlob, CurrentKeyBlobL);

		this.TrimParams();

		// The public blob is always rebuilt in standard form here, whatever FRawPublicKey is set
		// to.
		this.FSecretKey = true;
		this.FPublicKey = true;
		this.RecalculatePublicKeyBlob(false);
		this.InitAntiTimingParams();
	}

	public override void ImportPublic(Byte[] Buffer, Int32 StartIndex, Int32 Size, TElCPParameters Params = null)
	{
		Int32 CurrentML;
		Int32 CurrentEL;
		Byte[] PK = null;

		Byte[] TempKey = null;
		Boolean UseRawPublicKey;

		// A true SB_KEYPROP_STD_FORMAT parameter forces standard decoding. Otherwise the key's own
		// raw setting decides.
		if (SBCryptoProvUtils.__Global.GetBoolParameter(Params, (Byte[])SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, false))
			UseRawPublicKey = false;
		else
			UseRawPublicKey = FRawPublicKey;

		try
		{
			// Importing replaces the whole key, secret part included, and clears the validity
			// cache.
			this.Reset();

			CurrentML = 0;
			CurrentEL = 0;

			// The decoder works on its own copy of the caller's range, and that copy becomes the
			// stored blob.
			TempKey = SBBufferUtils.__Global.CloneArray(Buffer, StartIndex, Size);
			SBRSA.__Global.DecodePublicKey(TempKey, ref this.FM, ref CurrentML, ref this.FE, ref CurrentEL, ref PK, UseRawPublicKey);

			// The sizing pass reporting a zero length is taken as undecodable input.
			if ((CurrentML <= 0) || (CurrentEL <= 0))
				throw new EElCryptoKeyError(88070/*SB_CPERROR_INVALIDKEY*/, "Invalid public key");

			SBUtils.__Global.SetLength(ref this.FM, CurrentML);
			SBUtils.__Global.SetLength(ref this.FE, CurrentEL);
			if (SBRSA.__Global.DecodePublicKey(TempKey, ref this.FM, ref CurrentML, ref this.FE, ref CurrentEL, ref PK, UseRawPublicKey))
			{
				this.FPublicKey = true;
				// The public blob keeps the imported bytes as given (Size bytes) and is not
				// re-encoded, so a raw import stays raw until something rebuilds it.
				SBUtils.__Global.SetLength(ref this.FPublicKeyBlob, Size);

				SBBufferUtils.__Global.SBMove(TempKey, 0, this.FPublicKeyBlob, 0, SBUtils.__Global.Length(this.FPublicKeyBlob));

				this.TrimParams();
				this.InitAntiTimingParams();
			}
			else
			{
				throw new EElCryptoKeyError(88070/*SB_CPERROR_INVALIDKEY*/, "Invalid public key");
			}
		}
		finally
		{
			// Runs on success and on every throw alike, so the temporary decoder outputs are
			// always released.
			SBUtils.__Global.ReleaseArray(ref PK);
			SBUtils.__Global.ReleaseArray(ref TempKey);
		}
	}

	public override void ImportSecret(Byte[] Buffer, Int32 StartIndex, Int32 Size, TElCPParameters Params = null)
	{
		Int32 CurrentML;
		Int32 CurrentEL;
		Int32 CurrentDL;

		Byte[] TempKey = null;

		try
		{
			this.Reset();

			CurrentML = 0;
			CurrentEL = 0;
			CurrentDL = 0;

			TempKey = SBBufferUtils.__Global.CloneArray(Buffer, StartIndex, Size);
			// Sizing pass, with the same two-step pattern as ImportPublic. A missing M, E or D
			// makes the key invalid.
			SBRSA.__Global.DecodePrivateKey(TempKey, ref this.FM, ref CurrentML, ref this.FE, ref CurrentEL, ref this.FD, ref CurrentDL);

			if ((CurrentML <= 0) || ((CurrentEL <= 0) || (CurrentDL <= 0)))
				throw new EElCryptoKeyError(88070/*SB_CPERROR_INVALIDKEY*/, "Invalid secret key");

			SBUtils.__Global.SetLength(ref this.FM, CurrentML);
			SBUtils.__Global.SetLength(ref this.FE, CurrentEL);
			SBUtils.__Global.SetLength(ref this.FD, CurrentDL);
			if (SBRSA.__Global.DecodePrivateKey(TempKey, ref this.FM, ref CurrentML, ref this.FE, ref CurrentEL, ref this.FD, ref CurrentDL))
			{
				this.FPublicKey = true;
				this.FSecretKey = true;
				SBUtils.__Global.SetLength(ref this.FKeyBlob, Size);

				// FKeyBlob keeps the imported encoding, while the public blob is rebuilt below in
				// standard form from the decoded M and E.
				SBBufferUtils.__Global.SBMove(TempKey, 0, this.FKeyBlob, 0, SBUtils.__Global.Length(this.FKeyBlob));

				this.TrimParams();
				this.RecalculatePublicKeyBlob(false);
				this.InitAntiTimingParams();
			}
			else		
			{
				throw new EElCryptoKeyError(88070/*SB_CPERROR_INVALIDKEY*/, "Invalid secret key");
			}
		}
		finally
		{
			SBUtils.__Global.ReleaseArray(ref TempKey);
		}
	}

	/// <summary>
	/// Example: with a 270-byte blob, Size = 0 returns Size = 270 and copies nothing; Size = 300
	/// copies 270 bytes at StartIndex and sets Size to 270; Size = 200 throws.
	/// </summary>
	public override void ExportPublic(ref Byte[] Buffer, Int32 StartIndex, ref Int32 Size, TElCPParameters Params = null)
	{
		Boolean UseRawPublicKey;

		if (SBCryptoProvUtils.__Global.GetBoolParameter(Params, (Byte[])SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, false))
			UseRawPublicKey = false;
		else
			UseRawPublicKey = FRawPublicKey;

		// The blob is rebuilt on each call in the chosen form, so afterwards FPublicKeyBlob holds
		// whichever form was last exported.
		this.RecalculatePublicKeyBlob(UseRawPublicKey);

		if (Size == 0)
			Size = SBUtils.__Global.Length(this.FPublicKeyBlob);
		else
		{
			if (Size < SBUtils.__Global.Length(this.FPublicKeyBlob))
				throw new EElCryptoKeyError(88080/*SB_CPERROR_BUFFERTOOSMALL*/, "Buffer too small");

			Size = SBUtils.__Global.Length(this.FPublicKeyBlob);
			SBBufferUtils.__Global.SBMove(this.FPublicKeyBlob, 0, Buffer, StartIndex, Size);
		}
	}

	/// <summary>
	/// Same Size protocol as ExportPublic, applied to FKeyBlob. A key with no secret part has an
	/// empty blob, so a query returns Size = 0.
	/// </summary>
	public override void ExportSecret(ref Byte[] Buffer, Int32 StartIndex, ref Int32 Size, TElCPParameters Params = null)
	{
		if (Size == 0)
			Size = SBUtils.__Global.Length(this.FKeyBlob);
		else
		{
			if (Size < SBUtils.__Global.Length(this.FKeyBlob))
				throw new EElCryptoKeyError(88080/*SB_CPERROR_BUFFERTOOSMALL*/, "Buffer too small");

			Size = SBUtils.__Global.Length(this.FKeyBlob);
			SBBufferUtils.__Global.SBMove(this.FKeyBlob, 0, Buffer, StartIndex, Size);
		}
	}

	/// <summary>
	/// Deep-copies the key material and the padding settings, FRawPublicKey and FKeyFormat
	/// included. The public blob is rebuilt in X.509 form rather than copied as is.
	/// </summary>
	public override TElCustomCryptoKey Clone(TElCPParameters Params = null)
	{
		
		// The new key's constructor has already called Reset, so every field not assigned below
		// keeps its default.
		TElBuiltInRSACryptoKey New = new TElBuiltInRSACryptoKey(this.FCryptoProvider);

		New.FKeyBlob = SBBufferUtils.__Global.CloneArray(this.FKeyBlob);
		New.FPublicKeyBlob = SBBufferUtils.__Global.CloneArray(this.FPublicKeyBlob);
		New.FM = SBBufferUtils.__Global.CloneArray(this.FM);
		New.FE = SBBufferUtils.__Global.CloneArray(this.FE);
		New.FD = SBBufferUtils.__Global.CloneArray(this.FD);

		// Strings are immutable, so sharing the passphrase reference is enough.
		New.FPassphrase = this.FPassphrase;
		New.FPEMEncode = this.FPEMEncode;
		New.FStrLabel = SBBufferUtils.__Global.CloneArray(this.FStrLabel);
		New.FSaltSize = this.FSaltSize;
		New.FHashAlgorithm = this.FHashAlgorithm;
		New.FMGFAlgorithm = this.FMGFAlgorithm;
		New.FTrailerField = this.FTrailerField;
		New.FPublicKey = this.FPublicKey;
		New.FSecretKey = this.FSecretKey;
		New.FKeyFormat = this.FKeyFormat;
		New.FRawPublicKey = this.FRawPublicKey;
		New.RecalculatePublicKeyBlob(false);
		// The new instance has its own anti-timing object from its constructor, so it must be
		// initialised from the copied M and E.
		New.InitAntiTimingParams();
		// The cache is copied after the rebuild because both keys hold identical FKeyBlob content,
		// so the cached result still applies.
		New.FKeyValidityIsCached = this.FKeyValidityIsCached;
		New.FCachedKeyValidity = this.FCachedKeyValidity;

		TElCustomCryptoKey Result = New;
		return Result;
	}

	/// <summary>
	/// Gives a copy with M, E and the settings but no secret part. FKeyBlob stays empty from the
	/// constructor's Reset, and the validity cache is not needed because public keys always report
	/// valid.
	/// </summary>
	public override TElCustomCryptoKey ClonePublic(TElCPParameters Params = null)
	{
		TElBuiltInRSACryptoKey New = new TElBuiltInRSACryptoKey(this.FCryptoProvider);

		New.FPublicKeyBlob = SBBufferUtils.__Global.CloneArray(this.FPublicKeyBlob);
		New.FM = SBBufferUtils.__Global.CloneArray(this.FM);
		New.FE = SBBufferUtils.__Global.CloneArray(this.FE);
		New.FD = SBUtils.__Global.EmptyArray();

		New.FPassphrase = this.FPassphrase;
		New.FPEMEncode = this.FPEMEncode;
		New.FStrLabel = SBBufferUtils.__Global.CloneArray(this.FStrLabel);
		New.FSaltSize = this.FSaltSize;
		New.FHashAlgorithm = this.FHashAlgorithm;
		New.FMGFAlgorithm = this.FMGFAlgorithm;
		New.FTrailerField = this.FTrailerField;
		New.FPublicKey = this.FPublicKey;
		New.FSecretKey = false;
		New.FKeyFormat = this.FKeyFormat;
		New.FRawPublicKey = this.FRawPublicKey;
		New.RecalculatePublicKeyBlob(false);
		New.InitAntiTimingParams();

		TElCustomCryptoKey Result = New;
		return Result;
	}

	/// <summary>
	/// Removing the public part clears everything, because the secret part cannot be used without M
	/// and E.
	/// </summary>
	public override void ClearPublic()
	{
		this.Reset();
	}

	/// <summary>
	/// Drops D and the private blob but keeps M, E and the public blob, so the key goes on working
	/// as a public key.
	/// </summary>
	public override void ClearSecret()
	{
		SBUtils.__Global.SetLength(ref this.FKeyBlob, 0);
		this.FD = SBUtils.__Global.EmptyArray();

		this.FSecretKey = false;
		this.FKeyValidityIsCached = false;
		this.FCachedKeyValidity = false;
	}

	/// <summary>
	/// Byte-array properties are returned as clones so callers cannot change internal state. Any
	/// property not handled here goes to the base class with Default.
	/// </summary>
	public override Byte[] GetKeyProp(Byte[] PropID, Byte[] Default = null)
	{
		Byte[] Result;

		if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_KEYFORMAT))
		{
			switch (this.FKeyFormat)
			{
				case TSBBuiltInRSACryptoKeyFormat.rsaPKCS1:
					Result = (Byte[])__Global.SB_KEYPROP_RSA_KEYFORMAT_PKCS1;
					break;
				case TSBBuiltInRSACryptoKeyFormat.rsaOAEP:
					Result = (Byte[])__Global.SB_KEYPROP_RSA_KEYFORMAT_OAEP;
					break;
				case TSBBuiltInRSACryptoKeyFormat.rsaPSS:
					Result = (Byte[])__Global.SB_KEYPROP_RSA_KEYFORMAT_PSS;
					break;
				default:
					// No enum value outside the three handled above is ever assigned, since
					// SetKeyProp maps every unknown format to PKCS1.
					Result = SBUtils.__Global.EmptyArray();
					break;
			}
		}
		else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_HASH_ALGORITHM))
			Result = SBConstants.__Global.GetOIDByHashAlgorithm(this.FHashAlgorithm);
		else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_MGF_ALGORITHM))
			Result = SBConstants.__Global.GetOIDByAlgorithm(this.FMGFAlgorithm);
		else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_TRAILER_FIELD))
			Result = SBCryptoProvUtils.__Global.GetBufferFromInteger(this.FTrailerField);
		else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_SALT_SIZE))
			Result = SBCryptoProvUtils.__Global.GetBufferFromInteger(this.FSaltSize);
		else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_STRLABEL))
			Result = SBBufferUtils.__Global.CloneArray(this.FStrLabel);
		else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_RSA_RAWKEY))
			Result = SBCryptoProvUtils.__Global.GetBufferFromBool(this.FRawPublicKey);
		else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_RSA_M))
			Result = SBBufferUtils.__Global.CloneArray(this.FM);
		else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_RSA_E))
			Result = SBBufferUtils.__Global.CloneArray(this.FE);
		else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_RSA_D))
			Result = SBBufferUtils.__Global.CloneArray(this.FD);
		else
			Result = base.GetKeyProp(PropID, Default);
		return Result;
	}

	public override void SetKeyProp(Byte[] PropID, Byte[] Value)
	{
		// Any property change, even one that is not about key material, drops the cached validity
		// result.
		this.FKeyValidityIsCached = false;
		this.FCachedKeyValidity = false;

		if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_KEYFORMAT))
		{
			if (SBBufferUtils.__Global.CompareContent(Value, __Global.SB_KEYPROP_RSA_KEYFORMAT_PKCS1))
				FKeyFormat = TSBBuiltInRSACryptoKeyFormat.rsaPKCS1;
			else if (SBBufferUtils.__Global.CompareContent(Value, __Global.SB_KEYPROP_RSA_KEYFORMAT_OAEP))
				FKeyFormat = TSBBuiltInRSACryptoKeyFormat.rsaOAEP;
			else if (SBBufferUtils.__Global.CompareContent(Value, __Global.SB_KEYPROP_RSA_KEYFORMAT_PSS))
				FKeyFormat = TSBBuiltInRSACryptoKeyFormat.rsaPSS;
			else
				FKeyFormat = TSBBuiltInRSACryptoKeyFormat.rsaPKCS1; // unsupported format
		}
		else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_HASH_ALGORITHM))
			this.FHashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(Value);
		else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_MGF_ALGORITHM))
			this.FMGFAlgorithm = SBConstants.__Global.GetAlgorithmByOID(Value, false);
		else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_TRAILER_FIELD))
			this.FTrailerField = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
		else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_SALT_SIZE))
			this.FSaltSize = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
		else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_STRLABEL))
			this.FStrLabel = SBBufferUtils.__Global.CloneArray(Value);
		else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_RSA_RAWKEY))
			this.FRawPublicKey = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);
		else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_RSA_M))
		{
			// FPublicKey becomes true only when M and E are both non-empty. The blob is rebuilt in
			// the current raw setting, and the anti-timing parameters follow the new M.
			this.FM = SBBufferUtils.__Global.CloneArray(Value);
			this.FPublicKey = (SBUtils.__Global.Length(this.FM) > 0) && (SBUtils.__Global.Length(this.FE ) > 0);
			this.RecalculatePublicKeyBlob(this.FRawPublicKey);
			this.InitAntiTimingParams();
		}
		else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_RSA_E))
		{
			this.FE = SBBufferUtils.__Global.CloneArray(Value);
			this.FPublicKey = (SBUtils.__Global.Length(this.FM) > 0) && (SBUtils.__Global.Length(this.FE) > 0);

			this.RecalculatePublicKeyBlob(this.FRawPublicKey);
			this.InitAntiTimingParams();
		}
		else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_RSA_D))
		{
			// Setting D updates only FD and the secret flag. The secret flag needs all three
			// components to be non-empty.
			this.FD = SBBufferUtils.__Global.CloneArray(Value);
			this.FSecretKey = (SBUtils.__Global.Length(this.FM) > 0) && (SBUtils.__Global.Length(this.FE) > 0) && (SBUtils.__Global.Length(this.FD) > 0);
		}
		else
			base.SetKeyProp(PropID, Value);
	}

	/// <summary>
	/// Keys are equal when the algorithm, MGF, key format, M, E and D all match. D is compared only
	/// when PublicOnly is false. Two keys with empty D still compare equal on that part.
	/// </summary>
	public override Boolean Equals(TElCustomCryptoKey Source, Boolean PublicOnly, TElCPParameters Params = null)
	{
		Byte[] TempM = null;

		Boolean Result;
		try
		{
			Result = false;

			// Source is read only through its properties, so any key class that exposes these
			// property IDs can be compared.
			if (this.Algorithm != Source.Algorithm)
				return Result;

			Result = true && (SBBufferUtils.__Global.CompareContent(this.GetKeyProp((Byte[])SBCryptoProv.__Global.SB_KEYPROP_MGF_ALGORITHM), Source.GetKeyProp((Byte[])SBCryptoProv.__Global.SB_KEYPROP_MGF_ALGORITHM))) && (SBBufferUtils.__Global.CompareContent(this.GetKeyProp((Byte[])SBCryptoProv.__Global.SB_KEYPROP_KEYFORMAT), Source.GetKeyProp((Byte[])SBCryptoProv.__Global.SB_KEYPROP_KEYFORMAT)));

			TempM = Source.GetKeyProp((Byte[])SBCryptoProv.__Global.SB_KEYPROP_RSA_M);
			// The lengths are compared first, so CompareMem never reads past the end of the
			// shorter array. Two empty components count as equal.
			Result = Result && (SBUtils.__Global.Length(this.FM) == SBUtils.__Global.Length(TempM)) && SBBufferUtils.__Global.CompareMem(this.FM, 0, TempM, 0, SBUtils.__Global.Length(this.FM));

			TempM = Source.GetKeyProp((Byte[])SBCryptoProv.__Global.SB_KEYPROP_RSA_E);
			Result = Result && (SBUtils.__Global.Length(this.FE) == SBUtils.__Global.Length(TempM)) && SBBufferUtils.__Global.CompareMem(this.FE, 0, TempM, 0, SBUtils.__Global.Length(this.FE));

			if (!PublicOnly)
			{
				TempM = Source.GetKeyProp((Byte[])SBCryptoProv.__Global.SB_KEYPROP_RSA_D);
				Result = Result && (SBUtils.__Global.Length(this.FD) == SBUtils.__Global.Length(TempM)) && SBBufferUtils.__Global.CompareMem(this.FD, 0, TempM, 0, SBUtils.__Global.Length(this.FD));
			}
		}
		finally
		{
			SBUtils.__Global.ReleaseArray(ref TempM);
		}
	  
	  return Result;
	}

	/// <summary>
	/// Performs the same checks as Equals with PublicOnly set, so a public key matches the secret
	/// key it was taken from.
	/// </summary>
	public override Boolean Matches(TElCustomCryptoKey Source, TElCPParameters Params = null)
	{
		Byte[] TempM = null;

		Boolean Result;
		try
		{
			Result = false;

			if (this.Algorithm != Source.Algorithm)
				return Result;

			Result = true && (SBBufferUtils.__Global.CompareContent(this.GetKeyProp((Byte[])SBCryptoProv.__Global.SB_KEYPROP_MGF_ALGORITHM), Source.GetKeyProp((Byte[])SBCryptoProv.__Global.SB_KEYPROP_MGF_ALGORITHM))) && (SBBufferUtils.__Global.CompareContent(this.GetKeyProp((Byte[])SBCryptoProv.__Global.SB_KEYPROP_KEYFORMAT), Source.GetKeyProp((Byte[])SBCryptoProv.__Global.SB_KEYPROP_KEYFORMAT)));

			TempM = Source.GetKeyProp((Byte[])SBCryptoProv.__Global.SB_KEYPROP_RSA_M);
			Result = Result && (SBUtils.__Global.Length(this.FM) == SBUtils.__Global.Length(TempM)) && SBBufferUtils.__Global.CompareMem(this.FM, 0, TempM, 0, SBUtils.__Global.Length(this.FM));

			TempM = Source.GetKeyProp((Byte[])SBCryptoProv.__Global.SB_KEYPROP_RSA_E);
			Result = Result && (SBUtils.__Global.Length(this.FE) == SBUtils.__Global.Length(TempM)) && SBBufferUtils.__Global.CompareMem(this.FE, 0, TempM, 0, SBUtils.__Global.Length(this.FE));
		}
		finally
		{
			SBUtils.__Global.ReleaseArray(ref TempM);
		}
	  
	  return Result;
	}

	public override TElCustomCryptoKey.MetaClass GetMetaClass()
	{
		return TElBuiltInRSACryptoKey.MetaClass.Instance;
	}

	public new class MetaClass : TElBuiltInCryptoKey.MetaClass
	{
		public static readonly MetaClass Instance;

		protected internal MetaClass()
		{
		}

		static MetaClass()
		{
			Instance = new MetaClass();
		}

		public override Type ActualType()
		{
			return typeof(TElBuiltInRSACryptoKey);
		}

		public override object @new(TElCustomCryptoProvider CryptoProvider)
		{
			return new TElBuiltInRSACryptoKey(CryptoProvider);
		}

	}
	}
}
