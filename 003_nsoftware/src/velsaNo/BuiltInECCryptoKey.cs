/*
 * Holds an elliptic-curve key pair for the built-in crypto provider: curve domain parameters in
 * domainParams, the public point as qX/qY plus an encoded form in encodedQ, and the secret scalar
 * in secretD. Key material enters through Generate, ImportPublic, ImportSecret or SetKeyProp, and
 * leaves through ExportPublic, ExportSecret or GetKeyProp. The two property methods are the
 * central read and write path that the import and export routines call. ASN.1 structures are built
 * and parsed with the SBASN1Tree tag classes, and buffer sizes are usually learned by a first call
 * with a zero size before a second call fills the buffer. A validity result is cached in
 * validityCached/cachedValidity, and Generate, SetKeyProp, the Clear methods, Reset and
 * LoadAlgorithmIdentifier clear that cache.
 */
using System;
using SBASN1Tree;
using SBAlgorithmIdentifier;
using SBCryptoProv;
using SBCryptoProvBuiltIn;
using SBECCommon;

namespace velsaNo
{
    /// <summary>
    /// Instances are released through Destroy, which frees domainParams and the key arrays; copies
    /// made with Clone or ClonePublic are separate keys with their own domain parameter object.
    /// </summary>
    internal sealed class BuiltInECCryptoKey : SBCryptoProvBuiltIn.TElBuiltInCryptoKey
    {
		/// <summary>
		/// Set by Generate and by SetKeyProp for EC_Q, EC_QX or EC_QY; GetIsPublic also requires
		/// passing curve parameters, and ExportPublic reports size 0 while this is false.
		/// </summary>
		internal bool hasPublic;
		/// <summary>
		/// Set by Generate, ImportSecret and SetKeyProp(EC_D); ExportSecret writes nothing and
		/// reports size 0 while this is false.
		/// </summary>
		internal bool hasSecret;
		/// <summary>
		/// Public point coordinates as decoded by BufferToPoint or produced by generation; they are
		/// not filled when EC_Q arrives in raw point format.
		/// </summary>
		internal byte[] qX;
		internal byte[] qY;
		/// <summary>
		/// Encoded public point as last received or as produced by GetKeyProp(EC_Q). It doubles as
		/// a cache, so setting QX or QY clears it, and in raw point format it is the only copy of
		/// the public key.
		/// </summary>
		internal byte[] encodedQ;
		internal byte[] secretD;
		/// <summary>
		/// Curve description owned by this key: created in the constructor, reset by Reset and
		/// freed in Destroy.
		/// </summary>
		internal TElECDomainParameters domainParams;
		/// <summary>
		/// compressPoints and hybridPoints choose the encoding PointToBuffer uses for Q and for the
		/// base point; SetKeyProp(EC_Q) also derives them from the first byte of the value it
		/// receives.
		/// </summary>
		internal bool compressPoints;
		internal bool hybridPoints;
		/// <summary>
		/// implicitCurve and specifiedCurve record how the algorithm identifier named the curve;
		/// LoadAlgorithmIdentifier sets at most one of them, and both false means a named curve
		/// OID.
		/// </summary>
		internal bool implicitCurve;
		internal bool specifiedCurve;
		/// <summary>
		/// When true, EC_Q bytes are stored without decoding, and GetIsValid skips both its
		/// coordinate checks and the strict validation step.
		/// </summary>
		internal bool rawPointFormat;
		/// <summary>
		/// Turns on the extra ValidateKey call in GetIsValid; Reset leaves it unchanged.
		/// </summary>
		internal bool strictValidation;
		/// <summary>
		/// Hash algorithm code taken from or written to the algorithm identifier, exposed as an OID
		/// through the HASH_ALGORITHM property.
		/// </summary>
		internal int hashAlgorithm;
		/// <summary>
		/// validityCached says whether cachedValidity holds the last GetIsValid result; code that
		/// changes key material must clear both so the next call recomputes.
		/// </summary>
		internal bool validityCached;
		internal bool cachedValidity;

		/// <summary>
		/// Delegates to TElECDomainParameters.Check. GetIsPublic, GetIsSecret, GetIsValid and
		/// Generate all depend on it, so a key holding material on unusable curve parameters
		/// reports neither public nor secret.
		/// </summary>
		internal bool CheckDomainParameters()
		{
			return domainParams.Check();
		}

		protected internal override bool GetIsPublic()
		{
			BuiltInECCryptoKey self;
			
			self = this;
			// Both conditions are required: a stored point counts only once the curve parameters
			// pass the check.
			return hasPublic && self.CheckDomainParameters();
		}

		protected internal override bool GetIsSecret()
		{
			BuiltInECCryptoKey self;
			
			self = this;
			// Same rule as GetIsPublic, applied to the secret scalar.
			return hasSecret && self.CheckDomainParameters();
		}

		protected internal override bool GetIsExportable()
		{
			// Returns true unconditionally, and ExportSecret adds no further permission check of
			// its own.
			return true;
		}

		protected internal override bool GetIsPersistent()
		{
			// No key container backs these keys (GetKeyContainer returns null), and they are
			// reported as not persistent.
			return false;
		}

		/// <summary>
		/// Computes validity once and caches it. The curve must pass Check, a non-raw public key
		/// needs non-empty qX and qY, a secret key needs a non-empty secretD, and with
		/// strictValidation the key also goes through ValidateKey. For example, hasPublic true with
		/// a 32-byte qX and an empty qY yields false, and later calls return that false until a
		/// setter clears the cache.
		/// </summary>
		protected internal override bool GetIsValid()
		{
			BuiltInECCryptoKey self;
			bool result;
			
			self = this;
			// Cache hit; SetKeyProp, the Clear methods, Reset, Generate and
			// LoadAlgorithmIdentifier clear validityCached, so a change made through them forces
			// recomputation.
			if (validityCached)
			{
				result = cachedValidity;
			}
			else
			{
				result = self.CheckDomainParameters();
				if (result)
				{
					// In raw point format qX and qY stay empty and only encodedQ carries the
					// point, so the coordinate checks apply only outside raw format.
					if ((result) && (hasPublic) && !(rawPointFormat))
					{
						if (result)
						{
							byte[] xBuf;
							int xLen;
							
							xBuf = qX;
							if (xBuf != null)
								xLen = xBuf.Length;
							else
							{
								xLen = 0;
							}
							// A null array counts as length 0, so a missing coordinate fails the
							// check here instead of throwing.
							result = xLen > 0;
						}
						else
						{
							result = false;
						}
						if (result)
						{
							byte[] yBuf;
							int yLen;
							
							yBuf = qY;
							if (yBuf != null)
								yLen = yBuf.Length;
							else
							{
								yLen = 0;
							}
							result = yLen > 0;
						}
						else
						{
							result = false;
						}
					}
					// This check applies even when hasPublic is false, so a secret-only key is
					// judged by secretD alone.
					if (hasSecret)
					{
						if (result)
						{
							byte[] dBuf;
							int dLen;
							
							dBuf = secretD;
							if (dBuf != null)
								dLen = dBuf.Length;
							else
							{
								dLen = 0;
							}
							result = dLen > 0;
						}
						else
						{
							result = false;
						}
					}
					// ValidateKey receives the decoded coordinates and secretD; raw format does
					// not fill the coordinates, so strict checking is limited to non-raw keys.
					if ((result) && (strictValidation) && !(rawPointFormat))
					{
						result = result && SBECCommon.__Global.ValidateKey(domainParams, secretD, qX, qY);
					}
				}
				// Failures are cached too, so an invalid result stays until the cache is cleared.
				cachedValidity = result;
				validityCached = true;
			}
			return result;
		}

		protected internal override int GetAlgorithm()
		{
			// Fixed algorithm code; Equals and Matches return false at once when another key's
			// Algorithm differs.
			return 29701;
		}

		protected internal override TElCustomCryptoKeyContainer GetKeyContainer()
		{
			return null;
		}

		protected internal override int GetBits()
		{
			// Key size is reported as the curve subgroup's bit length taken straight from
			// domainParams, not as the field size.
			return domainParams.SubgroupBits;
		}

		/// <summary>
		/// Builds a fresh identifier from the current curve state. The caller owns the returned
		/// object and must free it, as EstimateAlgorithmIdentifierSize and SaveAlgorithmIdentifier
		/// do in their finally blocks. Only field type 24577, whose data is P, and 24578, whose
		/// data is M and K1 to K4, can be encoded; any other value throws 88070.
		/// </summary>
		protected internal TElECAlgorithmIdentifier CreateAlgorithmIdentifier()
		{
			TElECAlgorithmIdentifier algId;
			
			algId = new TElECAlgorithmIdentifier();
			algId.CompressPoints = compressPoints;
			algId.HybridPoints = hybridPoints;
			algId.FieldType = domainParams.FieldType;
			if (algId.FieldType == 24577)
				algId.P = domainParams.P;
			else if (algId.FieldType == 24578)
			{
				algId.M = domainParams.M;
				algId.K1 = domainParams.K1;
				algId.K2 = domainParams.K2;
				algId.K3 = domainParams.K3;
				algId.K4 = domainParams.K4;
			}
			else
			{
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Invalid key material");
			}
			algId.Curve = domainParams.CurveOID;
			byte[] basePoint;
			
			// Read through GetKeyProp(EC_BP), so the base point is encoded with the current
			// compressPoints/hybridPoints flags and comes back as an empty array when X or Y is
			// missing.
			basePoint = GetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_BP, SBUtils.__Global.EmptyArray());
			algId.Base = basePoint;
			algId.X = domainParams.X;
			algId.Y = domainParams.Y;
			algId.A = domainParams.A;
			algId.B = domainParams.B;
			algId.N = domainParams.N;
			algId.H = domainParams.H;
			algId.Seed = domainParams.Seed;
			// Implicit takes precedence over specified if both flags are set; neither set means a
			// named curve.
			if (implicitCurve)
			{
				algId.ImplicitCurve = true;
				algId.SpecifiedCurve = false;
			}
			else if (specifiedCurve)
			{
				algId.SpecifiedCurve = true;
				algId.ImplicitCurve = false;
			}
			else
			{
				algId.ImplicitCurve = false;
				algId.SpecifiedCurve = false;
			}
			algId.HashAlgorithm = hashAlgorithm;
			return algId;
		}

