/*
 * Holds a GOST R 34.10-2001 elliptic-curve key for the built-in provider: the public point as
 * separate QX and QY buffers, the secret scalar D, three parameter-set OIDs, and a
 * TElECDomainParameters object that LoadParamset points at the chosen curve. Key material arrives
 * through Generate, ImportPublic, ImportSecret or SetKeyProp, and leaves through ExportPublic,
 * ExportSecret or GetKeyProp, either as raw bytes or as a DER SEQUENCE when the standard-format
 * parameter is set. Both import paths and Generate's Params loop end in SetKeyProp, so the curve
 * check and the clearing of the validity cache happen in one place. QX and QY are kept
 * byte-reversed relative to the 64-byte Q form, so the Q, raw-export and raw-import paths each
 * reverse bytes. The domain parameters object must exist before Reset runs, because Reset calls
 * LoadParamset.
 */
#pragma warning disable 1591

namespace SBCryptoProvBuiltInPKI
{

using System;

using SBCryptoProv;
using SBCryptoProvBuiltIn;
using SBCryptoProvUtils;
using SBECCommon;
using SBASN1Tree;
using SBUtils;
using SBConstants;
using SBTypes;
using SBGOST341001;
using SBBufferUtils;

/// <summary>
/// Key object for one GOST R 34.10-2001 key pair; it owns FDomainParameters and frees it in
/// Destroy.
/// </summary>
internal class TElBuiltInGOST34102001CryptoKey : TElBuiltInCryptoKey
{
    /// <summary>
    /// True once both QX and QY have been set, or after Generate or a Q import; ClearPublic resets
    /// it through Reset.
    /// </summary>
    internal bool FPublicKey;
    
    /// <summary>
    /// True after SetKeyProp sets D or after Generate; ClearSecret and Reset set it to false.
    /// </summary>
    internal bool FSecretKey;
    
    /// <summary>
    /// X coordinate, stored byte-reversed relative to the first half of the 64-byte Q value.
    /// </summary>
    internal byte[] FQX;
    
    /// <summary>
    /// Y coordinate, stored byte-reversed relative to the second half of the 64-byte Q value.
    /// </summary>
    internal byte[] FQY;
    
    /// <summary>
    /// Cached 64-byte Q form (reversed X then reversed Y); GetKeyProp(EC_Q) rebuilds it from FQX
    /// and FQY on every call, so it can be stale at other times.
    /// </summary>
    internal byte[] FQ;
    
    /// <summary>
    /// Secret scalar as set through SB_KEYPROP_EC_D; a raw import reverses the caller's bytes
    /// before they are stored here.
    /// </summary>
    internal byte[] FD;
    
    /// <summary>
    /// Curve description that Check, Generate and GetKeyProp read; LoadParamset selects its curve
    /// through CurveOID.
    /// </summary>
    internal TElECDomainParameters FDomainParameters;
    
    /// <summary>
    /// Curve parameter-set OID; it is exported as the first OID of the parameter SEQUENCE and is
    /// compared in Equals and Matches.
    /// </summary>
    internal byte[] FParamSet;
    
    /// <summary>
    /// Digest parameter-set OID; it is stored, exported and compared, but nothing here validates
    /// it.
    /// </summary>
    internal byte[] FDigestParamSet;
    
    /// <summary>
    /// Encryption parameter-set OID; it is stored, exported and compared, but nothing here
    /// validates it.
    /// </summary>
    internal byte[] FEncryptionParamSet;
    
    /// <summary>
    /// Marks FCachedKeyValidity as current; every mutating method sets it to false so that
    /// GetIsValid recomputes.
    /// </summary>
    internal bool FKeyValidityIsCached;
    
    /// <summary>
    /// Result of the last full GetIsValid computation; it is meaningful only while
    /// FKeyValidityIsCached is true.
    /// </summary>
    internal bool FCachedKeyValidity;

	/// <summary>
	/// Accepts a curve OID only if it equals one of six GOST CryptoPro parameter-set constants,
	/// then points the domain parameters at it. Any other value, including null or empty, throws.
	/// The OID is not stored in FParamSet here, so callers assign that field themselves.
	/// </summary>
	internal void LoadParamset(byte[] Paramset)
	{
		// The cache is cleared before the OID check, so the cached validity is dropped even when
		// the call throws.
		this.FKeyValidityIsCached = false;
		this.FCachedKeyValidity = false;
		if (SBBufferUtils.__Global.CompareContent(Paramset, SBConstants.__Global.SB_OID_EC_GOST_CP_TEST) || SBBufferUtils.__Global.CompareContent(Paramset, SBConstants.__Global.SB_OID_EC_GOST_CP_A) || SBBufferUtils.__Global.CompareContent(Paramset, SBConstants.__Global.SB_OID_EC_GOST_CP_B) || SBBufferUtils.__Global.CompareContent(Paramset, SBConstants.__Global.SB_OID_EC_GOST_CP_C) || SBBufferUtils.__Global.CompareContent(Paramset, SBConstants.__Global.SB_OID_EC_GOST_CP_XCHA) || SBBufferUtils.__Global.CompareContent(Paramset, SBConstants.__Global.SB_OID_EC_GOST_CP_XCHB))
		{
			// The OID is assigned directly, not copied; callers pass buffers they already own,
			// such as clones or constants.
			this.FDomainParameters.CurveOID = Paramset;
		}
		else
			throw new EElCryptoKeyError(88077, "Invalid property value");
	}

	/// <summary>
	/// The key counts as public as soon as the point is present, regardless of whether D is also
	/// held.
	/// </summary>
	protected internal override bool GetIsPublic()
	{
		bool Result;
		Result = this.FPublicKey;
		return Result;
	}

	protected internal override bool GetIsSecret()
	{
		bool Result;
		Result = this.FSecretKey;
		return Result;
	}

	/// <summary>
	/// Always exportable: the key lives only in memory, and ExportSecret writes D out whenever
	/// FSecretKey is set.
	/// </summary>
	protected internal override bool GetIsExportable()
	{
		bool Result;
		Result = true;
		return Result;
	}

	/// <summary>
	/// Always non-persistent, which agrees with GetKeyContainer returning no container.
	/// </summary>
	protected internal override bool GetIsPersistent()
	{
		bool Result;
		Result = false;
		return Result;
	}

