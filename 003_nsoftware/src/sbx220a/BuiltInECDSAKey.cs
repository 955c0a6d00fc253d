/*
 * Holds one elliptic-curve key pair for the built-in provider. The curve description lives in
 * FDomainParams, the public point is held as separate coordinates FQX and FQY plus an encoded copy
 * in FQ, and the secret scalar is held in FD. Callers fill the key by Generate, by ImportPublic or
 * ImportSecret, or one property at a time through SetKeyProp. They read it back through
 * ExportPublic, ExportSecret or GetKeyProp. The import and export paths route through SetKeyProp
 * and GetKeyProp themselves, so property handling is where point encodings are parsed and built.
 * FPublicLoaded and FSecretLoaded record which halves are present, and the state-changing methods
 * clear the memoized validity result. Helper encoders are called twice: once with size zero to
 * learn the length, then again into a buffer of that length.
 */
using System;

namespace sbx220a
{
	internal sealed class BuiltInECDSAKey : SBCryptoProvBuiltIn.TElBuiltInCryptoKey
	{
		/// <summary>
		/// Set once a public point is present. GetKeyProp returns Q, QX and QY only while this is
		/// true, and ExportPublic writes nothing while it is false.
		/// </summary>
		internal bool FPublicLoaded;

		/// <summary>
		/// Set once a secret scalar is present. ExportSecret writes nothing and GetKeyProp
		/// withholds D while this is false.
		/// </summary>
		internal bool FSecretLoaded;

		/// <summary>
		/// X coordinate of the public point as bytes. It stays empty when no public key is loaded,
		/// and also when a raw-format Q is held only in FQ.
		/// </summary>
		internal byte[] FQX;

		/// <summary>
		/// Y coordinate of the public point. Setting QX or QY recomputes FPublicLoaded from both
		/// coordinates, so the key counts as public only once both are non-empty, in either order.
		/// </summary>
		internal byte[] FQY;

		/// <summary>
		/// Encoded public point, either as last passed to SetKeyProp for Q or as last built by
		/// GetKeyProp. In raw point format it is the only copy of the point. Setting QX or QY
		/// empties it, so a stale encoding is not returned.
		/// </summary>
		internal byte[] FQ;

		/// <summary>
		/// Secret scalar bytes. FSecretLoaded follows whether this is non-empty whenever D is set
		/// as a property.
		/// </summary>
		internal byte[] FD;

		/// <summary>
		/// Curve description read by every operation. It is created in the constructor, cleared by
		/// Reset and freed in Destroy.
		/// </summary>
		internal SBECCommon.TElECDomainParameters FDomainParams;

		/// <summary>
		/// Point encoding flags passed to PointToBuffer. Setting Q through SetKeyProp derives them
		/// from the point's leading format byte.
		/// </summary>
		internal bool FCompressPoints;

		internal bool FHybridPoints;

		/// <summary>
		/// Selects which curve form CreateAlgorithmIdentifier emits: implicit, explicitly
		/// specified, or referenced by CurveOID when both flags are false. LoadAlgorithmIdentifier
		/// sets at most one of the two.
		/// </summary>
		internal bool FImplicitCurve;

		internal bool FSpecifiedCurve;

		/// <summary>
		/// When true, Q is stored verbatim in FQ without being split into coordinates, and
		/// GetIsValid skips the coordinate checks.
		/// </summary>
		internal bool FRawPointFormat;

		/// <summary>
		/// Adds the full ValidateKey check to GetIsValid on top of the presence checks.
		/// </summary>
		internal bool FStrictValidation;

		internal int FHashAlgorithm;

		/// <summary>
		/// Memo for GetIsValid. FValidityResult means something only while FValidityCached is true,
		/// and state changes reset both.
		/// </summary>
		internal bool FValidityCached;

		internal bool FValidityResult;

		/// <summary>
		/// GetIsPublic, GetIsSecret, GetIsValid and Generate all gate on this check. A key with
		/// loaded material therefore still reports not public and not secret if the parameter check
		/// fails.
		/// </summary>
		internal bool CheckDomainParameters() => FDomainParams.Check();

		/// <summary>
		/// The domain check is re-run on each call; only GetIsValid memoizes.
		/// </summary>
		protected internal override bool GetIsPublic()
		{
			return FPublicLoaded && CheckDomainParameters();
		}

		protected internal override bool GetIsSecret()
		{
			return FSecretLoaded && CheckDomainParameters();
		}

		protected internal override bool GetIsExportable() => true;

		protected internal override bool GetIsPersistent() => false;

		/// <summary>
		/// Returns the memoized verdict when there is one. Otherwise the domain check must pass
		/// first. Then each loaded half must have non-empty material: both coordinates for the
		/// public half (unless raw format) and D for the secret half. With strict validation, the
		/// domain, D, QX and QY finally go to ValidateKey. Example: a key with FPublicLoaded true
		/// but FQY empty gives false, and that false is cached until the next change.
		/// </summary>
		protected internal override bool GetIsValid()
		{
			bool result;
			if (FValidityCached)
			{
				result = FValidityResult;
			}
			else
			{
				result = CheckDomainParameters();
				if (result)
				{
					// Raw-format keys keep Q only in FQ, so coordinates are not required here.
					if (FPublicLoaded && !FRawPointFormat)
					{
						result = result && FQX != null && FQX.Length > 0;
						result = result && FQY != null && FQY.Length > 0;
					}
					if (FSecretLoaded)
					{
						result = result && FD != null && FD.Length > 0;
					}
					// ValidateKey receives FD even when only the public half is loaded. It is
					// skipped in raw format because the coordinates may be absent.
					if (result && FStrictValidation && !FRawPointFormat)
					{
						result = SBECCommon.__Global.ValidateKey(FDomainParams, FD, FQX, FQY);
					}
				}
				// Because the result is cached here, every setter must clear FValidityCached.
				// Otherwise a verdict computed before a change would be returned after it.
				FValidityResult = result;
				FValidityCached = true;
			}
			return result;
		}

		protected internal override int GetAlgorithm() => 29701;

		/// <summary>
		/// Keys of this class are not held in any key container, so callers always get null.
		/// </summary>
		protected internal override SBCryptoProv.TElCustomCryptoKeyContainer GetKeyContainer() => null;

		/// <summary>
		/// The reported key size is the bit length of the subgroup order taken from the domain
		/// parameters, not the field size.
		/// </summary>
		protected internal override int GetBits() => FDomainParams.SubgroupBits;

		/// <summary>
		/// Builds a new identifier object from the current state. The caller owns it and must free
		/// it, as EstimateAlgorithmIdentifierSize and SaveAlgorithmIdentifier do. Field parameters
		/// are copied according to the field type, and any other field type aborts with invalid key
		/// material.
		/// </summary>
		protected internal SBAlgorithmIdentifier.TElECAlgorithmIdentifier CreateAlgorithmIdentifier()
		{
			SBAlgorithmIdentifier.TElECAlgorithmIdentifier algId = new SBAlgorithmIdentifier.TElECAlgorithmIdentifier();
			algId.CompressPoints = FCompressPoints;
			algId.HybridPoints = FHybridPoints;
			algId.FieldType = FDomainParams.FieldType;
			// 24577 is the code SetKeyProp stores for the prime-field type OID, so only P is
			// needed. 24578, the binary-field code, needs the degree M and the reduction terms K1
			// to K4 instead.
			if (algId.FieldType == 24577)
			{
				algId.P = FDomainParams.P;
			}
			else if (algId.FieldType == 24578)
			{
				algId.M = FDomainParams.M;
				algId.K1 = FDomainParams.K1;
				algId.K2 = FDomainParams.K2;
				algId.K3 = FDomainParams.K3;
				algId.K4 = FDomainParams.K4;
			}
			else
			{
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Invalid key material");
			}
			algId.Curve = FDomainParams.CurveOID;
			// The base point is encoded through GetKeyProp with the current compress and hybrid
			// flags. It comes back as an empty array when the base coordinates are missing.
			byte[] basePoint = GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_BP, SBUtils.__Global.EmptyArray());
			algId.Base = basePoint;
			algId.X = FDomainParams.X;
			algId.Y = FDomainParams.Y;
			algId.A = FDomainParams.A;
			algId.B = FDomainParams.B;
			algId.N = FDomainParams.N;
			algId.H = FDomainParams.H;
			algId.Seed = FDomainParams.Seed;
			// ImplicitCurve takes precedence over SpecifiedCurve. With neither set, the identifier
			// refers to the curve only through the OID assigned above.
			if (FImplicitCurve)
			{
				algId.ImplicitCurve = true;
				algId.SpecifiedCurve = false;
			}
			else if (FSpecifiedCurve)
			{
				algId.SpecifiedCurve = true;
				algId.ImplicitCurve = false;
			}
			else
			{
				algId.ImplicitCurve = false;
				algId.SpecifiedCurve = false;
			}
			algId.HashAlgorithm = FHashAlgorithm;
			return algId;
		}