		/// <summary>
		/// Copies curve information from a parsed identifier into this key; ImportPublic and
		/// ImportSecret call it for standard-format input before the point or scalar is stored. It
		/// resets both curve-form flags and the validity cache first, then takes one of three
		/// paths: implicit curve with nothing copied, specified curve with explicit field,
		/// coefficients, order, cofactor, base point and seed, or named curve with only the OID.
		/// </summary>
		protected internal void LoadAlgorithmIdentifier(TElECAlgorithmIdentifier algId)
		{
			implicitCurve = false;
			specifiedCurve = false;
			hashAlgorithm = algId.HashAlgorithm;
			validityCached = false;
			cachedValidity = false;
			if (algId.ImplicitCurve)
			{
				implicitCurve = true;
			}
			else if (algId.SpecifiedCurve)
			{
				specifiedCurve = true;
				// Point encoding flags come from the identifier only on the specified-curve path;
				// the other paths keep the key's current flags.
				compressPoints = algId.CompressPoints;
				hybridPoints = algId.HybridPoints;
				// FieldType, the field data, A and B are set before the base point below, because
				// SetKeyProp(EC_BP) decodes the point against domainParams and needs them in
				// place.
				domainParams.FieldType = algId.FieldType;
				if (algId.FieldType == 24577)
					domainParams.P = algId.P;
				else if (algId.FieldType == 24578)
				{
					domainParams.M = algId.M;
					domainParams.K1 = algId.K1;
					domainParams.K2 = algId.K2;
					domainParams.K3 = algId.K3;
					domainParams.K4 = algId.K4;
				}
				else
				{
					// An unrecognised field type aborts the load, but specifiedCurve, the point
					// flags and FieldType assigned before it stay set.
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Invalid key material");
				}
				domainParams.N = algId.N;
				domainParams.H = algId.H;
				domainParams.A = algId.A;
				domainParams.B = algId.B;
				// Decodes the encoded base point into domainParams.X and Y; it throws when
				// BufferToPoint yields an empty coordinate, so a malformed Base rejects the whole
				// identifier.
				SetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_BP, algId.Base);
				domainParams.Seed = algId.Seed;
			}
			else
				domainParams.CurveOID = algId.Curve;
		}

		/// <summary>
		/// Serves the size-only queries of ExportPublic and ExportSecret: it builds a throwaway
		/// identifier, returns its estimated encoded length, and frees the object even when
		/// estimation throws.
		/// </summary>
		protected internal int EstimateAlgorithmIdentifierSize()
		{
			BuiltInECCryptoKey self;
			TElECAlgorithmIdentifier algId;
			
			self = this;
			algId = self.CreateAlgorithmIdentifier();
			try
			{
				return algId.EstimateOutputSize();
			}
			finally
			{
				object obj;
				
				obj = algId;
				SBUtils.__Global.FreeAndNil(ref obj);
				algId = (TElECAlgorithmIdentifier)(obj);
			}
		}

		/// <summary>
		/// Sizes the identifier's bytes with two SaveToBuffer passes. The first, with a null buffer
		/// and size 0, reports the needed size; the buffer is then allocated to it, the second pass
		/// writes into it, and the final SetLength trims to the size actually written.
		/// </summary>
		protected internal byte[] SaveAlgorithmIdentifier()
		{
			BuiltInECCryptoKey self;
			TElECAlgorithmIdentifier algId;
			int size;
			byte[] result;
			
			self = this;
			result = null;
			algId = self.CreateAlgorithmIdentifier();
			try
			{
				size = 0;
				algId.SaveToBuffer(ref result, ref size);
				SBUtils.__Global.SetLength(ref result, size);
				algId.SaveToBuffer(ref result, ref size);
				SBUtils.__Global.SetLength(ref result, size);
			}
			finally
			{
				object obj;
				
				obj = algId;
				SBUtils.__Global.FreeAndNil(ref obj);
				algId = (TElECAlgorithmIdentifier)(obj);
			}
			return result;
		}

		public BuiltInECCryptoKey(SBCryptoProv.TElCustomCryptoProvider provider)
			: base(provider)
		{
			// domainParams must exist before Reset runs, because Reset calls domainParams.Reset().
			domainParams = new TElECDomainParameters();
			// strictValidation is set here and not in Reset, so Reset keeps whatever strict
			// setting a caller chose later.
			strictValidation = false;
			Reset();
		}

		/// <summary>
		/// Frees the domain parameter object and releases the four key arrays before base.Destroy;
		/// most methods dereference domainParams, so the key must not be used afterwards.
		/// </summary>
		public override void Destroy()
		{
			{
				object obj;
				
				obj = domainParams;
				SBUtils.__Global.FreeAndNil(ref obj);
				domainParams = (TElECDomainParameters)(obj);
			}
			SBUtils.__Global.ReleaseArray(ref qX);
			SBUtils.__Global.ReleaseArray(ref qY);
			SBUtils.__Global.ReleaseArray(ref encodedQ);
			SBUtils.__Global.ReleaseArray(ref secretD);
			base.Destroy();
		}

		public override void Reset()
		{
			// The base state is reset first, then the key returns to an empty, invalid state with
			// its curve cleared by domainParams.Reset. compressPoints, hybridPoints,
			// strictValidation and hashAlgorithm keep their values.
			base.Reset();
			hasPublic = false;
			hasSecret = false;
			domainParams.Reset();
			SBUtils.__Global.SetLength(ref secretD, 0);
			SBUtils.__Global.SetLength(ref qX, 0);
			SBUtils.__Global.SetLength(ref qY, 0);
			SBUtils.__Global.SetLength(ref encodedQ, 0);
			implicitCurve = false;
			specifiedCurve = false;
			rawPointFormat = false;
			validityCached = false;
			cachedValidity = false;
		}

		/// <summary>
		/// Creates a key pair on the curve currently in domainParams, after first applying any
		/// properties in parameters through SetKeyProp so a caller can choose the curve in the same
		/// call. The curve must pass Check or 88077 is thrown. Generation runs through either the
		/// platform's external generator or the built-in GenerateEx, each called twice: once to
		/// learn the output sizes and once to fill buffers of those sizes.
		/// </summary>
		public override void Generate(int bits, TElCPParameters parameters = null, SBTypes.TSBProgressFunc progressFunc = null, object data = null)
		{
			BuiltInECCryptoKey self;
			int qxSize;
			int qySize;
			
			self = this;
			qxSize = 0;
			qySize = 0;
			if (parameters != null)
			{
				int last;
				int index;
				
				// Walks indexes 0 to Count-1 with a do-while: last is raised to Count so the loop
				// stops at index == Count. For Count 3 it visits 0, 1 and 2; for Count 0 the guard
				// skips the loop.
				last = parameters.Count - 1;
				index = 0;
				if (index <= last)
				{
					last = last + 1;
					do
					{
						SetKeyProp(parameters.get_OIDs(index), parameters[index]);
						index = index + 1;
					}
					while (!(index == last));
				}
			}
			// Old material is dropped before generation, so a throw below leaves the key reporting
			// neither public nor secret.
			hasPublic = false;
			hasSecret = false;
			validityCached = false;
			cachedValidity = false;
			if (!self.CheckDomainParameters())
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88077, "Invalid elliptic curve domain parameters");
			bool usePlatform;
			
			// Platform generation is chosen only for a TElBuiltInCryptoProvider whose options ask
			// for it, and then only if the platform supports external EC generation or rollback to
			// the built-in generator is off. For example, UsePlatformKeyGeneration true, no
			// external support and RollbackToBuiltInKeyGeneration true gives false, so the
			// built-in path runs.
			if (FCryptoProvider is TElBuiltInCryptoProvider)
				usePlatform = ((FCryptoProvider as TElBuiltInCryptoProvider).Options as TElBuiltInCryptoProviderOptions).UsePlatformKeyGeneration && (SBECDSA.__Global.ExternalGenerationSupported() || !((FCryptoProvider as TElBuiltInCryptoProvider).Options as TElBuiltInCryptoProviderOptions).RollbackToBuiltInKeyGeneration);
			else
			{
				usePlatform = false;
			}
			int dSize;
			
			dSize = 0;
			// First pass: the sizes it reports in dSize, qxSize and qySize are used to allocate
			// the arrays for the second pass.
			if (usePlatform)
				SBECDSA.__Global.ExternalGenerateEx(domainParams.A, domainParams.B, domainParams.X, domainParams.Y, domainParams.N, domainParams.P, domainParams.Curve, domainParams.CurveOID, domainParams.FieldType, domainParams.Field, ref secretD, ref dSize, ref qX, ref qxSize, ref qY, ref qySize);
			else
				SBECDSA.__Global.GenerateEx(domainParams.A, domainParams.B, domainParams.X, domainParams.Y, domainParams.N, domainParams.P, domainParams.FieldType, domainParams.Field, ref secretD, ref dSize, ref qX, ref qxSize, ref qY, ref qySize);
			SBUtils.__Global.SetLength(ref secretD, dSize);
			SBUtils.__Global.SetLength(ref qX, qxSize);
			SBUtils.__Global.SetLength(ref qY, qySize);
			bool generated;
			
			// The second pass writes the key and its result decides success; on false, 88095 is
			// thrown with both flags still false.
			if (usePlatform)
				generated = SBECDSA.__Global.ExternalGenerateEx(domainParams.A, domainParams.B, domainParams.X, domainParams.Y, domainParams.N, domainParams.P, domainParams.Curve, domainParams.CurveOID, domainParams.FieldType, domainParams.Field, ref secretD, ref dSize, ref qX, ref qxSize, ref qY, ref qySize);
			else
				generated = SBECDSA.__Global.GenerateEx(domainParams.A, domainParams.B, domainParams.X, domainParams.Y, domainParams.N, domainParams.P, domainParams.FieldType, domainParams.Field, ref secretD, ref dSize, ref qX, ref qxSize, ref qY, ref qySize);
			if (!generated)
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88095, "Key generation failed");
			// Trims the arrays to the sizes actually written in the second pass.
			SBUtils.__Global.SetLength(ref secretD, dSize);
			SBUtils.__Global.SetLength(ref qX, qxSize);
			SBUtils.__Global.SetLength(ref qY, qySize);
			// Clearing encodedQ makes GetKeyProp(EC_Q) encode the new point instead of returning
			// an old cached encoding.
			SBUtils.__Global.SetLength(ref encodedQ, 0);
			// The flags are set last, so they turn true only after generation and trimming
			// succeed.
			hasPublic = true;
			hasSecret = true;
		}

		/// <summary>
		/// Replaces the public point from one of three inputs. With STD_FORMAT true the buffer must
		/// be a SEQUENCE of an algorithm identifier SEQUENCE and an OCTET STRING holding the
		/// encoded point. Otherwise a buffer starting with 0x30 is tried as SEQUENCE { SEQUENCE {
		/// OID, OID }, BIT STRING }, and input that does not match is taken as a bare encoded
		/// point.
		/// </summary>
		public override void ImportPublic(byte[] buffer, int startIndex, int count, TElCPParameters parameters = null)
		{
			byte[] keyData = null;
			try
			{
				BuiltInECCryptoKey self;
				TElASN1ConstrainedTag tag;
				TElECAlgorithmIdentifier algId;
				object obj;
				
				self = this;
				if (parameters != null)
				{
					int last;
					int index;
					
					last = parameters.Count - 1;
					index = 0;
					if (index <= last)
					{
						last = last + 1;
						do
						{
							SetKeyProp(parameters.get_OIDs(index), parameters[index]);
							index = index + 1;
						}
						while (!(index == last));
					}
				}
				// ClearPublic runs after the parameters are applied, so point coordinates given
				// through parameters are discarded while curve settings from them remain.
				ClearPublic();
				if (SBCryptoProvUtils.__Global.GetBoolParameter(parameters, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, false))
				{
					tag = new TElASN1ConstrainedTag();
					try
					{
						// A LoadFromBuffer failure or any structural mismatch below raises the
						// same 88070 error.
						if (!(tag.LoadFromBuffer(buffer, startIndex, count)))
						{
							throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Invalid key material");
						}
						// Expected shape: exactly one top-level constructed SEQUENCE (tag 48) with
						// two children, a constructed SEQUENCE and a primitive OCTET STRING (tag
						// 4).
						if ((tag.Count != 1) || !(tag.GetField(0).CheckType(48, true)) || (((TElASN1ConstrainedTag)tag.GetField(0)).Count != 2) || !(((TElASN1ConstrainedTag)tag.GetField(0)).GetField(0).CheckType(48, true)) || !(((TElASN1ConstrainedTag)tag.GetField(0)).GetField(1).CheckType(4, false)))
						{
							throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Invalid key material");
						}
						keyData = ((TElASN1SimpleTag)((TElASN1ConstrainedTag)tag.GetField(0)).GetField(1)).Content;
						algId = new TElECAlgorithmIdentifier();
						try
						{
							// The identifier is loaded before EC_Q is set at the end, because
							// decoding the point uses the curve it installs.
							algId.LoadFromTag((TElASN1ConstrainedTag)((TElASN1ConstrainedTag)tag.GetField(0)).GetField(0));
							self.LoadAlgorithmIdentifier(algId);
						}
						finally
						{
							obj = algId;
							SBUtils.__Global.FreeAndNil(ref obj);
							algId = (TElECAlgorithmIdentifier)(obj);
						}
					}
					finally
					{
						obj = tag;
						SBUtils.__Global.FreeAndNil(ref obj);
						tag = (TElASN1ConstrainedTag)(obj);
					}
					// SetKeyProp(EC_Q) decodes the point, sets hasPublic, keeps the bytes in
					// encodedQ and derives the compression flags.
					SetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_Q, keyData);
				}
				else
				{
					bool parsed;
					
					parsed = false;
					// count > 0 guards the first-byte read; 48 is the ASN.1 SEQUENCE tag, so only
					// such buffers are tried as a structure.
					if ((count > 0) && (buffer[startIndex] == 48))
					{
						tag = new TElASN1ConstrainedTag();
						try
						{
							// LoadFromBufferSingle parses one element. The chain requires SEQUENCE
							// { SEQUENCE { OID, OID }, BIT STRING }, and a mismatch only leaves
							// parsed false instead of throwing.
							if ((tag.LoadFromBufferSingle(buffer, startIndex, count, true) > 0) && (tag.Count == 1) && (tag.GetField(0).CheckType(48, true)) && (((TElASN1ConstrainedTag)tag.GetField(0)).Count == 2) && (((TElASN1ConstrainedTag)tag.GetField(0)).GetField(0).CheckType(48, true)) && (((TElASN1ConstrainedTag)tag.GetField(0)).GetField(1).CheckType(3, false)) && (((TElASN1ConstrainedTag)((TElASN1ConstrainedTag)tag.GetField(0)).GetField(0)).Count == 2) && (((TElASN1ConstrainedTag)((TElASN1ConstrainedTag)tag.GetField(0)).GetField(0)).GetField(0).CheckType(6, false)) && (((TElASN1ConstrainedTag)((TElASN1ConstrainedTag)tag.GetField(0)).GetField(0)).GetField(1).CheckType(6, false)))
							{
								// The second OID of the inner SEQUENCE is taken as the curve; the
								// first is checked only for its type.
								SetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE, ((TElASN1SimpleTag)((TElASN1ConstrainedTag)((TElASN1ConstrainedTag)tag.GetField(0)).GetField(0)).GetField(1)).Content);
								keyData = ((TElASN1SimpleTag)((TElASN1ConstrainedTag)tag.GetField(0)).GetField(1)).Content;
								// The leading unused-bits byte of the BIT STRING content is
								// dropped, so 66 content bytes pass 65 bytes to SetKeyProp.
								if ((keyData != null ? keyData.Length : 0) > 0)
									keyData = SBBufferUtils.__Global.CloneArray(keyData, 1, keyData.Length - 1);
								SetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_Q, keyData);
								parsed = true;
							}
						}
						finally
						{
							obj = tag;
							SBUtils.__Global.FreeAndNil(ref obj);
							tag = (TElASN1ConstrainedTag)(obj);
						}
					}
					if (!(parsed))
					{
						// Fallback: the count bytes at startIndex are copied as a bare encoded
						// point, including when the SEQUENCE parse did not match.
						SBUtils.__Global.SetLength(ref keyData, count);
						SBBufferUtils.__Global.SBMove(buffer, startIndex, keyData, 0, count);
						SetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_Q, keyData);
					}
				}
			}
			finally
			{
				// keyData is released whichever path ran, including when parsing throws.
				SBUtils.__Global.ReleaseArray(ref keyData);
			}
		}

		/// <summary>
		/// Loads the secret scalar, plus the public point and curve OID when present. With
		/// STD_FORMAT the outer SEQUENCE { algorithm identifier, OCTET STRING } is unwrapped and
		/// the identifier loaded; otherwise the buffer slice is copied. The bytes are then parsed
		/// either as a wrapper SEQUENCE { INTEGER, SEQUENCE { OID, OID }, OCTET STRING } whose
		/// OCTET STRING holds the key structure, or directly as SEQUENCE { INTEGER 1, OCTET STRING
		/// d, [0] { OID }, [1] { BIT STRING } }, the layout ExportSecret writes.
		/// </summary>
		public override void ImportSecret(byte[] buffer, int startIndex, int count, TElCPParameters parameters = null)
		{
			BuiltInECCryptoKey self;
			byte[] publicData;
			int last;
			int index;
			object obj;
			
			self = this;
			publicData = null;
			if (parameters != null)
			{
				last = parameters.Count - 1;
				index = 0;
				if (index <= last)
				{
					last = last + 1;
					do
					{
						SetKeyProp(parameters.get_OIDs(index), parameters[index]);
						index = index + 1;
					}
					while (!(index == last));
				}
			}
			// The old scalar is cleared after the parameters are applied, so after a parse failure
			// the key holds no secret even if the parameters supplied one.
			ClearSecret();
			bool stdFormat;
			
			stdFormat = SBCryptoProvUtils.__Global.GetBoolParameter(parameters, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, false);
			TElASN1ConstrainedTag outerTag;
			byte[] keyData;
			TElECAlgorithmIdentifier algId;
			
			if (stdFormat)
			{
				outerTag = new TElASN1ConstrainedTag();
				try
				{
					if (!(outerTag.LoadFromBuffer(buffer, startIndex, count)))
					{
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Invalid key material");
					}
					// Same outer layout as the standard public format, with the OCTET STRING
					// holding the private key structure instead of a point.
					if ((outerTag.Count != 1) || !(outerTag.GetField(0).CheckType(48, true)) || (((TElASN1ConstrainedTag)outerTag.GetField(0)).Count != 2) || !(((TElASN1ConstrainedTag)outerTag.GetField(0)).GetField(0).CheckType(48, true)) || !(((TElASN1ConstrainedTag)outerTag.GetField(0)).GetField(1).CheckType(4, false)))
					{
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Invalid key material");
					}
					keyData = ((TElASN1SimpleTag)((TElASN1ConstrainedTag)outerTag.GetField(0)).GetField(1)).Content;
					algId = new TElECAlgorithmIdentifier();
					try
					{
						algId.LoadFromTag((TElASN1ConstrainedTag)((TElASN1ConstrainedTag)outerTag.GetField(0)).GetField(0));
						self.LoadAlgorithmIdentifier(algId);
					}
					finally
					{
						obj = algId;
						SBUtils.__Global.FreeAndNil(ref obj);
						algId = (TElECAlgorithmIdentifier)(obj);
					}
				}
				finally
				{
					obj = outerTag;
					SBUtils.__Global.FreeAndNil(ref obj);
					outerTag = (TElASN1ConstrainedTag)(obj);
				}
			}
			else
				keyData = SBBufferUtils.__Global.CloneArrayPtr(buffer, startIndex, count);
			TElASN1ConstrainedTag keyTag;
			TElASN1ConstrainedTag innerTag;
			
			// Two tag trees are used: keyTag for the outer bytes and innerTag for a structure
			// nested in the wrapper's OCTET STRING; the finally block frees both.
			keyTag = TElASN1ConstrainedTag.CreateInstance();
			innerTag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (!(keyTag.LoadFromBuffer(keyData)))
				{
					throw new SBCryptoProv.EElCryptoKeyError(88070, "Invalid secret key");
				}
				// The single top-level element must be constructed; primitive input is rejected
				// with 88070.
				if ((keyTag.Count != 1) || !(keyTag.GetField(0).IsConstrained))
				{
					throw new SBCryptoProv.EElCryptoKeyError(88070, "Invalid secret key");
				}
				TElASN1CustomTag field;
				
				field = keyTag.GetField(0);
				if (!(field is TElASN1ConstrainedTag))
				{
					throw new SBCryptoProv.EElCryptoKeyError(88070, "Invalid secret key");
				}
				TElASN1ConstrainedTag seq;
				
				seq = (TElASN1ConstrainedTag)field;
				// Wrapper case: INTEGER, SEQUENCE of two OIDs, OCTET STRING. The OCTET STRING is
				// parsed as the inner structure, the second OID becomes the curve, and seq
				// switches to the inner SEQUENCE so the checks below apply to it.
				if ((seq.Count == 3) && (seq.GetField(0).CheckType(2, false)) && (seq.GetField(1).CheckType(48, true)) && (((TElASN1ConstrainedTag)seq.GetField(1)).Count == 2) && (((TElASN1ConstrainedTag)seq.GetField(1)).GetField(0).CheckType(6, false)) && (((TElASN1ConstrainedTag)seq.GetField(1)).GetField(1).CheckType(6, false)) && (seq.GetField(2).CheckType(4, false)))
				{
					keyData = ((TElASN1SimpleTag)seq.GetField(2)).Content;
					if (!(innerTag.LoadFromBuffer(keyData)))
					{
						throw new SBCryptoProv.EElCryptoKeyError(88070, "Invalid secret key");
					}
					if ((innerTag.Count != 1) || !(innerTag.GetField(0).CheckType(48, true)))
					{
						throw new SBCryptoProv.EElCryptoKeyError(88070, "Invalid secret key");
					}
					SetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE, ((TElASN1SimpleTag)((TElASN1ConstrainedTag)seq.GetField(1)).GetField(1)).Content);
					seq = (TElASN1ConstrainedTag)innerTag.GetField(0);
				}
				// Whichever path led here, seq must be a SEQUENCE with at least two children,
				// starting with INTEGER and OCTET STRING.
				if (!(seq.CheckType(48, true)) || (seq.Count < 2) || !(seq.GetField(0).CheckType(2, false)) || !(seq.GetField(1).CheckType(4, false)))
				{
					throw new SBCryptoProv.EElCryptoKeyError(88070, "Invalid secret key");
				}
				int version;
				
				version = SBASN1Tree.__Global.ASN1ReadInteger((TElASN1SimpleTag)seq.GetField(0));
				// Only version 1 is accepted; an INTEGER of 0 here fails even when the rest is
				// well formed.
				if (version != 1)
				{
					throw new SBCryptoProv.EElCryptoKeyError(88070, "Invalid secret key");
				}
				keyData = SBBufferUtils.__Global.CloneArray(((TElASN1SimpleTag)seq.GetField(1)).Content);
				// Stores the scalar through SetKeyProp, which keeps its own copy and clears the
				// validity cache.
				SetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_D, keyData);
				hasSecret = true;
				// Optional fields from index 2 on: a [1] element (tag 161) must hold exactly one
				// BIT STRING, which becomes the public point, and a [0] element (tag 160) holding
				// one OID sets the curve; other tags are skipped. ExportSecret writes [0] before
				// [1], so the curve is in place before SetKeyProp(EC_Q) decodes the point.
				if (seq.Count > 2)
				{
					last = seq.Count - 1;
					index = 2;
					if (index <= last)
					{
						last = last + 1;
						do
						{
							if (seq.GetField(index).CheckType(161, true))
							{
								field = seq.GetField(index);
								if (!(field is TElASN1ConstrainedTag))
								{
									throw new SBCryptoProv.EElCryptoKeyError(88070, "Invalid secret key");
								}
								seq = (TElASN1ConstrainedTag)field;
								if ((seq.Count != 1) || !(seq.GetField(0).CheckType(3, false)))
								{
									throw new SBCryptoProv.EElCryptoKeyError(88070, "Invalid secret key");
								}
								// The BIT STRING content passes through TrimLeadingZeros before it
								// is stored as EC_Q, matching the zero byte ExportSecret puts in
								// front of the point.
								publicData = SBBufferUtils.__Global.TrimLeadingZeros(((TElASN1SimpleTag)seq.GetField(0)).Content);
								SetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_Q, publicData);
								// hasPublic is only raised here, never lowered, so an empty BIT
								// STRING leaves the previous public state as it was.
								hasPublic = hasPublic || (publicData != null ? publicData.Length : 0) > 0;
							}
							else if (seq.GetField(index).CheckType(160, true))
							{
								if ((((TElASN1ConstrainedTag)seq.GetField(index)).Count == 1) && (((TElASN1ConstrainedTag)seq.GetField(index)).GetField(0).CheckType(6, false)))
								{
									byte[] curveOid;
									
									curveOid = ((TElASN1SimpleTag)((TElASN1ConstrainedTag)seq.GetField(index)).GetField(0)).Content;
									SetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE, curveOid);
								}
							}
							index = index + 1;
						}
						while (!(index == last));
					}
				}
			}
			finally
			{
				// Both trees and both working arrays are freed even when parsing throws; keyData
				// is the copy of D given to SetKeyProp, which stored a copy of its own.
				obj = keyTag;
				SBUtils.__Global.FreeAndNil(ref obj);
				keyTag = (TElASN1ConstrainedTag)(obj);
				obj = innerTag;
				SBUtils.__Global.FreeAndNil(ref obj);
				innerTag = (TElASN1ConstrainedTag)(obj);
				SBUtils.__Global.ReleaseArray(ref publicData);
				SBUtils.__Global.ReleaseArray(ref keyData);
			}
		}

		/// <summary>
		/// Writes the public point; when hasPublic is false it reports size 0 and writes nothing.
		/// With STD_FORMAT it produces SEQUENCE { algorithm identifier, OCTET STRING point }, the
		/// layout ImportPublic reads in that mode, and a size of 0 turns the call into a size
		/// estimate. Without it, the encoded point from GetKeyProp(EC_Q) is copied as it is.
		/// </summary>
		public override void ExportPublic(ref byte[] buffer, int startIndex, ref int size, TElCPParameters parameters = null)
		{
			byte[] qData;
			BuiltInECCryptoKey self;
			
			qData = null;
			self = this;
			try
			{
				if (!(hasPublic))
				{
					size = 0;
					return;
				}
				if (SBCryptoProvUtils.__Global.GetBoolParameter(parameters, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, false))
				{
					qData = GetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_Q, null);
					// Estimate only: identifier size plus 32 bytes of slack for the outer headers
					// plus the point length; a 40-byte identifier and a 65-byte point give 137.
					if (size == 0)
					{
						size = self.EstimateAlgorithmIdentifierSize();
						size = size + 32 + (qData != null ? qData.Length : 0);
					}
					else
					{
						byte[] algIdData;
						TElASN1ConstrainedTag seq;
						
						algIdData = self.SaveAlgorithmIdentifier();
						seq = new TElASN1ConstrainedTag();
						try
						{
							seq.TagId = (byte)48;
							TElASN1SimpleTag field;
							
							// WriteHeader false makes the saved identifier bytes appear as they
							// are as the first child, without another tag around them.
							field = (TElASN1SimpleTag)seq.GetField(seq.AddField(false));
							field.Content = algIdData;
							field.WriteHeader = false;
							field = (TElASN1SimpleTag)seq.GetField(seq.AddField(false));
							field.TagId = (byte)4;
							field.Content = qData;
							// SaveToBuffer updates size; a false result is raised as 88080.
							if (!(seq.SaveToBuffer(ref buffer, ref size)))
							{
								throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88080, "Buffer too small");
							}
						}
						finally
						{
							object obj;
							
							obj = seq;
							SBUtils.__Global.FreeAndNil(ref obj);
							seq = (TElASN1ConstrainedTag)(obj);
						}
					}
				}
				else
				{
					qData = GetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_Q, null);
					// If the point does not fit, size is set to the needed length and nothing is
					// written, so the caller can retry with a larger buffer; a 65-byte point with
					// size 33 returns with size 65.
					if ((qData != null ? qData.Length : 0) > size)
					{
						size = (qData != null ? qData.Length : 0);
						return;
					}
					// size ends as the number of bytes copied to buffer at startIndex.
					size = (qData != null ? qData.Length : 0);
					SBBufferUtils.__Global.SBMove(qData, 0, buffer, startIndex, size);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref qData);
			}
		}

		/// <summary>
		/// Builds SEQUENCE { INTEGER 1, OCTET STRING d, optional [0] { curve OID }, [1] { BIT
		/// STRING } } and writes it either bare or, with STD_FORMAT, wrapped as SEQUENCE {
		/// algorithm identifier, OCTET STRING structure }. Nothing is written and size becomes 0
		/// when hasSecret is false.
		/// </summary>
		public override void ExportSecret(ref byte[] buffer, int startIndex, ref int size, TElCPParameters parameters = null)
		{
			BuiltInECCryptoKey self;
			byte[] bitStringData;
			bool stdFormat;
			bool saveParams;
			byte[] dData;
			byte[] encoded;
			TElASN1ConstrainedTag keyTag;
			int publicIndex;
			int encodedSize;
			byte[] algIdData;
			TElASN1ConstrainedTag outerSeq;
			TElASN1SimpleTag field;
			
			self = this;
			bitStringData = null;
			if (!(hasSecret))
			{
				size = 0;
				return;
			}
			stdFormat = SBCryptoProvUtils.__Global.GetBoolParameter(parameters, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, false);
			saveParams = SBCryptoProvUtils.__Global.GetBoolParameter(parameters, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_SAVE_EC_PK_PARAMS, false);
			dData = GetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_D, null);
			encoded = GetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_Q, null);
			// The BIT STRING content is one zero byte followed by the encoded point: a 65-byte
			// point gives 66 bytes, and a key without a public point gives the single zero byte.
			SBUtils.__Global.SetLength(ref bitStringData, (encoded != null ? encoded.Length : 0) + 1);
			bitStringData[0] = 0;
			SBBufferUtils.__Global.SBMove(encoded, 0, bitStringData, 1, (encoded != null ? encoded.Length : 0));
			keyTag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				keyTag.AddField(true);
				TElASN1ConstrainedTag seq;
				
				seq = (TElASN1ConstrainedTag)keyTag.GetField(0);
				seq.TagId = (byte)48;
				seq.AddField(false);
				SBASN1Tree.__Global.ASN1WriteInteger((TElASN1SimpleTag)seq.GetField(0), 1);
				seq.AddField(false);
				seq.GetField(1).TagId = (byte)4;
				((TElASN1SimpleTag)seq.GetField(1)).Content = SBBufferUtils.__Global.CloneArray(dData);
				// The [0] curve field is added only for a TElBuiltInCryptoProvider with a
				// non-empty curve OID when either the provider option or the SAVE_EC_PK_PARAMS
				// parameter is set; publicIndex records whether the [1] field lands at position 2
				// or 3.
				if ((FCryptoProvider is TElBuiltInCryptoProvider) && (domainParams.CurveOID != null ? domainParams.CurveOID.Length : 0) > 0 && ((FCryptoProvider.Options as TElBuiltInCryptoProviderOptions).SaveECPrivateKeyParameters || (saveParams)))
				{
					seq.AddField(true);
					seq.GetField(2).TagId = (byte)160;
					((TElASN1ConstrainedTag)seq.GetField(2)).AddField(false);
					((TElASN1SimpleTag)((TElASN1ConstrainedTag)seq.GetField(2)).GetField(0)).TagId = (byte)6;
					((TElASN1SimpleTag)((TElASN1ConstrainedTag)seq.GetField(2)).GetField(0)).Content = domainParams.CurveOID;
					publicIndex = 3;
				}
				else
				{
					publicIndex = 2;
				}
				// The [1] field is written in every case, including for a key without a public
				// point.
				seq.AddField(true);
				seq.GetField(publicIndex).TagId = (byte)161;
				// seq now refers to the [1] element, so the following lines fill its BIT STRING
				// child.
				seq = (TElASN1ConstrainedTag)seq.GetField(publicIndex);
				seq.AddField(false);
				seq.GetField(0).TagId = (byte)3;
				((TElASN1SimpleTag)seq.GetField(0)).Content = bitStringData;
				if (stdFormat)
				{
					// The private key structure is encoded into encoded with the same two-pass
					// sizing, replacing the point bytes encoded held before.
					encodedSize = 0;
					keyTag.GetField(0).SaveToBuffer(ref encoded, ref encodedSize);
					SBUtils.__Global.SetLength(ref encoded, encodedSize);
					keyTag.GetField(0).SaveToBuffer(ref encoded, ref encodedSize);
					SBUtils.__Global.SetLength(ref encoded, encodedSize);
					// Same estimate rule as ExportPublic: identifier size plus 32 plus the encoded
					// structure length.
					if (size == 0)
					{
						size = self.EstimateAlgorithmIdentifierSize();
						size = size + 32 + (encoded != null ? encoded.Length : 0);
					}
					else
					{
						algIdData = self.SaveAlgorithmIdentifier();
						outerSeq = new TElASN1ConstrainedTag();
						try
						{
							outerSeq.TagId = (byte)48;
							field = (TElASN1SimpleTag)outerSeq.GetField(outerSeq.AddField(false));
							field.Content = algIdData;
							field.WriteHeader = false;
							field = (TElASN1SimpleTag)outerSeq.GetField(outerSeq.AddField(false));
							field.TagId = (byte)4;
							field.Content = encoded;
							if (!(outerSeq.SaveToBuffer(ref buffer, ref size)))
							{
								throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88080, "Buffer too small");
							}
						}
						finally
						{
							object obj;
							
							obj = outerSeq;
							SBUtils.__Global.FreeAndNil(ref obj);
							outerSeq = (TElASN1ConstrainedTag)(obj);
						}
					}
				}
				else
				{
					// encoded is sized to the caller's size and SaveToBuffer updates size. On
					// success the bytes are copied to buffer at startIndex; on failure a null
					// buffer raises nothing, returning with the size SaveToBuffer reported, while
					// a non-null buffer raises 88080.
					SBUtils.__Global.SetLength(ref encoded, size);
					if (keyTag.GetField(0).SaveToBuffer(ref encoded, ref size))
						SBBufferUtils.__Global.SBMove(encoded, 0, buffer, startIndex, size);
					else if (buffer != null)
					{
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88080, "Buffer too small");
					}
				}
			}
			finally
			{
				object obj;
				
				obj = keyTag;
				SBUtils.__Global.FreeAndNil(ref obj);
				keyTag = (TElASN1ConstrainedTag)(obj);
				// The working copies of D and of the BIT STRING content are released even when
				// encoding throws.
				SBUtils.__Global.ReleaseArray(ref bitStringData);
				SBUtils.__Global.ReleaseArray(ref dData);
			}
		}

		/// <summary>
		/// Produces a separate key on the same provider. The curve OID is copied when set; explicit
		/// parameters are copied only when Curve equals 25088 and no OID is present, so a key with
		/// an OID relies on it alone. Coordinates, scalar, encodedQ, strictValidation,
		/// hashAlgorithm, the curve-form flags, rawPointFormat and the validity cache are copied;
		/// compressPoints and hybridPoints are not and start false in the new key.
		/// </summary>
		public override TElCustomCryptoKey Clone(TElCPParameters parameters = null)
		{
			BuiltInECCryptoKey key;
			
			key = new BuiltInECCryptoKey(FCryptoProvider);
			key.hasPublic = hasPublic;
			key.hasSecret = hasSecret;
			if ((domainParams.CurveOID != null ? domainParams.CurveOID.Length : 0) > 0)
				key.domainParams.CurveOID = SBBufferUtils.__Global.CloneArray(domainParams.CurveOID);
			if ((domainParams.Curve == 25088) && ((domainParams.CurveOID != null ? domainParams.CurveOID.Length : 0) == 0))
			{
				key.domainParams.Field = domainParams.Field;
				key.domainParams.FieldType = domainParams.FieldType;
				// Field types other than 24577 take the M and K1 to K4 values instead of P.
				if (domainParams.FieldType == 24577)
					key.domainParams.P = SBBufferUtils.__Global.CloneArray(domainParams.P);
				else
				{
					key.domainParams.M = domainParams.M;
					key.domainParams.K1 = domainParams.K1;
					key.domainParams.K2 = domainParams.K2;
					key.domainParams.K3 = domainParams.K3;
					key.domainParams.K4 = domainParams.K4;
				}
				key.domainParams.A = SBBufferUtils.__Global.CloneArray(domainParams.A);
				key.domainParams.B = SBBufferUtils.__Global.CloneArray(domainParams.B);
				key.domainParams.N = SBBufferUtils.__Global.CloneArray(domainParams.N);
				key.domainParams.X = SBBufferUtils.__Global.CloneArray(domainParams.X);
				key.domainParams.Y = SBBufferUtils.__Global.CloneArray(domainParams.Y);
				key.domainParams.H = domainParams.H;
				key.domainParams.Seed = SBBufferUtils.__Global.CloneArray(domainParams.Seed);
			}
			key.qX = SBBufferUtils.__Global.CloneArray(qX);
			key.qY = SBBufferUtils.__Global.CloneArray(qY);
			key.encodedQ = SBBufferUtils.__Global.CloneArray(encodedQ);
			key.secretD = SBBufferUtils.__Global.CloneArray(secretD);
			key.strictValidation = strictValidation;
			key.hashAlgorithm = hashAlgorithm;
			key.implicitCurve = implicitCurve;
			key.specifiedCurve = specifiedCurve;
			key.rawPointFormat = rawPointFormat;
			if (rawPointFormat)
				key.encodedQ = SBBufferUtils.__Global.CloneArray(encodedQ);
			// The validity cache goes along with the material, so the clone answers GetIsValid
			// without rechecking.
			key.validityCached = validityCached;
			key.cachedValidity = cachedValidity;
			return key;
		}

		/// <summary>
		/// Full clone followed by ClearSecret, which empties secretD, clears hasSecret and resets
		/// the clone's validity cache; the original key keeps its secret.
		/// </summary>
		public override TElCustomCryptoKey ClonePublic(TElCPParameters parameters = null)
		{
			TElCustomCryptoKey result;
			BuiltInECCryptoKey key;
			
			result = Clone(parameters);
			key = result as BuiltInECCryptoKey;
			key.ClearSecret();
			return result;
		}

		/// <summary>
		/// Clears only the coordinates; encodedQ stays, but GetKeyProp(EC_Q) returns it only while
		/// hasPublic is true.
		/// </summary>
		public override void ClearPublic()
		{
			hasPublic = false;
			SBUtils.__Global.SetLength(ref qX, 0);
			SBUtils.__Global.SetLength(ref qY, 0);
			validityCached = false;
			cachedValidity = false;
		}

		/// <summary>
		/// secretD is truncated to length 0, and the cache is cleared because validity depended on
		/// it.
		/// </summary>
		public override void ClearSecret()
		{
			hasSecret = false;
			SBUtils.__Global.SetLength(ref secretD, 0);
			validityCached = false;
			cachedValidity = false;
		}

		/// <summary>
		/// Central reader for key properties. The result starts as a copy of defaultValue, or as an
		/// empty array when the default is null or empty, and branches that find no data leave it
		/// so, giving callers their default for absent values. Most branches return copies of
		/// internal arrays; identifiers not handled here go to base.GetKeyProp.
		/// </summary>
		public override byte[] GetKeyProp(byte[] propId, byte[] defaultValue = null)
		{
			byte[] result;
			
			result = defaultValue;
			if ((result != null ? result.Length : 0) > 0)
				result = SBBufferUtils.__Global.CloneArray(defaultValue);
			else
				result = SBUtils.__Global.EmptyArray();
			if (SBBufferUtils.__Global.CompareContent(propId, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_STRICT_VALIDATION))
				result = SBCryptoProvUtils.__Global.GetBufferFromBool(strictValidation);
			else if (SBBufferUtils.__Global.CompareContent(propId, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE))
				result = SBBufferUtils.__Global.CloneArray(domainParams.CurveOID);
			else if (SBBufferUtils.__Global.CompareContent(propId, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT))
				result = SBCryptoProvUtils.__Global.GetBufferFromInteger(domainParams.Curve);
			else if (SBBufferUtils.__Global.CompareContent(propId, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD))
			{
				// Only the Field value 24832 maps to an OID here; any other value returns the
				// default.
				if (domainParams.Field == 24832)
					result = (byte[])(SBConstants.__Global.SB_OID_FLD_CUSTOM);
			}
			else if (SBBufferUtils.__Global.CompareContent(propId, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_INT))
				result = SBCryptoProvUtils.__Global.GetBufferFromInteger(domainParams.Field);
			else if (SBBufferUtils.__Global.CompareContent(propId, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_BITS))
				result = SBCryptoProvUtils.__Global.GetBufferFromInteger(domainParams.FieldBits);
			else if (SBBufferUtils.__Global.CompareContent(propId, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_SUBGROUP_BITS))
				result = SBCryptoProvUtils.__Global.GetBufferFromInteger(domainParams.SubgroupBits);
			else if (SBBufferUtils.__Global.CompareContent(propId, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_TYPE))
			{
				// Field types other than the two known values fall back to the default.
				if (domainParams.FieldType == 24577)
					result = (byte[])(SBConstants.__Global.SB_OID_FLD_TYPE_FP);
				else if (domainParams.FieldType == 24578)
					result = (byte[])(SBConstants.__Global.SB_OID_FLD_TYPE_F2M);
			}
			else if (SBBufferUtils.__Global.CompareContent(propId, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_TYPE_INT))
				result = SBCryptoProvUtils.__Global.GetBufferFromInteger(domainParams.FieldType);
			else if (SBBufferUtils.__Global.CompareContent(propId, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_H))
				result = SBCryptoProvUtils.__Global.GetBufferFromInteger(domainParams.H);
			else if (SBBufferUtils.__Global.CompareContent(propId, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_K1))
				result = SBCryptoProvUtils.__Global.GetBufferFromInteger(domainParams.K1);
			else if (SBBufferUtils.__Global.CompareContent(propId, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_K2))
				result = SBCryptoProvUtils.__Global.GetBufferFromInteger(domainParams.K2);
			else if (SBBufferUtils.__Global.CompareContent(propId, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_K3))
				result = SBCryptoProvUtils.__Global.GetBufferFromInteger(domainParams.K3);
			else if (SBBufferUtils.__Global.CompareContent(propId, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_K4))
				result = SBCryptoProvUtils.__Global.GetBufferFromInteger(domainParams.K4);
			else if (SBBufferUtils.__Global.CompareContent(propId, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_M))
				result = SBCryptoProvUtils.__Global.GetBufferFromInteger(domainParams.M);
			else if (SBBufferUtils.__Global.CompareContent(propId, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_P))
			{
				if ((domainParams.P != null ? domainParams.P.Length : 0) > 0)
					result = SBBufferUtils.__Global.CloneArray(domainParams.P);
			}
			else if (SBBufferUtils.__Global.CompareContent(propId, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_A))
			{
				if ((domainParams.A != null ? domainParams.A.Length : 0) > 0)
					result = SBBufferUtils.__Global.CloneArray(domainParams.A);
			}
			else if (SBBufferUtils.__Global.CompareContent(propId, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_B))
			{
				if ((domainParams.B != null ? domainParams.B.Length : 0) > 0)
					result = SBBufferUtils.__Global.CloneArray(domainParams.B);
			}
			else if (SBBufferUtils.__Global.CompareContent(propId, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_N))
			{
				if ((domainParams.N != null ? domainParams.N.Length : 0) > 0)
					result = SBBufferUtils.__Global.CloneArray(domainParams.N);
			}
			else if (SBBufferUtils.__Global.CompareContent(propId, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_X))
			{
				if ((domainParams.X != null ? domainParams.X.Length : 0) > 0)
					result = SBBufferUtils.__Global.CloneArray(domainParams.X);
			}
			else if (SBBufferUtils.__Global.CompareContent(propId, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_Y))
			{
				if ((domainParams.Y != null ? domainParams.Y.Length : 0) > 0)
					result = SBBufferUtils.__Global.CloneArray(domainParams.Y);
			}
			else
			{
				int size;
				
				// The base point is encoded from domainParams.X and Y with the current compression
				// flags in two PointToBuffer passes; if the first reports size 0, the default is
				// returned unchanged.
				if (SBBufferUtils.__Global.CompareContent(propId, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_BP))
				{
					if ((domainParams.X != null ? domainParams.X.Length : 0) > 0 && (domainParams.Y != null ? domainParams.Y.Length : 0) > 0)
					{
						size = 0;
						SBECCommon.__Global.PointToBuffer(domainParams.X, domainParams.Y, domainParams, ref result, ref size, compressPoints, hybridPoints);
						if (size == 0)
							return result;
						SBUtils.__Global.SetLength(ref result, size);
						SBECCommon.__Global.PointToBuffer(domainParams.X, domainParams.Y, domainParams, ref result, ref size, compressPoints, hybridPoints);
						SBUtils.__Global.SetLength(ref result, size);
					}
				}
				else if (SBBufferUtils.__Global.CompareContent(propId, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_QX))
				{
					if (hasPublic && (qX != null ? qX.Length : 0) > 0)
						result = SBBufferUtils.__Global.CloneArray(qX);
				}
				else if (SBBufferUtils.__Global.CompareContent(propId, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_QY))
				{
					if (hasPublic && (qY != null ? qY.Length : 0) > 0)
						result = SBBufferUtils.__Global.CloneArray(qY);
				}
				else if (SBBufferUtils.__Global.CompareContent(propId, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_Q))
				{
					// A cached encodedQ is returned as a copy first; otherwise the point is
					// encoded from qX/qY and the encoding cached in encodedQ. With raw point
					// format and empty coordinates, the stored raw bytes are returned instead.
					if (hasPublic)
					{
						if ((qX != null ? qX.Length : 0) > 0 && (qY != null ? qY.Length : 0) > 0)
						{
							if ((encodedQ != null ? encodedQ.Length : 0) > 0)
							{
								// A copy and not a reference, so a caller changing the result
								// cannot alter the cache.
								SBUtils.__Global.SetLength(ref result, encodedQ.Length);
								SBBufferUtils.__Global.SBMove(encodedQ, 0, result, 0, encodedQ.Length);
								return result;
							}
							size = 0;
							SBECCommon.__Global.PointToBuffer(qX, qY, domainParams, ref result, ref size, compressPoints, hybridPoints);
							if (size == 0)
								return result;
							SBUtils.__Global.SetLength(ref result, size);
							SBECCommon.__Global.PointToBuffer(qX, qY, domainParams, ref result, ref size, compressPoints, hybridPoints);
							SBUtils.__Global.SetLength(ref result, size);
							// Because of this cache, later changes to compressPoints or
							// hybridPoints do not affect EC_Q until QX, QY or EC_Q is set again or
							// the key is regenerated.
							SBUtils.__Global.SetLength(ref encodedQ, size);
							SBBufferUtils.__Global.SBMove(result, 0, encodedQ, 0, size);
						}
						else if (rawPointFormat && (encodedQ != null ? encodedQ.Length : 0) > 0)
							result = SBBufferUtils.__Global.CloneArray(encodedQ);
					}
				}
				else if (SBBufferUtils.__Global.CompareContent(propId, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_SEED))
					result = SBBufferUtils.__Global.CloneArray(domainParams.Seed);
				else if (SBBufferUtils.__Global.CompareContent(propId, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_D))
				{
					// The scalar is returned only while hasSecret is true, so a cleared key yields
					// the default.
					if (hasSecret && (secretD != null ? secretD.Length : 0) > 0)
						result = SBBufferUtils.__Global.CloneArray(secretD);
				}
				else if (SBBufferUtils.__Global.CompareContent(propId, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_COMPRESS_POINTS))
					result = SBCryptoProvUtils.__Global.GetBufferFromBool(compressPoints);
				else if (SBBufferUtils.__Global.CompareContent(propId, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_HYBRID_POINTS))
					result = SBCryptoProvUtils.__Global.GetBufferFromBool(hybridPoints);
				else if (SBBufferUtils.__Global.CompareContent(propId, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_RAW_POINT_FORMAT))
					result = SBCryptoProvUtils.__Global.GetBufferFromBool(rawPointFormat);
				else if (SBBufferUtils.__Global.CompareContent(propId, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_HASH_ALGORITHM))
					result = SBConstants.__Global.GetOIDByHashAlgorithm(hashAlgorithm);
				else
					result = base.GetKeyProp(propId, defaultValue);
			}
			return result;
		}

		/// <summary>
		/// Central writer for key properties, called by Generate, the import methods and
		/// LoadAlgorithmIdentifier. Each call clears the validity cache before any branch, because
		/// any property can change what GetIsValid reports. Most array values are copied with
		/// CloneArray, integer properties are read with GetIntegerPropFromBuffer using 0 as
		/// default, and identifiers not handled here go to base.SetKeyProp.
		/// </summary>
		public override void SetKeyProp(byte[] propId, byte[] value)
		{
			byte[] pointX;
			byte[] pointY;
			
			pointX = null;
			pointY = null;
			validityCached = false;
			cachedValidity = false;
			if (SBBufferUtils.__Global.CompareContent(propId, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_STRICT_VALIDATION))
			{
				bool strict;
				
				strict = SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false);
				if ((strict) && !(strictValidation))
				{
					validityCached = false;
					cachedValidity = false;
				}
				strictValidation = strict;
				return;
			}
			if (SBBufferUtils.__Global.CompareContent(propId, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE))
				domainParams.CurveOID = value;
			else if (SBBufferUtils.__Global.CompareContent(propId, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT))
				domainParams.Curve = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
			else if (SBBufferUtils.__Global.CompareContent(propId, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD))
			{
				// Only SB_OID_FLD_CUSTOM is accepted as a field OID; any other value throws 88069.
				if (SBBufferUtils.__Global.CompareContent(value, (byte[]) SBConstants.__Global.SB_OID_FLD_CUSTOM))
					domainParams.Field = 24832;
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88069, "Unknown elliptic curve field");
			}
			else if (SBBufferUtils.__Global.CompareContent(propId, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_INT))
				domainParams.Field = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
			else if (SBBufferUtils.__Global.CompareContent(propId, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_TYPE))
			{
				// The two known field-type OIDs map to 24577 and 24578, the values
				// CreateAlgorithmIdentifier and GetKeyProp test; other OIDs throw 88069.
				if (SBBufferUtils.__Global.CompareContent(value, (byte[]) SBConstants.__Global.SB_OID_FLD_TYPE_FP))
					domainParams.FieldType = 24577;
				else if (SBBufferUtils.__Global.CompareContent(value, (byte[]) SBConstants.__Global.SB_OID_FLD_TYPE_F2M))
					domainParams.FieldType = 24578;
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88069, "Unknown elliptic curve field");
			}
			else if (SBBufferUtils.__Global.CompareContent(propId, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_TYPE_INT))
				domainParams.FieldType = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
			else if (SBBufferUtils.__Global.CompareContent(propId, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_P))
				domainParams.P = SBBufferUtils.__Global.CloneArray(value);
			else if (SBBufferUtils.__Global.CompareContent(propId, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_M))
				domainParams.M = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
			else if (SBBufferUtils.__Global.CompareContent(propId, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_K1))
				domainParams.K1 = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
			else if (SBBufferUtils.__Global.CompareContent(propId, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_K2))
				domainParams.K2 = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
			else if (SBBufferUtils.__Global.CompareContent(propId, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_K3))
				domainParams.K3 = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
			else if (SBBufferUtils.__Global.CompareContent(propId, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_K4))
				domainParams.K4 = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
			else if (SBBufferUtils.__Global.CompareContent(propId, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_A))
				domainParams.A = SBBufferUtils.__Global.CloneArray(value);
			else if (SBBufferUtils.__Global.CompareContent(propId, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_B))
				domainParams.B = SBBufferUtils.__Global.CloneArray(value);
			else if (SBBufferUtils.__Global.CompareContent(propId, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_N))
				domainParams.N = SBBufferUtils.__Global.CloneArray(value);
			else if (SBBufferUtils.__Global.CompareContent(propId, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_H))
				domainParams.H = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
			else if (SBBufferUtils.__Global.CompareContent(propId, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_X))
				domainParams.X = SBBufferUtils.__Global.CloneArray(value);
			else if (SBBufferUtils.__Global.CompareContent(propId, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_Y))
				domainParams.Y = SBBufferUtils.__Global.CloneArray(value);
			else if (SBBufferUtils.__Global.CompareContent(propId, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_SEED))
				domainParams.Seed = SBBufferUtils.__Global.CloneArray(value);
			else
			{
				int xSize;
				int ySize;
				
				if (SBBufferUtils.__Global.CompareContent(propId, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_BP))
				{
					xSize = 0;
					ySize = 0;
					// Two BufferToPoint passes: the first reports coordinate sizes, and a zero for
					// either is treated as unusable input and raises 88069.
					SBECCommon.__Global.BufferToPoint(value, domainParams, ref pointX, ref xSize, ref pointY, ref ySize);
					if (xSize == 0 || ySize == 0)
					{
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88069, "Unsupported property value ({0})", 
SBStrUtils.__Global.UTF8ToStr((byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_BP));
					}
					SBUtils.__Global.SetLength(ref pointX, xSize);
					SBUtils.__Global.SetLength(ref pointY, ySize);
					SBECCommon.__Global.BufferToPoint(value, domainParams, ref pointX, ref xSize, ref pointY, ref ySize);
					SBUtils.__Global.SetLength(ref pointX, xSize);
					SBUtils.__Global.SetLength(ref pointY, ySize);
					domainParams.X = pointX;
					domainParams.Y = pointY;
				}
				else if (SBBufferUtils.__Global.CompareContent(propId, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_QX))
				{
					// Setting one coordinate discards the cached encoding, and hasPublic turns
					// true only once both coordinates are non-empty; setting QX alone on an empty
					// key leaves hasPublic false until QY follows.
					qX = SBBufferUtils.__Global.CloneArray(value);
					SBUtils.__Global.SetLength(ref encodedQ, 0);
					{
						BuiltInECCryptoKey self;
						
						self = this;
						self.hasPublic = (qX != null ? qX.Length : 0) > 0 && (qY != null ? qY.Length : 0) > 0;
						return;
					}
				}
				else if (SBBufferUtils.__Global.CompareContent(propId, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_QY))
				{
					qY = SBBufferUtils.__Global.CloneArray(value);
					SBUtils.__Global.SetLength(ref encodedQ, 0);
					{
						BuiltInECCryptoKey self;
						
						self = this;
						self.hasPublic = (qX != null ? qX.Length : 0) > 0 && (qY != null ? qY.Length : 0) > 0;
						return;
					}
				}
				else if (SBBufferUtils.__Global.CompareContent(propId, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_Q))
				{
					xSize = 0;
					ySize = 0;
					// Empty input is ignored and leaves the current point in place.
					if ((value != null ? value.Length : 0) < 1)
						return;
					// Raw point format stores the bytes as given and marks the key public without
					// decoding, leaving qX and qY as they were.
					if (rawPointFormat)
					{
						SBUtils.__Global.SetLength(ref encodedQ, value.Length);
						SBBufferUtils.__Global.SBMove(value, 0, encodedQ, 0, value.Length);
						hasPublic = true;
						return;
					}
					byte pointFormat;
					
					pointFormat = value[0];
					// Sizing pass; a zero coordinate size raises 88069, with the "Unknown elliptic
					// curve" message when domainParams fails Check, so a point given before its
					// curve is reported differently from a bad encoding.
					SBECCommon.__Global.BufferToPoint(value, domainParams, ref qX, ref xSize, ref qY, ref ySize);
					if (xSize == 0 || ySize == 0)
					{
						if (!(domainParams.Check()))
							throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88069, "Unsupported property value ({0}): Unknown elliptic curve", 
SBStrUtils.__Global.UTF8ToStr((byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_Q));
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88069, "Unsupported property value ({0})", 
SBStrUtils.__Global.UTF8ToStr((byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_Q));
					}
					SBUtils.__Global.SetLength(ref qX, xSize);
					SBUtils.__Global.SetLength(ref qY, ySize);
					SBECCommon.__Global.BufferToPoint(value, domainParams, ref qX, ref xSize, ref qY, ref ySize);
					SBUtils.__Global.SetLength(ref qX, xSize);
					SBUtils.__Global.SetLength(ref qY, ySize);
					hasPublic = (qX != null ? qX.Length : 0) > 0 && (qY != null ? qY.Length : 0) > 0;
					// The received bytes are kept as encodedQ, so GetKeyProp(EC_Q) returns exactly
					// what was set and not a re-encoding.
					SBUtils.__Global.SetLength(ref encodedQ, value.Length);
					SBBufferUtils.__Global.SBMove(value, 0, encodedQ, 0, value.Length);
					// The first byte sets the stored encoding flags: 2 or 3 turns compressPoints
					// on and leaves hybridPoints as it was, 6 or 7 turns both on, and any other
					// byte, such as 4, turns both off. A 33-byte value starting with 3 thus sets
					// compressPoints.
					if ((pointFormat == 2) || (pointFormat == 3))
						compressPoints = true;
					else if ((pointFormat == 6) || (pointFormat == 7))
					{
						compressPoints = true;
						hybridPoints = true;
					}
					else
					{
						compressPoints = false;
						hybridPoints = false;
					}
				}
				else if (SBBufferUtils.__Global.CompareContent(propId, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_D))
				{
					secretD = SBBufferUtils.__Global.CloneArray(value);
					{
						BuiltInECCryptoKey self;
						
						self = this;
						// hasSecret follows whether the copied value is non-empty, so setting an
						// empty D clears the secret state.
						self.hasSecret = (secretD != null ? secretD.Length : 0) > 0;
						return;
					}
				}
				else if (SBBufferUtils.__Global.CompareContent(propId, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_COMPRESS_POINTS))
					compressPoints = SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false);
				else if (SBBufferUtils.__Global.CompareContent(propId, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_HYBRID_POINTS))
					hybridPoints = SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false);
				else if (SBBufferUtils.__Global.CompareContent(propId, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_RAW_POINT_FORMAT))
					rawPointFormat = SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false);
				else if (SBBufferUtils.__Global.CompareContent(propId, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_HASH_ALGORITHM))
					hashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(value);
				else
					base.SetKeyProp(propId, value);
			}
			// Releases the temporaries of the EC_BP branch; the branches that return early never
			// allocate them.
			SBUtils.__Global.ReleaseArray(ref pointX);
			SBUtils.__Global.ReleaseArray(ref pointY);
		}

		public override bool AsyncOperationFinished()
		{
			// Reports false on every call; nothing in this class starts asynchronous work.
			return false;
		}

		/// <summary>
		/// Compares curve, parameters, D (unless publicOnly) and the public coordinates. In raw point
		/// format the stored encoding is compared as well, because qX and qY are empty there.
		/// </summary>
		public override bool Equals(SBCryptoProv.TElCustomCryptoKey source, bool publicOnly, TElCPParameters parameters = null)
		{
			byte[] other;
			BuiltInECCryptoKey self;
			bool result = default(bool);
			
			other = null;
			self = this;
			try
			{
				result = false;
				// Each comparison below checks lengths before CompareMem and is skipped once
				// result is false, so the first mismatch decides; null and empty arrays both count
				// as length 0.
				if (self.Algorithm != source.Algorithm)
				{
					return result;
				}
				// Curves are compared by their integer identifier, read through GetKeyProp on both
				// sides.
				result = SBBufferUtils.__Global.CompareContent(GetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT, null), source.GetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT, null));
				other = source.GetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_P, null);
				// Local domainParams values are compared with what source.GetKeyProp returns; for
				// another key of this class an unset P comes back as an empty array, so two keys
				// without P still match here.
				result = result && ((domainParams.P != null ? domainParams.P.Length : 0) == (other != null ? other.Length : 0)) && SBBufferUtils.__Global.CompareMem(domainParams.P, 0, other, 0, (domainParams.P != null ? domainParams.P.Length : 0));
				other = source.GetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_A, null);
				result = result && ((domainParams.A != null ? domainParams.A.Length : 0) == (other != null ? other.Length : 0)) && SBBufferUtils.__Global.CompareMem(domainParams.A, 0, other, 0, (domainParams.A != null ? domainParams.A.Length : 0));
				other = source.GetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_B, null);
				result = result && ((domainParams.B != null ? domainParams.B.Length : 0) == (other != null ? other.Length : 0)) && SBBufferUtils.__Global.CompareMem(domainParams.B, 0, other, 0, (domainParams.B != null ? domainParams.B.Length : 0));
				other = source.GetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_N, null);
				result = result && ((domainParams.N != null ? domainParams.N.Length : 0) == (other != null ? other.Length : 0)) && SBBufferUtils.__Global.CompareMem(domainParams.N, 0, other, 0, (domainParams.N != null ? domainParams.N.Length : 0));
				other = source.GetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_X, null);
				result = result && ((domainParams.X != null ? domainParams.X.Length : 0) == (other != null ? other.Length : 0)) && SBBufferUtils.__Global.CompareMem(domainParams.X, 0, other, 0, (domainParams.X != null ? domainParams.X.Length : 0));
				other = source.GetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_Y, null);
				result = result && ((domainParams.Y != null ? domainParams.Y.Length : 0) == (other != null ? other.Length : 0)) && SBBufferUtils.__Global.CompareMem(domainParams.Y, 0, other, 0, (domainParams.Y != null ? domainParams.Y.Length : 0));
				other = source.GetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_D, null);
				// With publicOnly the scalar comparison is skipped entirely.
				result = result && (publicOnly || ((secretD != null ? secretD.Length : 0) == (other != null ? other.Length : 0)) && SBBufferUtils.__Global.CompareMem(secretD, 0, other, 0, (secretD != null ? secretD.Length : 0)));
				other = source.GetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_QX, null);
				result = result && ((qX != null ? qX.Length : 0) == (other != null ? other.Length : 0)) && SBBufferUtils.__Global.CompareMem(qX, 0, other, 0, (qX != null ? qX.Length : 0));
				other = source.GetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_QY, null);
				result = result && ((qY != null ? qY.Length : 0) == (other != null ? other.Length : 0)) && SBBufferUtils.__Global.CompareMem(qY, 0, other, 0, (qY != null ? qY.Length : 0));
				if (rawPointFormat)
				{
					other = source.GetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_Q, null);
					result = result && ((encodedQ != null ? encodedQ.Length : 0) == (other != null ? other.Length : 0)) && SBBufferUtils.__Global.CompareMem(encodedQ, 0, other, 0, (encodedQ != null ? encodedQ.Length : 0));
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref other);
			}
			return result;
		}

		/// <summary>
		/// Compares the same items as Equals except the secret scalar and the raw encoded point:
		/// curve identifier, explicit parameters and public coordinates must all agree.
		/// </summary>
		public override bool Matches(SBCryptoProv.TElCustomCryptoKey source, TElCPParameters parameters = null)
		{
			byte[] other;
			BuiltInECCryptoKey self;
			bool result = default(bool);
			
			other = null;
			self = this;
			try
			{
				result = false;
				if (self.Algorithm != source.Algorithm)
				{
					return result;
				}
				result = SBBufferUtils.__Global.CompareContent(GetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT, null), source.GetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT, null));
				other = source.GetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_P, null);
				result = result && ((domainParams.P != null ? domainParams.P.Length : 0) == (other != null ? other.Length : 0)) && SBBufferUtils.__Global.CompareMem(domainParams.P, 0, other, 0, (domainParams.P != null ? domainParams.P.Length : 0));
				other = source.GetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_A, null);
				result = result && ((domainParams.A != null ? domainParams.A.Length : 0) == (other != null ? other.Length : 0)) && SBBufferUtils.__Global.CompareMem(domainParams.A, 0, other, 0, (domainParams.A != null ? domainParams.A.Length : 0));
				other = source.GetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_B, null);
				result = result && ((domainParams.B != null ? domainParams.B.Length : 0) == (other != null ? other.Length : 0)) && SBBufferUtils.__Global.CompareMem(domainParams.B, 0, other, 0, (domainParams.B != null ? domainParams.B.Length : 0));
				other = source.GetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_N, null);
				result = result && ((domainParams.N != null ? domainParams.N.Length : 0) == (other != null ? other.Length : 0)) && SBBufferUtils.__Global.CompareMem(domainParams.N, 0, other, 0, (domainParams.N != null ? domainParams.N.Length : 0));
				other = source.GetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_X, null);
				result = result && ((domainParams.X != null ? domainParams.X.Length : 0) == (other != null ? other.Length : 0)) && SBBufferUtils.__Global.CompareMem(domainParams.X, 0, other, 0, (domainParams.X != null ? domainParams.X.Length : 0));
				other = source.GetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_Y, null);
				result = result && ((domainParams.Y != null ? domainParams.Y.Length : 0) == (other != null ? other.Length : 0)) && SBBufferUtils.__Global.CompareMem(domainParams.Y, 0, other, 0, (domainParams.Y != null ? domainParams.Y.Length : 0));
				other = source.GetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_QX, null);
				result = result && ((qX != null ? qX.Length : 0) == (other != null ? other.Length : 0)) && SBBufferUtils.__Global.CompareMem(qX, 0, other, 0, (qX != null ? qX.Length : 0));
				other = source.GetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_QY, null);
				result = result && ((qY != null ? qY.Length : 0) == (other != null ? other.Length : 0)) && SBBufferUtils.__Global.CompareMem(qY, 0, other, 0, (qY != null ? qY.Length : 0));
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref other);
			}
			return result;
		}

        /// <summary>
        /// Returns the shared metaclass instance used to create keys of this type generically.
        /// </summary>
        public override SBCryptoProv.TElCustomCryptoKey.MetaClass GetMetaClass() { return BuiltInECCryptoKeyMetaClass.Instance; }
        public sealed class BuiltInECCryptoKeyMetaClass : SBCryptoProvBuiltIn.TElBuiltInCryptoKey.MetaClass
        {
			public BuiltInECCryptoKeyMetaClass()
			{
			}
			
			public override System.Type get_ActualType()
			{
				return typeof(BuiltInECCryptoKey);
			}
			
            /// <summary>
            /// Single shared instance, returned by GetMetaClass.
            /// </summary>
            internal static readonly BuiltInECCryptoKeyMetaClass Instance = new BuiltInECCryptoKeyMetaClass();
			static BuiltInECCryptoKeyMetaClass()
			{
			}
			
			public override object @new(TElCustomCryptoProvider provider)
			{
				return new BuiltInECCryptoKey(provider);
			}
        }
    }
}