	/// <summary>
	/// Computes validity once and caches it until the next mutation. It requires valid domain
	/// parameters, a non-empty QX and QY when the key is public, a non-empty D when it is secret,
	/// and then a passing ValidateKey. For example, a key that has only QX set is not public, so it
	/// skips the length checks and goes straight to ValidateKey with empty QY and D.
	/// </summary>
	protected internal override bool GetIsValid()
	{
		bool Result;
		if (this.FKeyValidityIsCached)
		{
			Result = this.FCachedKeyValidity;
		}
		else
		{
			// A failed domain-parameter check short-circuits everything below, and the false
			// result is still cached.
			Result = this.FDomainParameters.Check();
			if (Result)
			{
				// The length checks depend on the flags, so a key with neither flag set reaches
				// ValidateKey with whatever buffers it holds.
				if (this.FPublicKey)
				{
					Result = Result && (this.FQX == null ? 0 : this.FQX.Length) > 0;
					Result = Result && (this.FQY == null ? 0 : this.FQY.Length) > 0;
				}
				if (this.FSecretKey)
				{
					Result = Result && (this.FD == null ? 0 : this.FD.Length) > 0;
				}
				if (Result)
				{
					// D, QX and QY are all passed in; an empty buffer for a part the key does not
					// claim to hold is left to ValidateKey to judge.
					Result = Result && SBECCommon.__Global.ValidateKey(this.FDomainParameters, this.FD, this.FQX, this.FQY);
				}
			}
			// Both the failing and the passing outcome are cached; SetKeyProp, ClearSecret, Reset,
			// Generate and LoadParamset invalidate the cache.
			this.FCachedKeyValidity = Result;
			this.FKeyValidityIsCached = true;
		}
		return Result;
	}

	/// <summary>
	/// Fixed algorithm identifier; Equals and Matches compare it first, so keys with different
	/// identifiers never compare equal.
	/// </summary>
	protected internal override int GetAlgorithm()
	{
		int Result;
		Result = 29706;
		return Result;
	}

	/// <summary>
	/// No container: keys of this type exist only in memory.
	/// </summary>
	protected internal override SBCryptoProv.TElCustomCryptoKeyContainer GetKeyContainer()
	{
		SBCryptoProv.TElCustomCryptoKeyContainer Result = null;
		return Result;
	}

	/// <summary>
	/// Reports a fixed 512 whatever the curve; Generate likewise ignores its Bits argument.
	/// </summary>
	protected internal override int GetBits()
	{
		int Result;
		Result = 512;
		return Result;
	}

	// ---------------------------------------------------------------------------
	// Creation and destruction
	// ---------------------------------------------------------------------------

	public TElBuiltInGOST34102001CryptoKey(TElCustomCryptoProvider CryptoProvider) : base(CryptoProvider)
	{
		// This must come before Reset, because Reset calls LoadParamset, which writes CurveOID on
		// this object.
		this.FDomainParameters = new TElECDomainParameters();
		// Reset puts the key into its default state: no key material and the CryptoPro A curve,
		// digest and encryption parameter sets.
		this.Reset();
	}

	/// <summary>
	/// Frees the owned domain parameters and releases every buffer before the base destructor runs;
	/// the object must not be used afterwards.
	/// </summary>
	public override void Destroy()
	{
		// FreeAndNil takes an object reference, so the field goes through a local and is written
		// back, leaving it null.
		Object o_FDomainParameters = this.FDomainParameters;
		SBUtils.__Global.FreeAndNil(ref o_FDomainParameters);
		this.FDomainParameters = (TElECDomainParameters)o_FDomainParameters;

		SBUtils.__Global.ReleaseArray(ref this.FQX);
		SBUtils.__Global.ReleaseArray(ref this.FQY);
		SBUtils.__Global.ReleaseArray(ref this.FQ);
		SBUtils.__Global.ReleaseArray(ref this.FD);
		SBUtils.__Global.ReleaseArray(ref this.FParamSet);
		SBUtils.__Global.ReleaseArray(ref this.FDigestParamSet);
		SBUtils.__Global.ReleaseArray(ref this.FEncryptionParamSet);
		// Base destruction runs last, after this class has released its own state.
		base.Destroy();
	}

	/// <summary>
	/// Clears all key material and restores the default parameter sets. ClearPublic routes here, so
	/// clearing the public part also drops D.
	/// </summary>
	public override void Reset()
	{
		// The base reset runs first, so that the defaults set below are not overwritten by it.
		base.Reset();

		// The buffers are emptied rather than set to null, which GetIsValid's length checks treat
		// the same way.
		SBUtils.__Global.SetLength(ref this.FQ, 0);
		SBUtils.__Global.SetLength(ref this.FQX, 0);
		SBUtils.__Global.SetLength(ref this.FQY, 0);
		SBUtils.__Global.SetLength(ref this.FD, 0);
		// FParamSet and the domain-parameter curve are set to the same default OID, keeping the
		// two in step.
		this.FParamSet = (byte[])SBConstants.__Global.SB_OID_EC_GOST_CP_A;
		this.LoadParamset((byte[])SBConstants.__Global.SB_OID_EC_GOST_CP_A);
		// These defaults are used only for export and comparison; nothing here checks them against
		// the curve.
		this.FDigestParamSet = (byte[])SBConstants.__Global.SB_OID_GOST_R3411_1994_PARAM_CP;
		this.FEncryptionParamSet = (byte[])SBConstants.__Global.SB_OID_GOST_28147_1989_PARAM_CP_A;
		this.FPublicKey = false;
		this.FSecretKey = false;
		this.FKeyValidityIsCached = false;
		this.FCachedKeyValidity = false;
	}

	/// <summary>
	/// Creates a new key pair on the current curve. Params are applied first through SetKeyProp, so
	/// a curve OID in Params changes the curve before generation. Bits, ProgressFunc and
	/// ProgressData are not used. On success both flags are set and FQ is emptied, since it no
	/// longer matches the new point.
	/// </summary>
	public override void Generate(int Bits, SBCryptoProv.TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
	{
		int QXLen = 0;
		int QYLen = 0;
		int DLen;
		int I;

		// Each OID/value pair is applied in order, so a later entry with the same OID overrides an
		// earlier one.
		if (Params != null)
		{
			
			for (I = 0; I <= Params.Count - 1; I++)
			{
				this.SetKeyProp(Params.get_OIDs(I), Params[I]);
			}
		}
		// The flags and cache are cleared before generation, so a throw below leaves the key
		// marked as holding neither part.
		this.FPublicKey = false;
		this.FSecretKey = false;
		this.FKeyValidityIsCached = false;
		this.FCachedKeyValidity = false;
		
		// Guards against a curve OID that was emptied; LoadParamset already rejects one when it is
		// set through SetKeyProp.
		if (this.FParamSet == null || this.FParamSet.Length == 0)
			throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88077, "Invalid elliptic curve domain parameters");
		// DLen starts at zero for the first Generate call below.
		DLen = 0;

		// The first call runs with DLen at zero and its return value is ignored; the lengths it
		// writes back are used to size FD, FQX and FQY for the second call.
		SBGOST341001.__Global.Generate(this.FDomainParameters.A, this.FDomainParameters.B, this.FDomainParameters.X, this.FDomainParameters.Y, this.FDomainParameters.N, this.FDomainParameters.P, this.FDomainParameters.Field, ref this.FD, ref DLen, ref this.FQX, ref QXLen, ref this.FQY, ref QYLen);
		// The lengths from the first call size each output buffer.
		SBUtils.__Global.SetLength(ref this.FD, DLen);
		SBUtils.__Global.SetLength(ref this.FQX, QXLen);
		SBUtils.__Global.SetLength(ref this.FQY, QYLen);

		// The second call fills the sized buffers; if it returns false the key stays marked empty
		// and an exception is thrown.
		if (!SBGOST341001.__Global.Generate(this.FDomainParameters.A, this.FDomainParameters.B, this.FDomainParameters.X, this.FDomainParameters.Y, this.FDomainParameters.N, this.FDomainParameters.P, this.FDomainParameters.Field, ref this.FD, ref DLen, ref this.FQX, ref QXLen, ref this.FQY, ref QYLen))
		{
			throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88095, "Key generation failed");
		}
		