		/// <summary>
		/// Applies a parsed identifier to this key, the reverse of CreateAlgorithmIdentifier. The
		/// curve-form flags and validity cache are reset and the hash algorithm is always taken. An
		/// implicit curve takes nothing more. A specified curve copies the point flags, field
		/// parameters, order, cofactor, coefficients, base point and seed. Any other identifier
		/// sets only the curve OID.
		/// </summary>
		protected internal void LoadAlgorithmIdentifier(SBAlgorithmIdentifier.TElECAlgorithmIdentifier algId)
		{
			FImplicitCurve = false;
			FSpecifiedCurve = false;
			FHashAlgorithm = algId.HashAlgorithm;
			FValidityCached = false;
			FValidityResult = false;
			if (algId.ImplicitCurve)
			{
				FImplicitCurve = true;
				return;
			}
			if (algId.SpecifiedCurve)
			{
				FSpecifiedCurve = true;
				FCompressPoints = algId.CompressPoints;
				FHybridPoints = algId.HybridPoints;
				FDomainParams.FieldType = algId.FieldType;
				if (algId.FieldType == 24577)
				{
					FDomainParams.P = algId.P;
				}
				else if (algId.FieldType == 24578)
				{
					FDomainParams.M = algId.M;
					FDomainParams.K1 = algId.K1;
					FDomainParams.K2 = algId.K2;
					FDomainParams.K3 = algId.K3;
					FDomainParams.K4 = algId.K4;
				}
				else
				{
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Invalid key material");
				}
				FDomainParams.N = algId.N;
				FDomainParams.H = algId.H;
				FDomainParams.A = algId.A;
				FDomainParams.B = algId.B;
				// The base point goes through SetKeyProp, where BufferToPoint decodes it against
				// FDomainParams. The field type and field parameters must therefore be assigned
				// before this line, as they are above.
				SetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_BP, algId.Base);
				FDomainParams.Seed = algId.Seed;
			}
			else
			{
				FDomainParams.CurveOID = algId.Curve;
			}
		}

		/// <summary>
		/// Builds a temporary identifier only to ask for its encoded size. The finally block frees
		/// it even if sizing throws. Both export methods use this to answer size queries.
		/// </summary>
		protected internal int EstimateAlgorithmIdentifierSize()
		{
			SBAlgorithmIdentifier.TElECAlgorithmIdentifier algId = CreateAlgorithmIdentifier();
			try
			{
				return algId.EstimateOutputSize();
			}
			finally
			{
				object obj = algId;
				SBUtils.__Global.FreeAndNil(ref obj);
			}
		}

		/// <summary>
		/// Two-pass encoding. The first SaveToBuffer call, with a null buffer and size zero,
		/// reports the needed length. The buffer is then grown and the second call writes into it.
		/// The final SetLength trims the buffer to the size actually written.
		/// </summary>
		protected internal byte[] SaveAlgorithmIdentifier()
		{
			SBAlgorithmIdentifier.TElECAlgorithmIdentifier algId = CreateAlgorithmIdentifier();
			byte[] buffer = null;
			try
			{
				int size = 0;
				algId.SaveToBuffer(ref buffer, ref size);
				SBUtils.__Global.SetLength(ref buffer, size);
				algId.SaveToBuffer(ref buffer, ref size);
				SBUtils.__Global.SetLength(ref buffer, size);
			}
			finally
			{
				object obj = algId;
				SBUtils.__Global.FreeAndNil(ref obj);
			}
			return buffer;
		}

		/// <summary>
		/// The domain object must exist before Reset runs, because Reset calls FDomainParams.Reset.
		/// </summary>
		public BuiltInECDSAKey(SBCryptoProv.TElCustomCryptoProvider provider) : base(provider)
		{
			FDomainParams = new SBECCommon.TElECDomainParameters();
			Reset();
		}

		/// <summary>
		/// Frees the domain parameters and releases the key arrays before the base cleanup. The key
		/// is not usable afterwards.
		/// </summary>
		public override void Destroy()
		{
			object obj = FDomainParams;
			SBUtils.__Global.FreeAndNil(ref obj);
			FDomainParams = (SBECCommon.TElECDomainParameters)obj;
			SBUtils.__Global.ReleaseArray(ref FQX);
			SBUtils.__Global.ReleaseArray(ref FQY);
			SBUtils.__Global.ReleaseArray(ref FQ);
			SBUtils.__Global.ReleaseArray(ref FD);
			base.Destroy();
		}

		/// <summary>
		/// Returns the key to empty: neither half loaded, domain cleared, arrays emptied, and the
		/// curve-form and raw-format flags off. FCompressPoints, FHybridPoints, FStrictValidation
		/// and FHashAlgorithm keep their values.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			FPublicLoaded = false;
			FSecretLoaded = false;
			FDomainParams.Reset();
			SBUtils.__Global.SetLength(ref FD, 0);
			SBUtils.__Global.SetLength(ref FQX, 0);
			SBUtils.__Global.SetLength(ref FQY, 0);
			SBUtils.__Global.SetLength(ref FQ, 0);
			FImplicitCurve = false;
			FSpecifiedCurve = false;
			FRawPointFormat = false;
			FValidityCached = false;
			FValidityResult = false;
		}

		/// <summary>
		/// Every entry in parameters is applied as a key property first, so the curve is chosen
		/// through parameters; bits is not read in this method. Generate then drops both load
		/// flags, requires the domain check to pass, and picks platform or built-in generation. It
		/// calls the generator twice, once to size and once to produce, and marks both halves
		/// loaded only after success.
		/// </summary>
		public override void Generate(int bits, SBCryptoProv.TElCPParameters parameters = null, SBTypes.TSBProgressFunc progressFunc = null, object data = null)
		{
			int qxSize = 0;
			int qySize = 0;
			if (parameters != null)
			{
				for (int i = 0; i < parameters.Count; i++)
				{
					SetKeyProp(parameters.get_OIDs(i), parameters[i]);
				}
			}
			// The load flags are dropped before the domain check, so a failed generation leaves
			// the key reporting neither half.
			FPublicLoaded = false;
			FSecretLoaded = false;
			FValidityCached = false;
			FValidityResult = false;
			if (!CheckDomainParameters())
			{
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88077, "Invalid elliptic curve domain parameters");
			}
			bool useExternal;
			// Platform generation applies only under the built-in provider, when its options
			// request it and either the platform supports it or fallback is disabled. Example:
			// with UsePlatformKeyGeneration true and no platform support,
			// RollbackToBuiltInKeyGeneration true picks the built-in path. The same setup with it
			// false still attempts the platform call.
			if (FCryptoProvider is SBCryptoProvBuiltIn.TElBuiltInCryptoProvider)
			{
				SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions options = (FCryptoProvider as SBCryptoProvBuiltIn.TElBuiltInCryptoProvider).Options as SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions;
				useExternal = options.UsePlatformKeyGeneration && (SBECDSA.__Global.ExternalGenerationSupported() || !options.RollbackToBuiltInKeyGeneration);
			}
			else useExternal = false;
			// The first call starts with all sizes at zero and reports the lengths needed for D,
			// QX and QY. Its return value is ignored.
			int dSize = 0;
			if (useExternal)
			{
				SBECDSA.__Global.ExternalGenerateEx(FDomainParams.A, FDomainParams.B, FDomainParams.X, FDomainParams.Y, FDomainParams.N, FDomainParams.P, FDomainParams.Curve, FDomainParams.CurveOID, FDomainParams.FieldType, FDomainParams.Field, ref FD, ref dSize, ref FQX, ref qxSize, ref FQY, ref qySize);
			}
			else
			{
				SBECDSA.__Global.GenerateEx(FDomainParams.A, FDomainParams.B, FDomainParams.X, FDomainParams.Y, FDomainParams.N, FDomainParams.P, FDomainParams.FieldType, FDomainParams.Field, ref FD, ref dSize, ref FQX, ref qxSize, ref FQY, ref qySize);
			}
			// The arrays are sized to the reported lengths so the second call can fill them.
			SBUtils.__Global.SetLength(ref FD, dSize);
			SBUtils.__Global.SetLength(ref FQX, qxSize);
			SBUtils.__Global.SetLength(ref FQY, qySize);
			bool generated;
			if (useExternal)
			{
				generated = SBECDSA.__Global.ExternalGenerateEx(FDomainParams.A, FDomainParams.B, FDomainParams.X, FDomainParams.Y, FDomainParams.N, FDomainParams.P, FDomainParams.Curve, FDomainParams.CurveOID, FDomainParams.FieldType, FDomainParams.Field, ref FD, ref dSize, ref FQX, ref qxSize, ref FQY, ref qySize);
			}
			else
			{
				generated = SBECDSA.__Global.GenerateEx(FDomainParams.A, FDomainParams.B, FDomainParams.X, FDomainParams.Y, FDomainParams.N, FDomainParams.P, FDomainParams.FieldType, FDomainParams.Field, ref FD, ref dSize, ref FQX, ref qxSize, ref FQY, ref qySize);
			}
			if (!generated)
			{
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88095, "Key generation failed");
			}
			// The arrays are trimmed to the lengths actually produced. FQ is emptied so GetKeyProp
			// encodes Q afresh from the new coordinates.
			SBUtils.__Global.SetLength(ref FD, dSize);
			SBUtils.__Global.SetLength(ref FQX, qxSize);
			SBUtils.__Global.SetLength(ref FQY, qySize);
			SBUtils.__Global.SetLength(ref FQ, 0);
			FPublicLoaded = true;
			FSecretLoaded = true;
		}

		/// <summary>
		/// Parameters are applied before anything else, so curve settings needed to decode the
		/// point are already in place; then the old public half is cleared. With the
		/// standard-format flag, the input must be a SEQUENCE of an algorithm identifier and an
		/// OCTET STRING holding the point. The identifier updates the curve and the point is set
		/// through SetKeyProp. Otherwise the whole input slice is taken as an encoded point.
		/// </summary>
		public override void ImportPublic(byte[] buffer, int startIndex, int count, SBCryptoProv.TElCPParameters parameters = null)
		{
			byte[] point = null;
			try
			{
				if (parameters != null)
				{
					for (int i = 0; i < parameters.Count; i++)
					{
						SetKeyProp(parameters.get_OIDs(i), parameters[i]);
					}
				}
				ClearPublic();
				if (SBCryptoProvUtils.__Global.GetBoolParameter(parameters, (byte[])SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, false))
				{
					SBASN1Tree.TElASN1ConstrainedTag tag = new SBASN1Tree.TElASN1ConstrainedTag();
					try
					{
						if (!tag.LoadFromBuffer(buffer, startIndex, count))
						{
							throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Invalid key material");
						}
						// The input must be exactly one top-level SEQUENCE of two elements: a
						// SEQUENCE followed by an OCTET STRING. Any other shape is invalid key
						// material.
						if (tag.Count != 1
							|| !tag.GetField(0).CheckType(48, true)
							|| ((SBASN1Tree.TElASN1ConstrainedTag)tag.GetField(0)).Count != 2
							|| !((SBASN1Tree.TElASN1ConstrainedTag)tag.GetField(0)).GetField(0).CheckType(48, true)
							|| !((SBASN1Tree.TElASN1ConstrainedTag)tag.GetField(0)).GetField(1).CheckType(4, false))
						{
							throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Invalid key material");
						}
						SBASN1Tree.TElASN1ConstrainedTag keyTag = (SBASN1Tree.TElASN1ConstrainedTag)tag.GetField(0);
						point = ((SBASN1Tree.TElASN1SimpleTag)keyTag.GetField(1)).Content;
						// The identifier is loaded before the point is set, so the point is
						// decoded against the curve it describes.
						SBAlgorithmIdentifier.TElECAlgorithmIdentifier algId = new SBAlgorithmIdentifier.TElECAlgorithmIdentifier();
						try
						{
							algId.LoadFromTag((SBASN1Tree.TElASN1ConstrainedTag)keyTag.GetField(0));
							LoadAlgorithmIdentifier(algId);
						}
						finally
						{
							object obj = algId;
							SBUtils.__Global.FreeAndNil(ref obj);
						}
					}
					finally
					{
						object obj = tag;
						SBUtils.__Global.FreeAndNil(ref obj);
					}
					// Setting Q decodes the point into FQX and FQY, sets FPublicLoaded, caches the
					// encoding in FQ and derives the compression flags.
					SetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_Q, point);
				}
				else
				{
					// Plain form: the slice is copied into a local array of exactly count bytes.
					SBUtils.__Global.SetLength(ref point, count);
					SBBufferUtils.__Global.SBMove(buffer, startIndex, point, 0, count);
					SetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_Q, point);
				}
			}
			finally
			{
				// SetKeyProp keeps its own copy of the point in FQ, so releasing the local array
				// on every path does not affect the stored key.
				SBUtils.__Global.ReleaseArray(ref point);
			}
		}

		/// <summary>
		/// Peels up to three layers. First comes an optional standard-format wrapper, a SEQUENCE of
		/// an algorithm identifier and an OCTET STRING. Second comes an optional outer structure of
		/// an INTEGER, a SEQUENCE of two OIDs and an OCTET STRING, whose second OID becomes the
		/// curve. Last comes the private-key SEQUENCE: INTEGER 1, an OCTET STRING holding D, then
		/// optional tagged fields. D is stored and, if a [1] field holds a BIT STRING, that becomes
		/// the public point.
		/// </summary>
		public override void ImportSecret(byte[] buffer, int startIndex, int count, SBCryptoProv.TElCPParameters parameters = null)
		{
			byte[] publicPoint = null;
			if (parameters != null)
			{
				for (int i = 0; i < parameters.Count; i++)
				{
					SetKeyProp(parameters.get_OIDs(i), parameters[i]);
				}
			}
			ClearSecret();
			bool stdFormat = SBCryptoProvUtils.__Global.GetBoolParameter(parameters, (byte[])SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, false);
			byte[] keyData;
			if (stdFormat)
			{
				SBASN1Tree.TElASN1ConstrainedTag tag = new SBASN1Tree.TElASN1ConstrainedTag();
				try
				{
					if (!tag.LoadFromBuffer(buffer, startIndex, count))
					{
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Invalid key material");
					}
					if (tag.Count != 1
						|| !tag.GetField(0).CheckType(48, true)
						|| ((SBASN1Tree.TElASN1ConstrainedTag)tag.GetField(0)).Count != 2
						|| !((SBASN1Tree.TElASN1ConstrainedTag)tag.GetField(0)).GetField(0).CheckType(48, true)
						|| !((SBASN1Tree.TElASN1ConstrainedTag)tag.GetField(0)).GetField(1).CheckType(4, false))
					{
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Invalid key material");
					}
					SBASN1Tree.TElASN1ConstrainedTag keyTag = (SBASN1Tree.TElASN1ConstrainedTag)tag.GetField(0);
					keyData = ((SBASN1Tree.TElASN1SimpleTag)keyTag.GetField(1)).Content;
					SBAlgorithmIdentifier.TElECAlgorithmIdentifier algId = new SBAlgorithmIdentifier.TElECAlgorithmIdentifier();
					try
					{
						algId.LoadFromTag((SBASN1Tree.TElASN1ConstrainedTag)keyTag.GetField(0));
						LoadAlgorithmIdentifier(algId);
					}
					finally
					{
						object obj = algId;
						SBUtils.__Global.FreeAndNil(ref obj);
					}
				}
				finally
				{
					object obj = tag;
					SBUtils.__Global.FreeAndNil(ref obj);
				}
			}
			else
			{
				// Without the standard-format flag, the given slice is copied and parsed directly.
				keyData = SBBufferUtils.__Global.CloneArrayPtr(buffer, startIndex, count);
			}
			SBASN1Tree.TElASN1ConstrainedTag outerTag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			SBASN1Tree.TElASN1ConstrainedTag innerTag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (!outerTag.LoadFromBuffer(keyData))
				{
					throw new SBCryptoProv.EElCryptoKeyError(88070, "Invalid secret key");
				}
				// The data must decode to exactly one constructed element.
				if (outerTag.Count != 1 || !outerTag.GetField(0).IsConstrained)
				{
					throw new SBCryptoProv.EElCryptoKeyError(88070, "Invalid secret key");
				}
				SBASN1Tree.TElASN1CustomTag field = outerTag.GetField(0);
				if (!(field is SBASN1Tree.TElASN1ConstrainedTag))
				{
					throw new SBCryptoProv.EElCryptoKeyError(88070, "Invalid secret key");
				}
				SBASN1Tree.TElASN1ConstrainedTag sequence = (SBASN1Tree.TElASN1ConstrainedTag)field;
				// The outer structure is recognised by shape alone: three fields, namely an
				// INTEGER, a SEQUENCE of two OIDs, and an OCTET STRING. When it matches, the octet
				// string is parsed as the private-key structure. When it does not match, the
				// element itself is treated as the private-key structure.
				if (sequence.Count == 3
					&& sequence.GetField(0).CheckType(2, false)
					&& sequence.GetField(1).CheckType(48, true)
					&& ((SBASN1Tree.TElASN1ConstrainedTag)sequence.GetField(1)).Count == 2
					&& ((SBASN1Tree.TElASN1ConstrainedTag)sequence.GetField(1)).GetField(0).CheckType(6, false)
					&& ((SBASN1Tree.TElASN1ConstrainedTag)sequence.GetField(1)).GetField(1).CheckType(6, false)
					&& sequence.GetField(2).CheckType(4, false))
				{
					keyData = ((SBASN1Tree.TElASN1SimpleTag)sequence.GetField(2)).Content;
					if (!innerTag.LoadFromBuffer(keyData))
					{
						throw new SBCryptoProv.EElCryptoKeyError(88070, "Invalid secret key");
					}
					if (innerTag.Count != 1 || !innerTag.GetField(0).CheckType(48, true))
					{
						throw new SBCryptoProv.EElCryptoKeyError(88070, "Invalid secret key");
					}
					// The curve OID is set here, before the public point further down is decoded,
					// so that point decodes against this curve.
					SetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE, ((SBASN1Tree.TElASN1SimpleTag)((SBASN1Tree.TElASN1ConstrainedTag)sequence.GetField(1)).GetField(1)).Content);
					sequence = (SBASN1Tree.TElASN1ConstrainedTag)innerTag.GetField(0);
				}
				// Both paths must arrive at a SEQUENCE whose first two fields are an INTEGER and
				// an OCTET STRING. The INTEGER must equal 1.
				if (!sequence.CheckType(48, true)
					|| sequence.Count < 2
					|| !sequence.GetField(0).CheckType(2, false)
					|| !sequence.GetField(1).CheckType(4, false))
				{
					throw new SBCryptoProv.EElCryptoKeyError(88070, "Invalid secret key");
				}
				if (SBASN1Tree.__Global.ASN1ReadInteger((SBASN1Tree.TElASN1SimpleTag)sequence.GetField(0)) != 1)
				{
					throw new SBCryptoProv.EElCryptoKeyError(88070, "Invalid secret key");
				}
				keyData = SBBufferUtils.__Global.CloneArray(((SBASN1Tree.TElASN1SimpleTag)sequence.GetField(1)).Content);
				SetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_D, keyData);
				FSecretLoaded = true;
				// Scans the fields after D for the first one tagged [1] (161) and takes only that
				// one. A [0] field (160), as ExportSecret may write, is not read here.
				if (sequence.Count > 2)
				{
					int lastIndex = sequence.Count - 1;
					for (int i = 2; i <= lastIndex; i++)
					{
						if (sequence.GetField(i).CheckType(161, true))
						{
							field = sequence.GetField(i);
							if (!(field is SBASN1Tree.TElASN1ConstrainedTag))
							{
								throw new SBCryptoProv.EElCryptoKeyError(88070, "Invalid secret key");
							}
							sequence = (SBASN1Tree.TElASN1ConstrainedTag)field;
							if (sequence.Count != 1 || !sequence.GetField(0).CheckType(3, false))
							{
								throw new SBCryptoProv.EElCryptoKeyError(88070, "Invalid secret key");
							}
							// The BIT STRING content starts with the unused-bits byte, which
							// ExportSecret writes as zero. Trimming leading zeros drops it so the
							// point's format byte comes first. Example: content 00 04 X Y becomes
							// 04 X Y, and SetKeyProp then clears both compression flags because
							// the format byte is 4.
							publicPoint = SBBufferUtils.__Global.TrimLeadingZeros(((SBASN1Tree.TElASN1SimpleTag)sequence.GetField(0)).Content);
							SetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_Q, publicPoint);
							FPublicLoaded = true;
							break;
						}
					}
				}
			}
			finally
			{
				object obj = outerTag;
				SBUtils.__Global.FreeAndNil(ref obj);
				obj = innerTag;
				SBUtils.__Global.FreeAndNil(ref obj);
				SBUtils.__Global.ReleaseArray(ref publicPoint);
				SBUtils.__Global.ReleaseArray(ref keyData);
			}
		}

		/// <summary>
		/// size is both input and output. With no public point, size becomes 0. In standard format,
		/// an input size of 0 is a query: it returns the identifier's estimated size plus the point
		/// length plus 32 bytes of slack for headers. A non-zero size writes a SEQUENCE of the raw
		/// identifier and an OCTET STRING holding the point, and throws if SaveToBuffer reports the
		/// buffer too small.
		/// </summary>
		public override void ExportPublic(ref byte[] buffer, int startIndex, ref int size, SBCryptoProv.TElCPParameters parameters = null)
		{
			byte[] point = null;
			try
			{
				if (!FPublicLoaded)
				{
					size = 0;
					return;
				}
				if (SBCryptoProvUtils.__Global.GetBoolParameter(parameters, (byte[])SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, false))
				{
					point = GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_Q, null);
					if (size == 0)
					{
						size = EstimateAlgorithmIdentifierSize();
						size = size + (point != null ? point.Length : 0);
						size = size + 32;
					}
					else
					{
						byte[] algIdData = SaveAlgorithmIdentifier();
						SBASN1Tree.TElASN1ConstrainedTag tag = new SBASN1Tree.TElASN1ConstrainedTag();
						try
						{
							tag.TagId = 48;
							// WriteHeader is false because algIdData is already a complete encoded
							// element. It is emitted verbatim rather than wrapped in another
							// header.
							SBASN1Tree.TElASN1SimpleTag field = (SBASN1Tree.TElASN1SimpleTag)tag.GetField(tag.AddField(false));
							field.Content = algIdData;
							field.WriteHeader = false;
							field = (SBASN1Tree.TElASN1SimpleTag)tag.GetField(tag.AddField(false));
							field.TagId = 4;
							field.Content = point;
							if (!tag.SaveToBuffer(ref buffer, ref size))
							{
								throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88080, "Buffer too small");
							}
						}
						finally
						{
							object obj = tag;
							SBUtils.__Global.FreeAndNil(ref obj);
						}
					}
				}
				else
				{
					// Plain form with no exception on short buffers. Example: a 65-byte point with
					// size 32 sets size to 65 and copies nothing, and the caller retries with room
					// for 65 bytes at startIndex.
					point = GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_Q, null);
					int pointLength = point != null ? point.Length : 0;
					if (pointLength > size)
					{
						size = pointLength;
						return;
					}
					size = pointLength;
					SBBufferUtils.__Global.SBMove(point, 0, buffer, startIndex, size);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref point);
			}
		}

		/// <summary>
		/// Builds the same private-key SEQUENCE that ImportSecret reads: INTEGER 1, an OCTET STRING
		/// holding D, an optional [0] holding the curve OID, and [1] holding a BIT STRING of a zero
		/// byte followed by Q. Without the standard-format flag, that structure alone is written.
		/// With it, the structure is wrapped in a SEQUENCE of the algorithm identifier and an OCTET
		/// STRING, as ExportPublic does.
		/// </summary>
		public override void ExportSecret(ref byte[] buffer, int startIndex, ref int size, SBCryptoProv.TElCPParameters parameters = null)
		{
			byte[] bitString = null;
			if (!FSecretLoaded)
			{
				size = 0;
				return;
			}
			bool stdFormat = SBCryptoProvUtils.__Global.GetBoolParameter(parameters, (byte[])SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, false);
			byte[] secret = GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_D, null);
			byte[] output = GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_Q, null);
			int pointLength = output != null ? output.Length : 0;
			// The bit string content is the point prefixed with one zero unused-bits byte.
			// Example: a 65-byte point gives 66 bytes of content, and a key with no public point
			// gives the single zero byte.
			SBUtils.__Global.SetLength(ref bitString, pointLength + 1);
			bitString[0] = 0;
			SBBufferUtils.__Global.SBMove(output, 0, bitString, 1, pointLength);
			SBASN1Tree.TElASN1ConstrainedTag root = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				root.AddField(true);
				SBASN1Tree.TElASN1ConstrainedTag sequence = (SBASN1Tree.TElASN1ConstrainedTag)root.GetField(0);
				sequence.TagId = 48;
				sequence.AddField(false);
				SBASN1Tree.__Global.ASN1WriteInteger((SBASN1Tree.TElASN1SimpleTag)sequence.GetField(0), 1);
				sequence.AddField(false);
				sequence.GetField(1).TagId = 4;
				((SBASN1Tree.TElASN1SimpleTag)sequence.GetField(1)).Content = SBBufferUtils.__Global.CloneArray(secret);
				// The curve OID is embedded only under the built-in provider, with a non-empty
				// CurveOID and SaveECPrivateKeyParameters enabled. Including it moves the
				// public-key field from index 2 to index 3.
				bool saveParameters = FCryptoProvider is SBCryptoProvBuiltIn.TElBuiltInCryptoProvider
					&& FDomainParams.CurveOID != null && FDomainParams.CurveOID.Length > 0
					&& (FCryptoProvider.Options as SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions).SaveECPrivateKeyParameters;
				int publicIndex;
				if (saveParameters)
				{
					sequence.AddField(true);
					sequence.GetField(2).TagId = 160;
					((SBASN1Tree.TElASN1ConstrainedTag)sequence.GetField(2)).AddField(false);
					((SBASN1Tree.TElASN1SimpleTag)((SBASN1Tree.TElASN1ConstrainedTag)sequence.GetField(2)).GetField(0)).TagId = 6;
					((SBASN1Tree.TElASN1SimpleTag)((SBASN1Tree.TElASN1ConstrainedTag)sequence.GetField(2)).GetField(0)).Content = FDomainParams.CurveOID;
					publicIndex = 3;
				}
				else
				{
					publicIndex = 2;
				}
				sequence.AddField(true);
				sequence.GetField(publicIndex).TagId = 161;
				sequence = (SBASN1Tree.TElASN1ConstrainedTag)sequence.GetField(publicIndex);
				sequence.AddField(false);
				sequence.GetField(0).TagId = 3;
				((SBASN1Tree.TElASN1SimpleTag)sequence.GetField(0)).Content = bitString;
				// The private-key structure is encoded in two passes into output, which no longer
				// holds Q from this point on.
				if (stdFormat)
				{
					int outputSize = 0;
					root.GetField(0).SaveToBuffer(ref output, ref outputSize);
					SBUtils.__Global.SetLength(ref output, outputSize);
					root.GetField(0).SaveToBuffer(ref output, ref outputSize);
					SBUtils.__Global.SetLength(ref output, outputSize);
					// An input size of 0 is a query. The estimate is the identifier size plus the
					// encoded private key plus 32 bytes of slack.
					if (size == 0)
					{
						size = EstimateAlgorithmIdentifierSize();
						size = size + (output != null ? output.Length : 0);
						size = size + 32;
					}
					else
					{
						byte[] algIdData = SaveAlgorithmIdentifier();
						SBASN1Tree.TElASN1ConstrainedTag wrapper = new SBASN1Tree.TElASN1ConstrainedTag();
						try
						{
							wrapper.TagId = 48;
							SBASN1Tree.TElASN1SimpleTag field = (SBASN1Tree.TElASN1SimpleTag)wrapper.GetField(wrapper.AddField(false));
							field.Content = algIdData;
							field.WriteHeader = false;
							field = (SBASN1Tree.TElASN1SimpleTag)wrapper.GetField(wrapper.AddField(false));
							field.TagId = 4;
							field.Content = output;
							if (!wrapper.SaveToBuffer(ref buffer, ref size))
							{
								throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88080, "Buffer too small");
							}
						}
						finally
						{
							object obj = wrapper;
							SBUtils.__Global.FreeAndNil(ref obj);
						}
					}
				}
				else
				{
					// Plain form: output is sized to the caller's size and the structure is
					// encoded into it. On success, size bytes are copied to buffer at startIndex.
					// If encoding does not fit and buffer is null, nothing is thrown and size
					// keeps whatever SaveToBuffer reported.
					SBUtils.__Global.SetLength(ref output, size);
					if (root.GetField(0).SaveToBuffer(ref output, ref size))
					{
						SBBufferUtils.__Global.SBMove(output, 0, buffer, startIndex, size);
					}
					else if (buffer != null)
					{
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88080, "Buffer too small");
					}
				}
			}
			finally
			{
				object obj = root;
				SBUtils.__Global.FreeAndNil(ref obj);
				SBUtils.__Global.ReleaseArray(ref bitString);
				SBUtils.__Global.ReleaseArray(ref secret);
			}
		}

		/// <summary>
		/// Makes a new key on the same provider, copying the load flags, the point and secret
		/// arrays, the settings and the memoized validity. The curve OID is copied when present.
		/// The full explicit parameters are copied only when Curve equals the code tested below and
		/// no OID is set. The clone's other domain fields keep the values its own constructor's
		/// Reset left.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoKey Clone(SBCryptoProv.TElCPParameters parameters = null)
		{
			BuiltInECDSAKey clone = new BuiltInECDSAKey(FCryptoProvider);
			clone.FPublicLoaded = FPublicLoaded;
			clone.FSecretLoaded = FSecretLoaded;
			if (FDomainParams.CurveOID != null && FDomainParams.CurveOID.Length > 0)
			{
				clone.FDomainParams.CurveOID = SBBufferUtils.__Global.CloneArray(FDomainParams.CurveOID);
			}
			if (FDomainParams.Curve == 25088 && (FDomainParams.CurveOID == null || FDomainParams.CurveOID.Length == 0))
			{
				clone.FDomainParams.Field = FDomainParams.Field;
				clone.FDomainParams.FieldType = FDomainParams.FieldType;
				if (FDomainParams.FieldType == 24577)
				{
					clone.FDomainParams.P = SBBufferUtils.__Global.CloneArray(FDomainParams.P);
				}
				else
				{
					clone.FDomainParams.M = FDomainParams.M;
					clone.FDomainParams.K1 = FDomainParams.K1;
					clone.FDomainParams.K2 = FDomainParams.K2;
					clone.FDomainParams.K3 = FDomainParams.K3;
					clone.FDomainParams.K4 = FDomainParams.K4;
				}
				clone.FDomainParams.A = SBBufferUtils.__Global.CloneArray(FDomainParams.A);
				clone.FDomainParams.B = SBBufferUtils.__Global.CloneArray(FDomainParams.B);
				clone.FDomainParams.N = SBBufferUtils.__Global.CloneArray(FDomainParams.N);
				clone.FDomainParams.X = SBBufferUtils.__Global.CloneArray(FDomainParams.X);
				clone.FDomainParams.Y = SBBufferUtils.__Global.CloneArray(FDomainParams.Y);
				clone.FDomainParams.H = FDomainParams.H;
				clone.FDomainParams.Seed = SBBufferUtils.__Global.CloneArray(FDomainParams.Seed);
			}
			clone.FQX = SBBufferUtils.__Global.CloneArray(FQX);
			clone.FQY = SBBufferUtils.__Global.CloneArray(FQY);
			clone.FQ = SBBufferUtils.__Global.CloneArray(FQ);
			clone.FD = SBBufferUtils.__Global.CloneArray(FD);
			clone.FStrictValidation = FStrictValidation;
			clone.FHashAlgorithm = FHashAlgorithm;
			clone.FImplicitCurve = FImplicitCurve;
			clone.FSpecifiedCurve = FSpecifiedCurve;
			clone.FRawPointFormat = FRawPointFormat;
			if (FRawPointFormat)
			{
				clone.FQ = SBBufferUtils.__Global.CloneArray(FQ);
			}
			// The clone carries over the memoized verdict, so its GetIsValid answers without
			// re-checking.
			clone.FValidityCached = FValidityCached;
			clone.FValidityResult = FValidityResult;
			return clone;
		}

		/// <summary>
		/// A full clone whose ClearSecret then empties D and drops the validity cache on the copy
		/// only.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoKey ClonePublic(SBCryptoProv.TElCPParameters parameters = null)
		{
			SBCryptoProv.TElCustomCryptoKey clone = Clone(parameters);
			(clone as BuiltInECDSAKey).ClearSecret();
			return clone;
		}

		/// <summary>
		/// FQ is not emptied here. GetKeyProp returns Q only while FPublicLoaded is true, so the
		/// cached encoding stays hidden until a new Q or coordinate replaces it.
		/// </summary>
		public override void ClearPublic()
		{
			FPublicLoaded = false;
			SBUtils.__Global.SetLength(ref FQX, 0);
			SBUtils.__Global.SetLength(ref FQY, 0);
			FValidityCached = false;
			FValidityResult = false;
		}

		public override void ClearSecret()
		{
			FSecretLoaded = false;
			SBUtils.__Global.SetLength(ref FD, 0);
			FValidityCached = false;
			FValidityResult = false;
		}

		/// <summary>
		/// The result starts as a copy of a non-empty defaultValue, or otherwise as an empty array,
		/// and each recognised id may overwrite it. Several branches keep the default when the
		/// field is empty or the matching load flag is false; for example, asking for D with no
		/// secret loaded returns the default. Integer fields are returned through
		/// GetBufferFromInteger, and unrecognised ids go to the base class with the original
		/// default.
		/// </summary>
		public override byte[] GetKeyProp(byte[] propID, byte[] defaultValue = null)
		{
			byte[] result;
			if (defaultValue != null && defaultValue.Length > 0)
			{
				result = SBBufferUtils.__Global.CloneArray(defaultValue);
			}
			else result = SBUtils.__Global.EmptyArray();
			if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE))
			{
				result = SBBufferUtils.__Global.CloneArray(FDomainParams.CurveOID);
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT))
			{
				result = SBCryptoProvUtils.__Global.GetBufferFromInteger(FDomainParams.Curve);
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD))
			{
				// Only the custom field code has an OID to return. Any other field keeps the
				// default.
				if (FDomainParams.Field == 24832)
				{
					result = (byte[])SBConstants.__Global.SB_OID_FLD_CUSTOM;
				}
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_INT))
			{
				result = SBCryptoProvUtils.__Global.GetBufferFromInteger(FDomainParams.Field);
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_BITS))
			{
				result = SBCryptoProvUtils.__Global.GetBufferFromInteger(FDomainParams.FieldBits);
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_SUBGROUP_BITS))
			{
				result = SBCryptoProvUtils.__Global.GetBufferFromInteger(FDomainParams.SubgroupBits);
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_TYPE))
			{
				// Only the two field-type codes that SetKeyProp maps from OIDs are translated
				// back. Any other code keeps the default.
				if (FDomainParams.FieldType == 24577)
				{
					result = (byte[])SBConstants.__Global.SB_OID_FLD_TYPE_FP;
				}
				else if (FDomainParams.FieldType == 24578)
				{
					result = (byte[])SBConstants.__Global.SB_OID_FLD_TYPE_F2M;
				}
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_TYPE_INT))
			{
				result = SBCryptoProvUtils.__Global.GetBufferFromInteger(FDomainParams.FieldType);
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_H))
			{
				result = SBCryptoProvUtils.__Global.GetBufferFromInteger(FDomainParams.H);
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_K1))
			{
				result = SBCryptoProvUtils.__Global.GetBufferFromInteger(FDomainParams.K1);
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_K2))
			{
				result = SBCryptoProvUtils.__Global.GetBufferFromInteger(FDomainParams.K2);
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_K3))
			{
				result = SBCryptoProvUtils.__Global.GetBufferFromInteger(FDomainParams.K3);
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_K4))
			{
				result = SBCryptoProvUtils.__Global.GetBufferFromInteger(FDomainParams.K4);
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_M))
			{
				result = SBCryptoProvUtils.__Global.GetBufferFromInteger(FDomainParams.M);
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_P))
			{
				if (FDomainParams.P != null && FDomainParams.P.Length > 0)
				{
					result = SBBufferUtils.__Global.CloneArray(FDomainParams.P);
				}
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_A))
			{
				if (FDomainParams.A != null && FDomainParams.A.Length > 0)
				{
					result = SBBufferUtils.__Global.CloneArray(FDomainParams.A);
				}
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_B))
			{
				if (FDomainParams.B != null && FDomainParams.B.Length > 0)
				{
					result = SBBufferUtils.__Global.CloneArray(FDomainParams.B);
				}
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_N))
			{
				if (FDomainParams.N != null && FDomainParams.N.Length > 0)
				{
					result = SBBufferUtils.__Global.CloneArray(FDomainParams.N);
				}
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_X))
			{
				if (FDomainParams.X != null && FDomainParams.X.Length > 0)
				{
					result = SBBufferUtils.__Global.CloneArray(FDomainParams.X);
				}
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_Y))
			{
				if (FDomainParams.Y != null && FDomainParams.Y.Length > 0)
				{
					result = SBBufferUtils.__Global.CloneArray(FDomainParams.Y);
				}
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_BP))
			{
				// The base point is built from X and Y with the current compression flags, in two
				// passes. If the first pass reports zero size, the default or empty result is
				// returned unchanged.
				if (FDomainParams.X != null && FDomainParams.X.Length > 0 && FDomainParams.Y != null && FDomainParams.Y.Length > 0)
				{
					int pointSize = 0;
					SBECCommon.__Global.PointToBuffer(FDomainParams.X, FDomainParams.Y, FDomainParams, ref result, ref pointSize, FCompressPoints, FHybridPoints);
					if (pointSize == 0)
					{
						return result;
					}
					SBUtils.__Global.SetLength(ref result, pointSize);
					SBECCommon.__Global.PointToBuffer(FDomainParams.X, FDomainParams.Y, FDomainParams, ref result, ref pointSize, FCompressPoints, FHybridPoints);
					SBUtils.__Global.SetLength(ref result, pointSize);
				}
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_QX))
			{
				if (FPublicLoaded && FQX != null && FQX.Length > 0)
				{
					result = SBBufferUtils.__Global.CloneArray(FQX);
				}
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_QY))
			{
				if (FPublicLoaded && FQY != null && FQY.Length > 0)
				{
					result = SBBufferUtils.__Global.CloneArray(FQY);
				}
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_Q))
			{
				// Three cases. Coordinates present and FQ non-empty: FQ is returned byte for byte,
				// so changing FCompressPoints has no effect until the cache is dropped.
				// Coordinates present and no cache: Q is encoded and then cached. Coordinates
				// missing but raw format with FQ set: a copy of FQ is returned.
				if (FPublicLoaded)
				{
					if (FQX != null && FQX.Length > 0 && FQY != null && FQY.Length > 0)
					{
						if (FQ != null && FQ.Length > 0)
						{
							SBUtils.__Global.SetLength(ref result, FQ.Length);
							SBBufferUtils.__Global.SBMove(FQ, 0, result, 0, FQ.Length);
							return result;
						}
						int pointSize = 0;
						SBECCommon.__Global.PointToBuffer(FQX, FQY, FDomainParams, ref result, ref pointSize, FCompressPoints, FHybridPoints);
						if (pointSize == 0)
						{
							return result;
						}
						SBUtils.__Global.SetLength(ref result, pointSize);
						SBECCommon.__Global.PointToBuffer(FQX, FQY, FDomainParams, ref result, ref pointSize, FCompressPoints, FHybridPoints);
						SBUtils.__Global.SetLength(ref result, pointSize);
						// Caching the encoding lets repeated requests skip PointToBuffer.
						// SetKeyProp drops the cache whenever QX or QY change.
						SBUtils.__Global.SetLength(ref FQ, pointSize);
						SBBufferUtils.__Global.SBMove(result, 0, FQ, 0, pointSize);
					}
					else if (FRawPointFormat && FQ != null && FQ.Length > 0)
					{
						result = SBBufferUtils.__Global.CloneArray(FQ);
					}
				}
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_SEED))
			{
				result = SBBufferUtils.__Global.CloneArray(FDomainParams.Seed);
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_D))
			{
				if (FSecretLoaded && FD != null && FD.Length > 0)
				{
					result = SBBufferUtils.__Global.CloneArray(FD);
				}
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_COMPRESS_POINTS))
			{
				result = SBCryptoProvUtils.__Global.GetBufferFromBool(FCompressPoints);
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_HYBRID_POINTS))
			{
				result = SBCryptoProvUtils.__Global.GetBufferFromBool(FHybridPoints);
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_RAW_POINT_FORMAT))
			{
				result = SBCryptoProvUtils.__Global.GetBufferFromBool(FRawPointFormat);
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_HASH_ALGORITHM))
			{
				result = SBConstants.__Global.GetOIDByHashAlgorithm(FHashAlgorithm);
			}
			else result = base.GetKeyProp(propID, defaultValue);
			return result;
		}

		/// <summary>
		/// Every call clears the validity cache first, including unrecognised ids passed to the
		/// base class. Integer properties are parsed with a default of 0. The temporaries x and y
		/// are used only by the base-point branch and are released at the end.
		/// </summary>
		public override void SetKeyProp(byte[] propID, byte[] value)
		{
			byte[] x = null;
			byte[] y = null;
			FValidityCached = false;
			FValidityResult = false;
			if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE))
			{
				FDomainParams.CurveOID = value;
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT))
			{
				FDomainParams.Curve = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD))
			{
				// Only the custom field OID is accepted. Any other value throws and leaves Field
				// unchanged.
				if (SBBufferUtils.__Global.CompareContent(value, SBConstants.__Global.SB_OID_FLD_CUSTOM))
				{
					FDomainParams.Field = 24832;
				}
				else throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88069, "Unknown elliptic curve field");
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_INT))
			{
				FDomainParams.Field = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_TYPE))
			{
				// Only the prime and binary field-type OIDs map to codes. Anything else throws.
				if (SBBufferUtils.__Global.CompareContent(value, SBConstants.__Global.SB_OID_FLD_TYPE_FP))
				{
					FDomainParams.FieldType = 24577;
				}
				else if (SBBufferUtils.__Global.CompareContent(value, SBConstants.__Global.SB_OID_FLD_TYPE_F2M))
				{
					FDomainParams.FieldType = 24578;
				}
				else throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88069, "Unknown elliptic curve field");
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_TYPE_INT))
			{
				FDomainParams.FieldType = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_P))
			{
				FDomainParams.P = SBBufferUtils.__Global.CloneArray(value);
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_M))
			{
				FDomainParams.M = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_K1))
			{
				FDomainParams.K1 = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_K2))
			{
				FDomainParams.K2 = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_K3))
			{
				FDomainParams.K3 = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_K4))
			{
				FDomainParams.K4 = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_A))
			{
				FDomainParams.A = SBBufferUtils.__Global.CloneArray(value);
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_B))
			{
				FDomainParams.B = SBBufferUtils.__Global.CloneArray(value);
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_N))
			{
				FDomainParams.N = SBBufferUtils.__Global.CloneArray(value);
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_H))
			{
				FDomainParams.H = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_X))
			{
				FDomainParams.X = SBBufferUtils.__Global.CloneArray(value);
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_Y))
			{
				FDomainParams.Y = SBBufferUtils.__Global.CloneArray(value);
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_SEED))
			{
				FDomainParams.Seed = SBBufferUtils.__Global.CloneArray(value);
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_BP))
			{
				int xSize = 0;
				int ySize = 0;
				// Decodes in two passes, first for sizes and then into sized arrays. A zero
				// coordinate size means the encoding was not understood and throws. Decoding uses
				// FDomainParams, so the field properties should be set before BP.
				SBECCommon.__Global.BufferToPoint(value, FDomainParams, ref x, ref xSize, ref y, ref ySize);
				if (xSize == 0 || ySize == 0)
				{
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88069, "Unsupported property value ({0})", SBStrUtils.__Global.UTF8ToStr((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_BP));
				}
				SBUtils.__Global.SetLength(ref x, xSize);
				SBUtils.__Global.SetLength(ref y, ySize);
				SBECCommon.__Global.BufferToPoint(value, FDomainParams, ref x, ref xSize, ref y, ref ySize);
				SBUtils.__Global.SetLength(ref x, xSize);
				SBUtils.__Global.SetLength(ref y, ySize);
				FDomainParams.X = x;
				FDomainParams.Y = y;
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_QX))
			{
				// Setting either coordinate drops the cached encoding. The public flag turns on
				// only once the other coordinate is also non-empty.
				FQX = SBBufferUtils.__Global.CloneArray(value);
				SBUtils.__Global.SetLength(ref FQ, 0);
				FPublicLoaded = FQX != null && FQX.Length > 0 && FQY != null && FQY.Length > 0;
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_QY))
			{
				FQY = SBBufferUtils.__Global.CloneArray(value);
				SBUtils.__Global.SetLength(ref FQ, 0);
				FPublicLoaded = FQX != null && FQX.Length > 0 && FQY != null && FQY.Length > 0;
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_Q))
			{
				int xSize = 0;
				int ySize = 0;
				// A null or empty Q is ignored: the existing point and flags stay as they are,
				// though the validity cache has already been cleared.
				if (value == null || value.Length < 1)
				{
					return;
				}
				// In raw format the bytes are stored verbatim with no decoding, and the
				// coordinates are left untouched. RawPointFormat must therefore be set before Q
				// for this branch to apply.
				if (FRawPointFormat)
				{
					FQ = SBBufferUtils.__Global.CloneArray(value);
					FPublicLoaded = true;
					return;
				}
				// The format byte is read before decoding so the encoding flags can be chosen
				// afterwards.
				byte pointFormat = value[0];
				// The same two-pass decode as for the base point, written directly into FQX and
				// FQY.
				SBECCommon.__Global.BufferToPoint(value, FDomainParams, ref FQX, ref xSize, ref FQY, ref ySize);
				if (xSize == 0 || ySize == 0)
				{
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88069, "Unsupported property value ({0})", SBStrUtils.__Global.UTF8ToStr((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_Q));
				}
				SBUtils.__Global.SetLength(ref FQX, xSize);
				SBUtils.__Global.SetLength(ref FQY, ySize);
				SBECCommon.__Global.BufferToPoint(value, FDomainParams, ref FQX, ref xSize, ref FQY, ref ySize);
				SBUtils.__Global.SetLength(ref FQX, xSize);
				SBUtils.__Global.SetLength(ref FQY, ySize);
				FPublicLoaded = FQX != null && FQX.Length > 0 && FQY != null && FQY.Length > 0;
				// The original encoding is cached so that GetKeyProp returns it byte for byte.
				SBUtils.__Global.SetLength(ref FQ, value.Length);
				SBBufferUtils.__Global.SBMove(value, 0, FQ, 0, value.Length);
				// The leading byte sets the output encoding. Example: 02 or 03 turns on
				// compression and leaves FHybridPoints as it was, 06 or 07 turns on both flags,
				// and 04 or any other byte turns both off.
				if (pointFormat == 2 || pointFormat == 3)
				{
					FCompressPoints = true;
				}
				else if (pointFormat == 6 || pointFormat == 7)
				{
					FCompressPoints = true;
					FHybridPoints = true;
				}
				else
				{
					FCompressPoints = false;
					FHybridPoints = false;
				}
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_D))
			{
				// An empty or null value unloads the secret, because the flag follows whether D is
				// non-empty.
				FD = SBBufferUtils.__Global.CloneArray(value);
				FSecretLoaded = FD != null && FD.Length > 0;
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_COMPRESS_POINTS))
			{
				FCompressPoints = SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false);
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_HYBRID_POINTS))
			{
				FHybridPoints = SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false);
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_RAW_POINT_FORMAT))
			{
				FRawPointFormat = SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false);
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_HASH_ALGORITHM))
			{
				// The OID is translated to the internal hash code, and GetKeyProp translates it
				// back.
				FHashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(value);
			}
			else base.SetKeyProp(propID, value);
			SBUtils.__Global.ReleaseArray(ref x);
			SBUtils.__Global.ReleaseArray(ref y);
		}

		public override bool AsyncOperationFinished() => false;

		/// <summary>
		/// Compares this key with source through source's public properties. It checks the
		/// algorithm, the curve code bytes, then P, A, B, N, X and Y, then D, QX and QY byte for
		/// byte, plus Q in raw format. D is compared in every case. Local values come from fields,
		/// while source values come from GetKeyProp, which returns empty for halves that source has
		/// not loaded. A false result makes later comparisons short-circuit, but every source
		/// property is still fetched.
		/// </summary>
		public override bool Equals(SBCryptoProv.TElCustomCryptoKey source, bool publicOnly, SBCryptoProv.TElCPParameters parameters = null)
		{
			byte[] value = null;
			bool result;
			try
			{
				result = false;
				if (Algorithm != source.Algorithm)
				{
					return result;
				}
				result = SBBufferUtils.__Global.CompareContent(GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT, null), source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT, null));
				value = source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_P, null);
				// Lengths are compared first, with null and empty both counting as length zero.
				// Example: local P null and source P empty compare equal, while 32 bytes against
				// 33 stops before CompareMem runs.
				result = result && (FDomainParams.P?.Length ?? 0) == (value?.Length ?? 0)
					&& SBBufferUtils.__Global.CompareMem(FDomainParams.P, 0, value, 0, FDomainParams.P?.Length ?? 0);
				value = source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_A, null);
				result = result && (FDomainParams.A?.Length ?? 0) == (value?.Length ?? 0)
					&& SBBufferUtils.__Global.CompareMem(FDomainParams.A, 0, value, 0, FDomainParams.A?.Length ?? 0);
				value = source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_B, null);
				result = result && (FDomainParams.B?.Length ?? 0) == (value?.Length ?? 0)
					&& SBBufferUtils.__Global.CompareMem(FDomainParams.B, 0, value, 0, FDomainParams.B?.Length ?? 0);
				value = source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_N, null);
				result = result && (FDomainParams.N?.Length ?? 0) == (value?.Length ?? 0)
					&& SBBufferUtils.__Global.CompareMem(FDomainParams.N, 0, value, 0, FDomainParams.N?.Length ?? 0);
				value = source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_X, null);
				result = result && (FDomainParams.X?.Length ?? 0) == (value?.Length ?? 0)
					&& SBBufferUtils.__Global.CompareMem(FDomainParams.X, 0, value, 0, FDomainParams.X?.Length ?? 0);
				value = source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_Y, null);
				result = result && (FDomainParams.Y?.Length ?? 0) == (value?.Length ?? 0)
					&& SBBufferUtils.__Global.CompareMem(FDomainParams.Y, 0, value, 0, FDomainParams.Y?.Length ?? 0);
				value = source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_D, null);
				result = result && (FD?.Length ?? 0) == (value?.Length ?? 0)
					&& SBBufferUtils.__Global.CompareMem(FD, 0, value, 0, FD?.Length ?? 0);
				value = source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_QX, null);
				result = result && (FQX?.Length ?? 0) == (value?.Length ?? 0)
					&& SBBufferUtils.__Global.CompareMem(FQX, 0, value, 0, FQX?.Length ?? 0);
				value = source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_QY, null);
				result = result && (FQY?.Length ?? 0) == (value?.Length ?? 0)
					&& SBBufferUtils.__Global.CompareMem(FQY, 0, value, 0, FQY?.Length ?? 0);
				// In raw format the coordinates may be empty, so the encoded Q is compared as
				// well.
				if (FRawPointFormat)
				{
					value = source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_Q, null);
					result = result && (FQ?.Length ?? 0) == (value?.Length ?? 0)
						&& SBBufferUtils.__Global.CompareMem(FQ, 0, value, 0, FQ?.Length ?? 0);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref value);
			}
			return result;
		}

		/// <summary>
		/// Same comparison as Equals but without D, and without Q even in raw format. A public-only
		/// key therefore matches the full key pair it came from when the curve and coordinates
		/// agree.
		/// </summary>
		public override bool Matches(SBCryptoProv.TElCustomCryptoKey source, SBCryptoProv.TElCPParameters parameters = null)
		{
			byte[] value = null;
			bool result;
			try
			{
				result = false;
				if (Algorithm != source.Algorithm)
				{
					return result;
				}
				result = SBBufferUtils.__Global.CompareContent(GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT, null), source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT, null));
				value = source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_P, null);
				result = result && (FDomainParams.P?.Length ?? 0) == (value?.Length ?? 0)
					&& SBBufferUtils.__Global.CompareMem(FDomainParams.P, 0, value, 0, FDomainParams.P?.Length ?? 0);
				value = source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_A, null);
				result = result && (FDomainParams.A?.Length ?? 0) == (value?.Length ?? 0)
					&& SBBufferUtils.__Global.CompareMem(FDomainParams.A, 0, value, 0, FDomainParams.A?.Length ?? 0);
				value = source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_B, null);
				result = result && (FDomainParams.B?.Length ?? 0) == (value?.Length ?? 0)
					&& SBBufferUtils.__Global.CompareMem(FDomainParams.B, 0, value, 0, FDomainParams.B?.Length ?? 0);
				value = source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_N, null);
				result = result && (FDomainParams.N?.Length ?? 0) == (value?.Length ?? 0)
					&& SBBufferUtils.__Global.CompareMem(FDomainParams.N, 0, value, 0, FDomainParams.N?.Length ?? 0);
				value = source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_X, null);
				result = result && (FDomainParams.X?.Length ?? 0) == (value?.Length ?? 0)
					&& SBBufferUtils.__Global.CompareMem(FDomainParams.X, 0, value, 0, FDomainParams.X?.Length ?? 0);
				value = source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_Y, null);
				result = result && (FDomainParams.Y?.Length ?? 0) == (value?.Length ?? 0)
					&& SBBufferUtils.__Global.CompareMem(FDomainParams.Y, 0, value, 0, FDomainParams.Y?.Length ?? 0);
				value = source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_QX, null);
				result = result && (FQX?.Length ?? 0) == (value?.Length ?? 0)
					&& SBBufferUtils.__Global.CompareMem(FQX, 0, value, 0, FQX?.Length ?? 0);
				value = source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_QY, null);
				result = result && (FQY?.Length ?? 0) == (value?.Length ?? 0)
					&& SBBufferUtils.__Global.CompareMem(FQY, 0, value, 0, FQY?.Length ?? 0);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref value);
			}
			return result;
		}

		public override SBCryptoProv.TElCustomCryptoKey.MetaClass GetMetaClass() => BuiltInECDSAKey.KeyMetaClass.Instance;

		public sealed class KeyMetaClass : SBCryptoProvBuiltIn.TElBuiltInCryptoKey.MetaClass
		{
			internal static readonly BuiltInECDSAKey.KeyMetaClass Instance;

			public KeyMetaClass()
			{
			}

			public override System.Type ActualType() => typeof(BuiltInECDSAKey);

			static KeyMetaClass() => Instance = new BuiltInECDSAKey.KeyMetaClass();

			public override object @new(SBCryptoProv.TElCustomCryptoProvider provider) => new BuiltInECDSAKey(provider);
		}
	}
}