		// The buffers are trimmed to the lengths the second call actually reported.
		SBUtils.__Global.SetLength(ref this.FD, DLen);
		SBUtils.__Global.SetLength(ref this.FQX, QXLen);
		SBUtils.__Global.SetLength(ref this.FQY, QYLen);
		// FQ is emptied because it held the old point's bytes; the next GetKeyProp(EC_Q) rebuilds
		// it.
		SBUtils.__Global.SetLength(ref this.FQ, 0);

		// Both flags are set only after generation has succeeded.
		this.FPublicKey = true;
		this.FSecretKey = true;
	}

	/// <summary>
	/// The public part is cleared first, then Params are applied. With the standard-format flag,
	/// Buffer must hold a DER SEQUENCE of three items: an AlgorithmIdentifier with the GOST R
	/// 34.10-2001 OID, a SEQUENCE of exactly three OIDs (curve, digest and encryption parameter
	/// sets), and an OCTET STRING holding the 64-byte point. Otherwise the Size bytes are taken as
	/// the raw 64-byte point.
	/// </summary>
	public override void ImportPublic(byte[] Buffer, int StartIndex, int Size, SBCryptoProv.TElCPParameters Params = null)
	{
		TElBuiltInGOST34102001CryptoKey o = this;
		// ClearPublic runs Reset, so any secret D is dropped too and the parameter sets return to
		// their defaults before Params or the buffer can change them.
		this.ClearPublic();
		
		byte[] CyrusBuf = null;
		
		try
		{
			if (Params != null)
			{
				int I;
				
				for (I = 0; I <= Params.Count - 1; I++)
				{
					this.SetKeyProp(Params.get_OIDs(I), Params[I]);
				}
			}
			
			// The format is chosen after Params have been applied; without the flag the Size bytes
			// are treated as a raw point.
			if (SBCryptoProvUtils.__Global.GetBoolParameter(Params, SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, false))
			{
				TElASN1ConstrainedTag ASN1Tag = new TElASN1ConstrainedTag();
				
				try
				{
					// Any parse failure, wrong outer shape or wrong element types raises the same
					// invalid-key-material error.
					if (ASN1Tag.LoadFromBuffer(Buffer, StartIndex, Size))
					{
						// The ASN.1 tag number 48 is a constructed SEQUENCE; exactly one top-level
						// element is allowed.
						if (ASN1Tag.Count == 1 && ASN1Tag.GetField(0).CheckType(48, true))
						{
							TElASN1ConstrainedTag Tag = TElASN1CustomTag.op_Implicit(ASN1Tag.GetField(0));
							// The expected layout is an AlgorithmIdentifier SEQUENCE, a parameter
							// SEQUENCE and an OCTET STRING (tag 4), in that order.
							if (Tag.Count == 3 && Tag.GetField(0).CheckType(48, true) && Tag.GetField(1).CheckType(48, true) && Tag.GetField(2).CheckType(4, false))
							{
								byte[] AlgOID = null;
								byte[] pRes = null;
								// A nonzero return means the AlgorithmIdentifier could not be
								// parsed; any parameters it returns in pRes are ignored.
								if (SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(Tag.GetField(0), ref AlgOID, ref pRes, false) != 0)
								{
									throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Invalid key material");
								}
								// Any algorithm OID other than GOST R 34.10-2001 gives a separate
								// unsupported-format error rather than invalid material.
								if (!SBBufferUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_GOST_R3410_2001))
								{
									throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88085, "Unsupported key format");
								}
								// The parameter SEQUENCE must hold exactly three OBJECT
								// IDENTIFIERs (tag 6).
								if (TElASN1CustomTag.op_Implicit(Tag.GetField(1)).Count != 3
								    || !TElASN1CustomTag.op_Implicit(Tag.GetField(1)).GetField(0).CheckType(6, false)
								    || !TElASN1CustomTag.op_Implicit(Tag.GetField(1)).GetField(1).CheckType(6, false)
								    || !TElASN1CustomTag.op_Implicit(Tag.GetField(1)).GetField(2).CheckType(6, false))
									throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Invalid key material");
								// The curve OID goes through LoadParamset, so an unknown curve
								// throws here. FParamSet is updated once the curve is
								// accepted.
								o.LoadParamset(TElASN1CustomTag.op_Implicit(TElASN1CustomTag.op_Implicit(Tag.GetField(1)).GetField(0)).Content);
								this.FParamSet = TElASN1CustomTag.op_Implicit(TElASN1CustomTag.op_Implicit(Tag.GetField(1)).GetField(0)).Content;
								this.FDigestParamSet = TElASN1CustomTag.op_Implicit(TElASN1CustomTag.op_Implicit(Tag.GetField(1)).GetField(1)).Content;
								this.FEncryptionParamSet = TElASN1CustomTag.op_Implicit(TElASN1CustomTag.op_Implicit(Tag.GetField(1)).GetField(2)).Content;
								// The point goes through SetKeyProp(EC_Q), which rejects any
								// length other than 64 and splits and reverses the two halves.
								this.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Q, TElASN1CustomTag.op_Implicit(Tag.GetField(2)).Content);
							}
							else
							{
								throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Invalid key material");
							}
						}
						else
						{
							throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Invalid key material");
						}
					}
					else
					{
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Invalid key material");
					}
				}
				finally
				{
					Object o_ASN1Tag = ASN1Tag;
					SBUtils.__Global.FreeAndNil(ref o_ASN1Tag);
					ASN1Tag = (TElASN1ConstrainedTag)o_ASN1Tag;
				}
			}
			else
			{
				// The raw path copies Size bytes starting at StartIndex and hands them to the Q
				// setter, so any length other than 64, including zero, throws there.
				SBUtils.__Global.SetLength(ref CyrusBuf, Size);
				SBBufferUtils.__Global.SBMove(Buffer, StartIndex, CyrusBuf, 0, Size);
				this.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Q, CyrusBuf);
			}
		}
		finally
		{
			SBUtils.__Global.ReleaseArray(ref CyrusBuf);
		}
	}

	/// <summary>
	/// Loads the secret scalar, and in standard format the public point and parameter sets as well.
	/// Unlike ImportPublic, Params are applied before the secret is cleared, and the public part is
	/// not cleared here.
	/// </summary>
	public override void ImportSecret(byte[] Buffer, int StartIndex, int Size, SBCryptoProv.TElCPParameters Params = null)
	{
		TElBuiltInGOST34102001CryptoKey o = this;
		
		byte[] CyrusBuf = null;
		
		try
		{
			if (Params != null)
			{
				int I;
				
				for (I = 0; I <= Params.Count - 1; I++)
				{
					this.SetKeyProp(Params.get_OIDs(I), Params[I]);
				}
			}
			
			// This runs after the Params loop, so an EC_D entry in Params is wiped here and
			// replaced by the buffer contents.
			this.ClearSecret();
			// With the flag set, the buffer must be a DER SEQUENCE shaped like the public one with
			// a fourth OCTET STRING holding D; without it, the raw bytes are D.
			if (SBCryptoProvUtils.__Global.GetBoolParameter(Params, SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, false))
			{
				TElASN1ConstrainedTag ASN1Tag = new TElASN1ConstrainedTag();
				
				try
				{
					if (ASN1Tag.LoadFromBuffer(Buffer, StartIndex, Size))
					{
						if (ASN1Tag.Count == 1 && ASN1Tag.GetField(0).CheckType(48, true))
						{
							TElASN1ConstrainedTag Tag = TElASN1CustomTag.op_Implicit(ASN1Tag.GetField(0));
							// Four elements are required: the AlgorithmIdentifier, the parameter
							// SEQUENCE, an OCTET STRING with Q and an OCTET STRING with D.
							if (Tag.Count == 4 && Tag.GetField(0).CheckType(48, true) && Tag.GetField(1).CheckType(48, true) && Tag.GetField(2).CheckType(4, false) && Tag.GetField(3).CheckType(4, false))
							{
								byte[] AlgOID = null;
								byte[] pRes = null;
								if (SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(Tag.GetField(0), ref AlgOID, ref pRes, false) != 0)
								{
									throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Invalid key material");
								}
								if (!SBBufferUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_GOST_R3410_2001))
								{
									throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88085, "Unsupported key format");
								}
								if (TElASN1CustomTag.op_Implicit(Tag.GetField(1)).Count != 3
								    || !TElASN1CustomTag.op_Implicit(Tag.GetField(1)).GetField(0).CheckType(6, false)
								    || !TElASN1CustomTag.op_Implicit(Tag.GetField(1)).GetField(1).CheckType(6, false)
								    || !TElASN1CustomTag.op_Implicit(Tag.GetField(1)).GetField(2).CheckType(6, false))
									throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Invalid key material");
								// An unknown curve OID throws here, before FParamSet, the point or
								// D are touched.
								o.LoadParamset(TElASN1CustomTag.op_Implicit(TElASN1CustomTag.op_Implicit(Tag.GetField(1)).GetField(0)).Content);
								this.FParamSet = TElASN1CustomTag.op_Implicit(TElASN1CustomTag.op_Implicit(Tag.GetField(1)).GetField(0)).Content;
								this.FDigestParamSet = TElASN1CustomTag.op_Implicit(TElASN1CustomTag.op_Implicit(Tag.GetField(1)).GetField(1)).Content;
								this.FEncryptionParamSet = TElASN1CustomTag.op_Implicit(TElASN1CustomTag.op_Implicit(Tag.GetField(1)).GetField(2)).Content;
								// Q must be 64 bytes, or the Q setter throws before D is stored.
								this.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Q, TElASN1CustomTag.op_Implicit(Tag.GetField(2)).Content);
								// In standard format D is stored exactly as it is encoded, with no
								// byte reversal.
								this.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_D, TElASN1CustomTag.op_Implicit(Tag.GetField(3)).Content);
							}
							else
							{
								throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Invalid key material");
							}
						}
						else
						{
							throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Invalid key material");
						}
					}
					else
					{
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Invalid key material");
					}
				}
				finally
				{
					Object o_ASN1Tag = ASN1Tag;
					SBUtils.__Global.FreeAndNil(ref o_ASN1Tag);
					ASN1Tag = (TElASN1ConstrainedTag)o_ASN1Tag;
				}
			}
			else
			{
				// In the raw path Size may be zero; the buffer is then empty and the key is left
				// with no secret, since ClearSecret has already run.
				SBUtils.__Global.SetLength(ref CyrusBuf, Size);
				if (Size > 0)
				{
					SBBufferUtils.__Global.SBMove(Buffer, StartIndex, CyrusBuf, 0, Size);
					// The raw bytes are reversed before storing, which mirrors ExportSecret's raw
					// path reversing D on output.
					this.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_D, SBBufferUtils.__Global.GetReverseByteArray(CyrusBuf));
				}
			}
		}
		finally
		{
			SBUtils.__Global.ReleaseArray(ref CyrusBuf);
		}
	}

	/// <summary>
	/// Writes the public key either as a DER SEQUENCE or as 64 raw bytes. Both paths support a size
	/// query: with Size 0 the standard path returns the estimated length, and the raw path returns
	/// the exact length whenever Size is too small.
	/// </summary>
	public override void ExportPublic(ref byte[] Buffer, int StartIndex, ref int Size, SBCryptoProv.TElCPParameters Params = null)
	{
		byte[] X = null;
		byte[] Y = null;
		byte[] Cyrus2001Buf = null;
		
		try
		{
			// The flag is read from Params, and a missing Params gives the default false, which
			// selects the raw path.
			if (SBCryptoProvUtils.__Global.GetBoolParameter(Params, SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, false))
			{
				// This call is made for its side effect: it rebuilds FQ so that the length
				// estimate below counts the current point.
				this.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Q, null);
				// The estimate is the sum of the stored content lengths plus 80. For example, with
				// 64 bytes of Q and three 9-byte OIDs it gives 64 + 27 + 80 = 171.
				int Len = ((this.FParamSet == null ? 0 : this.FParamSet.Length) + (this.FQ == null ? 0 : this.FQ.Length) + (this.FDigestParamSet == null ? 0 : this.FDigestParamSet.Length) + (this.FEncryptionParamSet == null ? 0 : this.FEncryptionParamSet.Length)) + 80;
				// The estimate only gates the attempt; SaveToBuffer below does the exact check and
				// sets Size to the bytes it wrote.
				if (Len <= Size)
				{
					TElASN1ConstrainedTag ASN1Tag = new TElASN1ConstrainedTag();
					
					try
					{
						// The outer element is a SEQUENCE (tag 48) holding three children in a
						// fixed order that ImportPublic's standard path reads back.
						ASN1Tag.TagId = 48;
						TElASN1ConstrainedTag ASN1Seq = TElASN1CustomTag.op_Implicit(ASN1Tag.GetField(ASN1Tag.AddField(true)));
						ASN1Seq.TagId = 48;
						// The AlgorithmIdentifier carries the GOST R 34.10-2001 OID with empty
						// parameters.
						SBPKCS7Utils.__Global.SaveAlgorithmIdentifier(ASN1Seq, SBConstants.__Global.SB_OID_GOST_R3410_2001, SBUtils.__Global.EmptyArray(), 0, true);
						ASN1Seq = TElASN1CustomTag.op_Implicit(ASN1Tag.GetField(ASN1Tag.AddField(true)));
						ASN1Seq.TagId = 48;
						// Each parameter-set OID becomes an OBJECT IDENTIFIER (tag 6), in curve,
						// digest, encryption order.
						TElASN1SimpleTag ASN1Tag0 = TElASN1CustomTag.op_Implicit(ASN1Seq.GetField(ASN1Seq.AddField(false)));
						ASN1Tag0.TagId = 6;
						ASN1Tag0.Content = this.FParamSet;
						ASN1Tag0 = TElASN1CustomTag.op_Implicit(ASN1Seq.GetField(ASN1Seq.AddField(false)));
						ASN1Tag0.TagId = 6;
						ASN1Tag0.Content = this.FDigestParamSet;
						ASN1Tag0 = TElASN1CustomTag.op_Implicit(ASN1Seq.GetField(ASN1Seq.AddField(false)));
						ASN1Tag0.TagId = 6;
						ASN1Tag0.Content = this.FEncryptionParamSet;
						// The point is written as a 64-byte OCTET STRING (tag 4) in Q layout,
						// built again by GetKeyProp.
						ASN1Tag0 = TElASN1CustomTag.op_Implicit(ASN1Tag.GetField(ASN1Tag.AddField(false)));
						ASN1Tag0.TagId = 4;
						ASN1Tag0.Content = this.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Q, null);
						// Even though the estimate passed, the save can still fail, and that is
						// reported as the same buffer-too-small error.
						if (!ASN1Tag.SaveToBuffer(ref Buffer, ref Size))
							throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88080, "Buffer too small");
					}
					finally
					{
						Object o_ASN1Tag = ASN1Tag;
						SBUtils.__Global.FreeAndNil(ref o_ASN1Tag);
						ASN1Tag = (TElASN1ConstrainedTag)o_ASN1Tag;
					}
				}
				else
				{
					// Size 0 is a length query and returns the estimate without writing; any other
					// too-small Size throws.
					if (Size == 0)
					{
						Size = Len;
					}
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88080, "Buffer too small");
				}
			}
			else
			{
				// A key without a public part exports nothing and reports Size 0, without
				// throwing.
				if (!this.FPublicKey)
				{
					Size = 0;
					return;
				}
				// GetKeyProp returns copies of FQX and FQY, and reversing them gives the X half
				// and then the Y half of the Q layout.
				X = SBBufferUtils.__Global.GetReverseByteArray(this.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_QX, null));
				Y = SBBufferUtils.__Global.GetReverseByteArray(this.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_QY, null));
				// In the raw path a too-small Size is not an error: it is replaced by the needed
				// length and nothing is written, for example Size 10 comes back as 64.
				if ((X == null ? 0 : X.Length) + (Y == null ? 0 : Y.Length) > Size)
				{
					Size = ((X == null ? 0 : X.Length) + (Y == null ? 0 : Y.Length));
					return;
				}

				// X and Y are joined into one buffer so that a single move copies them to the
				// caller.
				SBUtils.__Global.SetLength(ref Cyrus2001Buf, (X == null ? 0 : X.Length)+(Y == null ? 0 : Y.Length));
				SBBufferUtils.__Global.SBMove(X, 0, Cyrus2001Buf, 0, X == null ? 0 : X.Length);
				SBBufferUtils.__Global.SBMove(Y, 0, Cyrus2001Buf, X == null ? 0 : X.Length, Y == null ? 0 : Y.Length);
				Size = Cyrus2001Buf == null ? 0 : Cyrus2001Buf.Length;
				// Size now equals the bytes written at StartIndex; Buffer itself is not resized
				// here.
				SBBufferUtils.__Global.SBMove(Cyrus2001Buf, 0, Buffer, StartIndex, Size);
			}
		}
		finally
		{
			SBUtils.__Global.ReleaseArray(ref X);
			SBUtils.__Global.ReleaseArray(ref Y);
			SBUtils.__Global.ReleaseArray(ref Cyrus2001Buf);
		}
	}

	/// <summary>
	/// Writes D either inside a DER SEQUENCE that also carries the algorithm, parameter sets and
	/// point, or as raw byte-reversed bytes. A key without a secret reports Size 0 in both formats.
	/// </summary>
	public override void ExportSecret(ref byte[] Buffer, int StartIndex, ref int Size, SBCryptoProv.TElCPParameters Params = null)
	{
		byte[] Cyrus2001Buf = null;
		
		try
		{
			// This check comes before the format choice, so a public-only key never produces a
			// standard-format structure here.
			if (!this.FSecretKey)
			{
				Size = 0;
				return;
			}
			if (SBCryptoProvUtils.__Global.GetBoolParameter(Params, SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, false))
			{
				// FQ is rebuilt first so that the size estimate below counts the current point.
				this.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Q, null);
				// Same estimate as ExportPublic with D's length added; for example a 32-byte D and
				// the 171 from that example gives 203.
				int Len = ((this.FParamSet == null ? 0 : this.FParamSet.Length) + (this.FD == null ? 0 : this.FD.Length) + (this.FQ == null ? 0 : this.FQ.Length) + (this.FDigestParamSet == null ? 0 : this.FDigestParamSet.Length) + (this.FEncryptionParamSet == null ? 0 : this.FEncryptionParamSet.Length)) + 80;
				if (Len <= Size)
				{
					TElASN1ConstrainedTag ASN1Tag = new TElASN1ConstrainedTag();
					
					try
					{
						ASN1Tag.TagId = 48;
						TElASN1ConstrainedTag ASN1Seq = TElASN1CustomTag.op_Implicit(ASN1Tag.GetField(ASN1Tag.AddField(true)));
						ASN1Seq.TagId = 48;
						SBPKCS7Utils.__Global.SaveAlgorithmIdentifier(ASN1Seq, SBConstants.__Global.SB_OID_GOST_R3410_2001, SBUtils.__Global.EmptyArray(), 0, true);
						ASN1Seq = TElASN1CustomTag.op_Implicit(ASN1Tag.GetField(ASN1Tag.AddField(true)));
						ASN1Seq.TagId = 48;
						TElASN1SimpleTag ASN1Tag0 = TElASN1CustomTag.op_Implicit(ASN1Seq.GetField(ASN1Seq.AddField(false)));
						ASN1Tag0.TagId = 6;
						ASN1Tag0.Content = this.FParamSet;
						ASN1Tag0 = TElASN1CustomTag.op_Implicit(ASN1Seq.GetField(ASN1Seq.AddField(false)));
						ASN1Tag0.TagId = 6;
						ASN1Tag0.Content = this.FDigestParamSet;
						ASN1Tag0 = TElASN1CustomTag.op_Implicit(ASN1Seq.GetField(ASN1Seq.AddField(false)));
						ASN1Tag0.TagId = 6;
						ASN1Tag0.Content = this.FEncryptionParamSet;
						ASN1Tag0 = TElASN1CustomTag.op_Implicit(ASN1Tag.GetField(ASN1Tag.AddField(false)));
						ASN1Tag0.TagId = 4;
						ASN1Tag0.Content = this.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Q, null);
						// D is the fourth element, stored unreversed, which matches what
						// ImportSecret's standard path expects.
						ASN1Tag0 = TElASN1CustomTag.op_Implicit(ASN1Tag.GetField(ASN1Tag.AddField(false)));
						ASN1Tag0.TagId = 4;
						ASN1Tag0.Content = this.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_D, null);
						if (!ASN1Tag.SaveToBuffer(ref Buffer, ref Size))
							throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88080, "Buffer too small");
					}
					finally
					{
						Object o_ASN1Tag = ASN1Tag;
						SBUtils.__Global.FreeAndNil(ref o_ASN1Tag);
						ASN1Tag = (TElASN1ConstrainedTag)o_ASN1Tag;
					}
				}
				else
				{
					// As in ExportPublic, Size 0 asks for the length, while a non-zero Size that
					// is too small throws.
					if (Size == 0)
					{
						Size = Len;
					}
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88080, "Buffer too small");
				}
			}
			else
			{
				// Reversing D here mirrors the reversal in ImportSecret's raw path, so a raw
				// export followed by a raw import returns the same D.
				Cyrus2001Buf = SBBufferUtils.__Global.GetReverseByteArray(this.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_D, null));
				// A too-small Size is replaced by the needed length and nothing is written.
				if ((Cyrus2001Buf == null ? 0 : Cyrus2001Buf.Length) > Size)
				{
					Size = (Cyrus2001Buf == null ? 0 : Cyrus2001Buf.Length);
					return;
				}

				Size = Cyrus2001Buf == null ? 0 : Cyrus2001Buf.Length;
				SBBufferUtils.__Global.SBMove(Cyrus2001Buf, 0, Buffer, StartIndex, Size);
			}
		}
		finally
		{
			SBUtils.__Global.ReleaseArray(ref Cyrus2001Buf);
		}
	}

	/// <summary>
	/// Makes a separate key for the same provider with its own copies of every buffer. Params is
	/// not used. The validity cache is copied too, so the clone does not need to recompute it.
	/// </summary>
	public override SBCryptoProv.TElCustomCryptoKey Clone(SBCryptoProv.TElCPParameters Params = null)
	{
		TElBuiltInGOST34102001CryptoKey Result;
		Result = new TElBuiltInGOST34102001CryptoKey(this.FCryptoProvider);
		// Copying into the fields directly bypasses SetKeyProp, so the flags and cache must be
		// copied explicitly, as they are below.
		Result.FD = SBBufferUtils.__Global.CloneArray(this.FD);
		Result.FQ = SBBufferUtils.__Global.CloneArray(this.FQ);
		Result.FQX = SBBufferUtils.__Global.CloneArray(this.FQX);
		Result.FQY = SBBufferUtils.__Global.CloneArray(this.FQY);
		Result.FSecretKey = this.FSecretKey;
		Result.FPublicKey = this.FPublicKey;
		Result.FParamSet = SBBufferUtils.__Global.CloneArray(this.FParamSet);
		// The clone's constructor had loaded the default curve; this switches it to the copied OID
		// and throws if that OID is not one of the accepted sets.
		Result.LoadParamset(Result.FParamSet);
		Result.FDigestParamSet = SBBufferUtils.__Global.CloneArray(this.FDigestParamSet);
		Result.FEncryptionParamSet = SBBufferUtils.__Global.CloneArray(this.FEncryptionParamSet);
		// The cache is copied after LoadParamset, because LoadParamset clears it on the clone.
		Result.FKeyValidityIsCached = this.FKeyValidityIsCached;
		Result.FCachedKeyValidity = this.FCachedKeyValidity;
		return Result;
	}

	/// <summary>
	/// Clones the key and then drops D from the clone; the source key is not changed.
	/// </summary>
	public override SBCryptoProv.TElCustomCryptoKey ClonePublic(SBCryptoProv.TElCPParameters Params = null)
	{
		TElBuiltInGOST34102001CryptoKey Result;
		SBCryptoProv.TElCustomCryptoKey r = this.Clone(Params);
		Result = r as TElBuiltInGOST34102001CryptoKey;
		// ClearSecret clears only D and the secret flag, so the clone keeps the point and all
		// three parameter sets.
		Result.ClearSecret();
		return r;
	}

	/// <summary>
	/// Delegates to Reset, which clears D as well as the point and restores the default parameter
	/// sets.
	/// </summary>
	public override void ClearPublic()
	{
		this.Reset();
	}

	/// <summary>
	/// Drops only the secret scalar; QX, QY and the parameter sets stay as they were.
	/// </summary>
	public override void ClearSecret()
	{
		// An empty array rather than null, which GetIsValid's length check and the Equals
		// comparisons treat as length zero.
		this.FD = (byte[])SBUtils.__Global.EmptyArray();
		this.FSecretKey = false;
		this.FKeyValidityIsCached = false;
		this.FCachedKeyValidity = false;
	}

	/// <summary>
	/// Keys of different algorithms are never equal. Otherwise D (unless PublicOnly is set), QX and
	/// QY must match byte for byte with equal lengths, and so must all three parameter-set OIDs.
	/// Params is not consulted.
	/// </summary>
	public override bool Equals(SBCryptoProv.TElCustomCryptoKey Source, bool PublicOnly, SBCryptoProv.TElCPParameters Params = null)
	{
		byte[] pbCompareBuf = default(byte[]);
		
		bool Result;
		
		try
		{
			Result = false;
			if (this.Algorithm != Source.Algorithm)
				return Result;
			Result = true;
			// D is fetched even when PublicOnly is set; in that case it is simply not compared.
			pbCompareBuf = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_D, null);
			if (!PublicOnly)
			{
				if (Result && ((this.FD == null ? 0 : this.FD.Length) == (pbCompareBuf == null ? 0 : pbCompareBuf.Length)))
				{
					Result = SBBufferUtils.__Global.CompareMem(this.FD, 0, pbCompareBuf, 0, this.FD == null ? 0 : this.FD.Length);
				}
				else
					Result = false;
			}
			// Each later comparison also requires Result to be true already, so the first mismatch
			// decides the outcome.
			pbCompareBuf = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_QX, null);
			if (Result && ((this.FQX == null ? 0 : this.FQX.Length) == (pbCompareBuf == null ? 0 : pbCompareBuf.Length)))
			{
				Result = SBBufferUtils.__Global.CompareMem(this.FQX, 0, pbCompareBuf, 0, this.FQX == null ? 0 : this.FQX.Length);
			}
			else
				Result = false;
			pbCompareBuf = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_QY, null);
			if (Result && ((this.FQY == null ? 0 : this.FQY.Length) == (pbCompareBuf == null ? 0 : pbCompareBuf.Length)))
			{
				Result = SBBufferUtils.__Global.CompareMem(this.FQY, 0, pbCompareBuf, 0, this.FQY == null ? 0 : this.FQY.Length);
			}
			else
				Result = false;

			// The parameter sets are compared by content through the source's key properties, so
			// Source can be any key that reports these properties.
			pbCompareBuf = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_PARAMSET, null);
			Result = Result && SBBufferUtils.__Global.CompareContent(pbCompareBuf, this.FParamSet);

			pbCompareBuf = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET, null);
			Result = Result && SBBufferUtils.__Global.CompareContent(pbCompareBuf, this.FDigestParamSet);

			pbCompareBuf = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET, null);
			Result = Result && SBBufferUtils.__Global.CompareContent(pbCompareBuf, this.FEncryptionParamSet);
		}
		finally
		{
			SBUtils.__Global.ReleaseArray(ref pbCompareBuf);
		}
		return Result;
	}

	/// <summary>
	/// Same checks as Equals with PublicOnly set: the algorithm, QX, QY and the three parameter-set
	/// OIDs; D is never compared and Params is not used.
	/// </summary>
	public override bool Matches(SBCryptoProv.TElCustomCryptoKey Source, SBCryptoProv.TElCPParameters Params = null)
	{
		byte[] pbCompareBuf = default(byte[]);
		
		bool Result;
		
		try
		{
			Result = false;
			if (this.Algorithm != Source.Algorithm)
				return Result;
			Result = true;
			// A length mismatch, including one empty side, makes the result false before any bytes
			// are compared.
			pbCompareBuf = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_QX, null);
			if (Result && ((this.FQX == null ? 0 : this.FQX.Length) == (pbCompareBuf == null ? 0 : pbCompareBuf.Length)))
			{
				Result = SBBufferUtils.__Global.CompareMem(this.FQX, 0, pbCompareBuf, 0, this.FQX == null ? 0 : this.FQX.Length);
			}
			else
				Result = false;
			pbCompareBuf = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_QY, null);
			if (Result && ((this.FQY == null ? 0 : this.FQY.Length) == (pbCompareBuf == null ? 0 : pbCompareBuf.Length)))
			{
				Result = SBBufferUtils.__Global.CompareMem(this.FQY, 0, pbCompareBuf, 0, this.FQY == null ? 0 : this.FQY.Length);
			}
			else
				Result = false;

			// The parameter OIDs are compared only after the point has matched.
			pbCompareBuf = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_PARAMSET, null);
			Result = Result && SBBufferUtils.__Global.CompareContent(pbCompareBuf, this.FParamSet);

			pbCompareBuf = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET, null);
			Result = Result && SBBufferUtils.__Global.CompareContent(pbCompareBuf, this.FDigestParamSet);

			pbCompareBuf = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET, null);
			Result = Result && SBBufferUtils.__Global.CompareContent(pbCompareBuf, this.FEncryptionParamSet);
		}
		finally
		{
			SBUtils.__Global.ReleaseArray(ref pbCompareBuf);
		}
		return Result;
	}

	/// <summary>
	/// Returns a copy of the requested property, or a value computed from the domain parameters;
	/// any PropID not handled here goes to the base class. Most missing values come back as null
	/// rather than Default.
	/// </summary>
	public override byte[] GetKeyProp(byte[] PropID, byte[] Default = null)
	{
		byte[] CyrusBuf = null;
		byte[] CyrusBuf2 = null;
		
		SBUtils.__Global.SetLength(ref CyrusBuf, 0);
		SBUtils.__Global.SetLength(ref CyrusBuf2, 0);
		
		byte[] Result = null;
		// EC_CURVE is the only property here that falls back to Default, and only when FParamSet
		// is empty.
		if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE))
		{
			if (this.FParamSet == null ? false : this.FParamSet.Length > 0)
			{
				Result = SBBufferUtils.__Global.CloneArray(this.FParamSet);
			}
			else
			{
				Result = Default;
			}
		}
		else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT))
		{
			Result = SBCryptoProvUtils.__Global.GetBufferFromInteger(this.FDomainParameters.Curve);
		}
		else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD))
		{
			// Only a Field value equal to 24832 maps to the custom-field OID; any other value
			// returns null.
			if (this.FDomainParameters.Field == 24832)
			{
				Result = (byte[])SBConstants.__Global.SB_OID_FLD_CUSTOM;
			}
		}
		else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_INT))
		{
			Result = SBCryptoProvUtils.__Global.GetBufferFromInteger(this.FDomainParameters.Field);
		}
		else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_BITS))
		{
			Result = SBCryptoProvUtils.__Global.GetBufferFromInteger(this.FDomainParameters.FieldBits);
		}
		else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_SUBGROUP_BITS))
		{
			Result = SBCryptoProvUtils.__Global.GetBufferFromInteger(this.FDomainParameters.SubgroupBits);
		}
		else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_QX))
		{
			Result = SBBufferUtils.__Global.CloneArray(this.FQX);
		}
		else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_QY))
		{
			Result = SBBufferUtils.__Global.CloneArray(this.FQY);
		}
		else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_Q))
		{
			// FQ is rebuilt on every call from reversed X followed by reversed Y; for 32-byte
			// coordinates that gives 64 bytes, the same layout the Q setter accepts.
			SBUtils.__Global.SetLength(ref this.FQ, (this.FQX == null ? 0 : this.FQX.Length)+(this.FQY == null ? 0 : this.FQY.Length));
			CyrusBuf = SBBufferUtils.__Global.GetReverseByteArray(this.FQX);
			CyrusBuf2 = SBBufferUtils.__Global.GetReverseByteArray(this.FQY);
			SBBufferUtils.__Global.SBMove(CyrusBuf, 0, this.FQ, 0, CyrusBuf == null ? 0 : CyrusBuf.Length);
			SBBufferUtils.__Global.SBMove(CyrusBuf2, 0, this.FQ, CyrusBuf == null ? 0 : CyrusBuf.Length, CyrusBuf2 == null ? 0 : CyrusBuf2.Length);
			Result = SBBufferUtils.__Global.CloneArray(this.FQ);
		}
		else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_D))
		{
			Result = SBBufferUtils.__Global.CloneArray(this.FD);
		}
		else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_P))
		{
			// The curve constants P, A, B, N, X and Y return null when empty, and Default is
			// ignored for them.
			if (this.FDomainParameters.P == null ? false : this.FDomainParameters.P.Length > 0)
			{
				Result = SBBufferUtils.__Global.CloneArray(this.FDomainParameters.P);
			}
		}
		else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_A))
		{
			if (this.FDomainParameters.A == null ? false : this.FDomainParameters.A.Length > 0)
			{
				Result = SBBufferUtils.__Global.CloneArray(this.FDomainParameters.A);
			}
		}
		else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_B))
		{
			if (this.FDomainParameters.B == null ? false : this.FDomainParameters.B.Length > 0)
			{
				Result = SBBufferUtils.__Global.CloneArray(this.FDomainParameters.B);
			}
		}
		else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_N))
		{
			if (this.FDomainParameters.N == null ? false : this.FDomainParameters.N.Length > 0)
			{
				Result = SBBufferUtils.__Global.CloneArray(this.FDomainParameters.N);
			}
		}
		else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_X))
		{
			if (this.FDomainParameters.X == null ? false : this.FDomainParameters.X.Length > 0)
			{
				Result = SBBufferUtils.__Global.CloneArray(this.FDomainParameters.X);
			}
		}
		else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_Y))
		{
			if (this.FDomainParameters.Y == null ? false : this.FDomainParameters.Y.Length > 0)
			{
				Result = SBBufferUtils.__Global.CloneArray(this.FDomainParameters.Y);
			}
		}
		else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_PARAMSET))
		{
			Result = SBBufferUtils.__Global.CloneArray(this.FParamSet);
		}
		else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET))
		{
			Result = SBBufferUtils.__Global.CloneArray(this.FDigestParamSet);
		}
		else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET))
		{
			Result = SBBufferUtils.__Global.CloneArray(this.FEncryptionParamSet);
		}
		else
			Result = base.GetKeyProp(PropID, Default);
		SBUtils.__Global.ReleaseArray(ref CyrusBuf);
		SBUtils.__Global.ReleaseArray(ref CyrusBuf2);
		return Result;
	}

	/// <summary>
	/// Stores one property and clears the validity cache first, even for PropIDs that are passed to
	/// the base class. Curve changes go through LoadParamset, and a whole point goes through the Q
	/// branch, which splits and reverses it.
	/// </summary>
	public override void SetKeyProp(byte[] PropID, byte[] Value)
	{
		TElBuiltInGOST34102001CryptoKey o = this;
		
		// The cache is cleared before any branch runs, so even a call that later throws leaves
		// validity to be recomputed.
		this.FKeyValidityIsCached = false;
		this.FCachedKeyValidity = false;
		// EC_CURVE and GOST_R3410_PARAMSET both set the curve OID in the same way.
		if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE))
		{
			this.FParamSet = SBBufferUtils.__Global.CloneArray(Value);
			o.LoadParamset(this.FParamSet);
		}
		else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_QX))
		{
			// The public flag is set only once both coordinates are non-empty, so X and Y can be
			// set in either order.
			this.FQX = SBBufferUtils.__Global.CloneArray(Value);
			if (this.FQY == null ? false : this.FQY.Length > 0)
			{
				this.FPublicKey = true;
			}
		}
		else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_QY))
		{
			this.FQY = SBBufferUtils.__Global.CloneArray(Value);
			if (this.FQX == null ? false : this.FQX.Length > 0)
			{
				this.FPublicKey = true;
			}
		}
		else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_Q))
		{
			// Q must be exactly 64 bytes; for example a 65-byte point with a prefix byte throws.
			if ((Value == null ? 0 : Value.Length) != 64)
				throw new SBCryptoProv.EElCryptoKeyError(88077, "Invalid property value");
			SBUtils.__Global.SetLength(ref this.FQ, Value == null ? 0 : Value.Length);
			// The value is split in half: bytes 0 to 31 become X and bytes 32 to 63 become Y.
			SBUtils.__Global.SetLength(ref this.FQX, (Value == null ? 0 : Value.Length) >> 1);
			SBUtils.__Global.SetLength(ref this.FQY, (Value == null ? 0 : Value.Length) >> 1);
			SBBufferUtils.__Global.SBMove(Value, 0, this.FQ, 0, Value == null ? 0 : Value.Length);
			SBBufferUtils.__Global.SBMove(Value, 0, this.FQX, 0, this.FQX == null ? 0 : this.FQX.Length);
			SBBufferUtils.__Global.SBMove(Value, this.FQX == null ? 0 : this.FQX.Length, this.FQY, 0, this.FQY == null ? 0 : this.FQY.Length);
			// Each half is reversed into the stored order, which GetKeyProp(EC_Q) undoes when it
			// rebuilds FQ.
			this.FQX = SBBufferUtils.__Global.GetReverseByteArray(this.FQX);
			this.FQY = SBBufferUtils.__Global.GetReverseByteArray(this.FQY);
			this.FPublicKey = true;
		}
		else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_D))
		{
			// D is stored as a copy and the secret flag is set without any check on its length.
			this.FD = SBBufferUtils.__Global.CloneArray(Value);
			this.FSecretKey = true;
		}
		else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_PARAMSET))
		{
			// The value is stored before LoadParamset checks it, so LoadParamset still decides
			// whether the curve is accepted.
			this.FParamSet = SBBufferUtils.__Global.CloneArray(Value);
			o.LoadParamset(this.FParamSet);
		}
		else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET))
		{
			this.FDigestParamSet = SBBufferUtils.__Global.CloneArray(Value);
		}
		else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET))
		{
			this.FEncryptionParamSet = SBBufferUtils.__Global.CloneArray(Value);
		}
		else
			base.SetKeyProp(PropID, Value);
	}

	/// <summary>
	/// Class that contains metacodes for a class (non-abstract and non-interface)
	/// deriving from <see cref="TElCustomCryptoKey"/>
	/// </summary>
	public new class MetaClass : TElBuiltInCryptoKey.MetaClass
	{
		/// <summary>
		/// A single shared instance, which GetMetaClass returns for every key of this type.
		/// </summary>
		public static readonly MetaClass Instance = new MetaClass();
		
		
		protected internal MetaClass() : base()
		{
			;
		}
		
		public override Type ActualType() { return typeof(SBCryptoProvBuiltInPKI.TElBuiltInGOST34102001CryptoKey); }
		
		/// <summary>
		/// Creates a fresh key for the given provider; the constructor sets the default curve and
		/// parameter sets.
		/// </summary>
		public override Object @new(TElCustomCryptoProvider CryptoProvider) { return new SBCryptoProvBuiltInPKI.TElBuiltInGOST34102001CryptoKey(CryptoProvider); }
		
	}
	
	/// <summary>
	/// Returns the shared metaclass so that callers can create keys of this type without naming the
	/// class.
	/// </summary>
	public override TElCustomCryptoKey.MetaClass GetMetaClass()
	{
		return TElBuiltInGOST34102001CryptoKey.MetaClass.Instance;
	}
}

} // namespace
