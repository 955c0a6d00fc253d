/*
 * Implements an elliptic-curve key for a built-in crypto provider. It holds the curve domain
 * parameters, the public point as X/Y coordinates plus a cached encoded form, and the private
 * scalar, and exposes all of them through byte-array property IDs. SetKeyProp and GetKeyProp are
 * the hub: the import and export methods parse or build ASN.1 structures and pass the values
 * through these two methods. Because of that, the domain parameters must be in place before any
 * point is decoded or encoded. A computed validity result is memoised and cleared by every
 * property write, clear, reset, parameter import and generation. Buffer sizing follows a two-pass
 * pattern: a first call with zero length learns the needed size, the array is grown, and a second
 * call fills it.
 */
using System;

using SBASN1Tree;
using SBECCommon;
using SBCryptoProv;
using SBTypes;
using SBUtils;

namespace SBCryptoProvBuiltInPKI
{
	/// <summary>
	/// Key state is split between flags and buffers. FPublicKey and FSecretKey say which halves are
	/// loaded, while the buffers can still hold bytes after a flag is cleared, so readers check the
	/// flag before the buffer.
	/// </summary>
	internal class TElBuiltInECCryptoKey : SBCryptoProvBuiltIn.TElBuiltInCryptoKey
	{
		/// <summary>
		/// True once a public point is loaded, either both coordinates or, in raw mode, the encoded
		/// bytes. GetKeyProp returns QX, QY and Q only while it is set.
		/// </summary>
		internal bool FPublicKey;
		
		/// <summary>
		/// True once a private scalar is loaded. It gates reading EC_D and decides whether
		/// ExportSecret produces any output.
		/// </summary>
		internal bool FSecretKey;
		
		/// <summary>
		/// X coordinate of the public point, as decoded by BufferToPoint or written by the
		/// generator. SetKeyProp marks the key public only when this and FQY are both non-empty.
		/// </summary>
		internal byte[] FQX;
		
		internal byte[] FQY;
		
		/// <summary>
		/// Encoded public point. It caches the encoding built from FQX/FQY, or the exact bytes last
		/// imported through EC_Q, and is emptied whenever a coordinate is set so the next read
		/// re-encodes. In raw-point mode it is the only copy of the point.
		/// </summary>
		internal byte[] FQ;
		
		/// <summary>
		/// Private scalar bytes as supplied or generated; Reset and ClearSecret empty it.
		/// </summary>
		internal byte[] FD;
		
		/// <summary>
		/// Curve description used by every point encode and decode call in this class. It is
		/// created in the constructor and freed in Destroy.
		/// </summary>
		internal SBECCommon.TElECDomainParameters FDomainParameters;
		
		/// <summary>
		/// Output encoding flags for points written by GetKeyProp. SetKeyProp(EC_Q) rewrites them
		/// from the prefix byte of an imported point, so a later export keeps the imported form.
		/// </summary>
		internal bool FCompressPoints;
		
		internal bool FHybridPoints;
		
		/// <summary>
		/// Set by ImportECParameters when the curve is implicit; in that case no explicit
		/// parameters are copied in.
		/// </summary>
		internal bool FImplicitCurve;
		
		/// <summary>
		/// Set by ImportECParameters when explicit parameters were imported. ImportECParameters
		/// sets at most one of the two curve-mode flags.
		/// </summary>
		internal bool FSpecifiedCurve;
		
		/// <summary>
		/// When set, EC_Q values are stored undecoded in FQ. GetIsValid then skips the coordinate
		/// and strict checks, and Equals also compares FQ.
		/// </summary>
		internal bool FRawPoints;
		
		/// <summary>
		/// Adds the full ValidateKey test to GetIsValid. It is off after construction and survives
		/// Reset.
		/// </summary>
		internal bool FStrictKeyValidation;
		
		/// <summary>
		/// Hash algorithm identifier carried with the EC parameters. It is exposed as an OID
		/// through the hash-algorithm property.
		/// </summary>
		internal int FHashAlgorithm;
		
		/// <summary>
		/// Memo for GetIsValid. Once a result is computed it is reused until something that can
		/// change the key clears this flag.
		/// </summary>
		internal bool FKeyValidityIsCached;
		
		internal bool FCachedKeyValidity;
		
		/// <summary>
		/// Delegates to the domain object's own check. GetIsPublic, GetIsSecret, GetIsValid and
		/// Generate all use it as a precondition, so a loaded key on a failing curve reports itself
		/// as neither public nor secret.
		/// </summary>
		internal bool CheckDomainParameters()
		{
			bool result = false;
			result = FDomainParameters.Check();
			return result;
		}

		protected internal override bool GetIsPublic()
		{
			bool result = false;
			// A loaded point is not enough on its own: if the domain check fails, the key still
			// reports false here.
			result = FPublicKey && CheckDomainParameters();
			return result;
		}

		protected internal override bool GetIsSecret()
		{
			bool result = false;
			result = FSecretKey && CheckDomainParameters();
			return result;
		}

		/// <summary>
		/// Always reports the key as exportable, whatever halves are loaded.
		/// </summary>
		protected internal override bool GetIsExportable()
		{
			bool result = false;
			result = true;
			return result;
		}

		/// <summary>
		/// This key never lives in a container: persistence is reported as false, and
		/// GetKeyContainer returns null.
		/// </summary>
		protected internal override bool GetIsPersistent()
		{
			bool result = false;
			result = false;
			return result;
		}

		/// <summary>
		/// Builds the answer in stages, each only able to turn true into false. The domain
		/// parameters must check out. A decoded public key needs both coordinates, and a secret key
		/// needs a non-empty scalar. Strict mode then runs ValidateKey. Raw-point keys skip the
		/// coordinate and strict tests because their point is never decoded into coordinates.
		/// </summary>
		protected internal override bool GetIsValid()
		{
			bool result = false;
			// Returns the memo without recomputing; SetKeyProp clears it for any property ID.
			if (FKeyValidityIsCached)
			{
				result = FCachedKeyValidity;
			}
			else
			{
				result = CheckDomainParameters();
				if (result)
				{
					// Example: FPublicKey true with FQY empty yields false here, even though the
					// curve passes its check.
					if ((FPublicKey) && (!FRawPoints))
					{
						result = (result
						          && ((FQX == null ? 0 : (int) (FQX.Length)) > 0))
						         && ((FQY == null ? 0 : (int) (FQY.Length)) > 0);
					}
					// A public-only key skips this branch, so an empty FD does not make it
					// invalid.
					if (FSecretKey)
					{
						result = (result
						          && ((FD == null ? 0 : (int) (FD.Length)) > 0));
					}
					// Reached only after the cheaper length checks succeeded, so ValidateKey gets
					// non-empty values for whichever halves are loaded.
					if (((result) && (FStrictKeyValidation)) && (!FRawPoints))
					{
						result = (result) && (SBECCommon.__Global.ValidateKey(FDomainParameters, FD, FQX, FQY));
					}
				}
				// The result is stored even when it is false, so a failing key is not checked
				// again until its state changes.
				FCachedKeyValidity = result;
				FKeyValidityIsCached = true;
			}
			return result;
		}

		/// <summary>
		/// Fixed algorithm identifier for this key class. Equals and Matches compare it first to
		/// reject keys of any other algorithm.
		/// </summary>
		protected internal override int GetAlgorithm()
		{
			int result = 0;
			result = 29701;
			return result;
		}

		protected internal override SBCryptoProv.TElCustomCryptoKeyContainer GetKeyContainer()
		{
			SBCryptoProv.TElCustomCryptoKeyContainer result = default(SBCryptoProv.TElCustomCryptoKeyContainer);
			result = null;
			return result;
		}

		/// <summary>
		/// The reported key size is the subgroup bit length of the domain parameters, not the field
		/// size.
		/// </summary>
		protected internal override int GetBits()
		{
			int result = 0;
			result = FDomainParameters.SubgroupBits;
			return result;
		}

		/// <summary>
		/// Builds a new algorithm-identifier object that describes this key's curve and point
		/// encoding. The caller owns the object and must free it, as EstimateECParametersSize and
		/// SaveECParameters do in their finally blocks.
		/// </summary>
		protected internal SBAlgorithmIdentifier.TElECAlgorithmIdentifier ExportECParameters()
		{
			SBAlgorithmIdentifier.TElECAlgorithmIdentifier result = default(SBAlgorithmIdentifier.TElECAlgorithmIdentifier);
			result = new SBAlgorithmIdentifier.TElECAlgorithmIdentifier();
			result.CompressPoints = FCompressPoints;
			result.HybridPoints = FHybridPoints;
			result.FieldType = FDomainParameters.FieldType;
			// Only two field types are accepted: 24577 carries the prime P, and 24578 carries M
			// and K1 to K4. Any other type raises the invalid-key-material error before the curve
			// values are copied.
			if (result.FieldType == 24577)
			{
				result.P = FDomainParameters.P;
			}
			else if (result.FieldType == 24578)
			{
				result.M = FDomainParameters.M;
				result.K1 = FDomainParameters.K1;
				result.K2 = FDomainParameters.K2;
				result.K3 = FDomainParameters.K3;
				result.K4 = FDomainParameters.K4;
			}
			else
			{
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Invalid key material");
			}
			result.Curve = FDomainParameters.CurveOID;
			byte[] Tmp = null;
			// The base point is read through GetKeyProp, so it is encoded with this key's
			// compression and hybrid flags. If X or Y is missing, the empty default is used.
			Tmp = GetKeyProp((byte[]) (SBCryptoProv.__Global.SB_KEYPROP_EC_BP), SBUtils.__Global.EmptyArray());
			result.Base = Tmp;
			result.X = FDomainParameters.X;
			result.Y = FDomainParameters.Y;
			result.A = FDomainParameters.A;
			result.B = FDomainParameters.B;
			result.N = FDomainParameters.N;
			result.H = FDomainParameters.H;
			result.Seed = FDomainParameters.Seed;
			// The implicit flag wins when both are set. With neither set, the identifier describes
			// a named curve by its OID.
			if (FImplicitCurve)
			{
				result.ImplicitCurve = true;
				result.SpecifiedCurve = false;
			}
			else if (FSpecifiedCurve)
			{
				result.SpecifiedCurve = true;
				result.ImplicitCurve = false;
			}
			else
			{
				result.ImplicitCurve = false;
				result.SpecifiedCurve = false;
			}
			// The hash algorithm travels with the parameters, so ImportECParameters can restore
			// it.
			result.HashAlgorithm = FHashAlgorithm;
			return result;
		}

		/// <summary>
		/// Counterpart of ExportECParameters. Both curve-mode flags and the validity memo are
		/// cleared first, so at most one mode flag is set when this returns.
		/// </summary>
		protected internal void ImportECParameters(SBAlgorithmIdentifier.TElECAlgorithmIdentifier AI)
		{
			FImplicitCurve = false;
			FSpecifiedCurve = false;
			FHashAlgorithm = AI.HashAlgorithm;
			FKeyValidityIsCached = false;
			FCachedKeyValidity = false;
			// For an implicit curve nothing else is copied: the domain parameters and compression
			// flags keep their current values.
			if (AI.ImplicitCurve)
			{
				FImplicitCurve = true;
				return;
			}
			if (AI.SpecifiedCurve)
			{
				FSpecifiedCurve = true;
				FCompressPoints = AI.CompressPoints;
				FHybridPoints = AI.HybridPoints;
				// Field type and field-specific values are stored before the base point, because
				// SetKeyProp(EC_BP) decodes the point against these domain parameters.
				FDomainParameters.FieldType = AI.FieldType;
				if (AI.FieldType == 24577)
				{
					FDomainParameters.P = AI.P;
				}
				else if (AI.FieldType == 24578)
				{
					FDomainParameters.M = AI.M;
					FDomainParameters.K1 = AI.K1;
					FDomainParameters.K2 = AI.K2;
					FDomainParameters.K3 = AI.K3;
					FDomainParameters.K4 = AI.K4;
				}
				else
				{
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Invalid key material");
				}
				// N, H, A and B are copied before the base point too, since the decode reads the
				// domain object as it stands at that moment.
				FDomainParameters.N = AI.N;
				FDomainParameters.H = AI.H;
				FDomainParameters.A = AI.A;
				FDomainParameters.B = AI.B;
				// Decoding the base point sets X and Y in the domain parameters. An encoding that
				// does not decode raises an error from SetKeyProp and leaves the import partly
				// applied.
				SetKeyProp((byte[]) (SBCryptoProv.__Global.SB_KEYPROP_EC_BP), AI.Base);
				FDomainParameters.Seed = AI.Seed;
			}
			else
			{
				// Named curve: only the OID is stored, and the explicit fields of the domain
				// object are left as they were.
				FDomainParameters.CurveOID = AI.Curve;
			}
		}

		/// <summary>
		/// Exports a temporary identifier only to ask it for its encoded size. The object is freed
		/// even if the estimate throws.
		/// </summary>
		protected internal int EstimateECParametersSize()
		{
			int result = 0;
			SBAlgorithmIdentifier.TElECAlgorithmIdentifier AI = default(SBAlgorithmIdentifier.TElECAlgorithmIdentifier);
			AI = ExportECParameters();
			try
			{
				result = AI.EstimateOutputSize();
			}
			finally
			{
				object Temp = AI; SBUtils.__Global.FreeAndNil(ref Temp); AI = (SBAlgorithmIdentifier.TElECAlgorithmIdentifier) Temp;
			}
			return result;
		}

		/// <summary>
		/// Two-pass serialisation. The first SaveToBuffer call with Count 0 reports the needed
		/// length, the array is grown to it, the second call writes, and the final SetLength trims
		/// to the written count.
		/// </summary>
		protected internal byte[] SaveECParameters()
		{
			byte[] result = default(byte[]);
			SBAlgorithmIdentifier.TElECAlgorithmIdentifier AI = default(SBAlgorithmIdentifier.TElECAlgorithmIdentifier);
			AI = ExportECParameters();
			try
			{
				int Count;
				Count = 0;
				AI.SaveToBuffer(ref result, ref Count);
				SBUtils.__Global.SetLength(ref result, Count);
				AI.SaveToBuffer(ref result, ref Count);
				SBUtils.__Global.SetLength(ref result, Count);
			}
			finally
			{
				object Temp = AI; SBUtils.__Global.FreeAndNil(ref Temp); AI = (SBAlgorithmIdentifier.TElECAlgorithmIdentifier) Temp;
			}
			return result;
		}

		/// <summary>
		/// The domain object must exist before Reset, because Reset calls its Reset. Strict
		/// validation starts off, and Reset does not change it.
		/// </summary>
		public TElBuiltInECCryptoKey(SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : base(CryptoProvider)
		{
			FDomainParameters = new SBECCommon.TElECDomainParameters();
			FStrictKeyValidation = false;
			Reset();
		}

		/// <summary>
		/// Frees the domain object and releases the point and scalar buffers, then hands off to the
		/// base destructor.
		/// </summary>
		public override void Destroy()
		{
			object Temp = null;
			
			Temp = FDomainParameters;
			SBUtils.__Global.FreeAndNil(ref Temp);
			FDomainParameters = (SBECCommon.TElECDomainParameters) Temp;
			SBUtils.__Global.ReleaseArray(ref FQX);
			SBUtils.__Global.ReleaseArray(ref FQY);
			SBUtils.__Global.ReleaseArray(ref FQ);
			SBUtils.__Global.ReleaseArray(ref FD);
			base.Destroy();
		}

		/// <summary>
		/// Returns the key to an empty state: both halves unloaded, curve reset, all point buffers
		/// emptied, curve and raw modes off. Compression, hybrid, hash and strict-validation
		/// settings are not touched.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			FPublicKey = false;
			FSecretKey = false;
			FDomainParameters.Reset();
			SBUtils.__Global.SetLength(ref FD, 0);
			SBUtils.__Global.SetLength(ref FQX, 0);
			SBUtils.__Global.SetLength(ref FQY, 0);
			SBUtils.__Global.SetLength(ref FQ, 0);
			FImplicitCurve = false;
			FSpecifiedCurve = false;
			FRawPoints = false;
			FKeyValidityIsCached = false;
			FCachedKeyValidity = false;
		}

		/// <summary>
		/// Creates a fresh key pair on the current curve. Params are applied as key properties
		/// first, so a caller can choose the curve in the same call. The domain parameters must
		/// then pass their check, or error 88077 is raised.
		/// </summary>
		public override void Generate(int Bits, SBCryptoProv.TElCPParameters Params = null, SBTypes.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			int QXSize = 0;
			int QYSize = 0;
			int DSize = 0;
			int I = 0;
			bool Success = false;
			bool ExGenSuc = false;
			if (Params != null)
			{
				for (I = 0; I <= Params.Count - 1; I++)
				{
					// Parameter pairs go through SetKeyProp, so curve settings passed here take
					// effect before the domain check below.
					SetKeyProp(Params.get_OIDs(I), Params[I]);
				}
			}
			// Both halves are marked unloaded before generating, so a failure that throws does not
			// leave the old key reported as present.
			ExGenSuc = false;
			FPublicKey = false;
			FSecretKey = false;
			FKeyValidityIsCached = false;
			FCachedKeyValidity = false;
			if (!CheckDomainParameters())
			{
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88077, "Invalid elliptic curve domain parameters");
			}
			// The platform generator is used only when the provider is the built-in one with
			// UsePlatformKeyGeneration on, and then only if it reports support or rollback to the
			// built-in generator is disabled. Example: UsePlatformKeyGeneration true,
			// ExternalGenerationSupported false and RollbackToBuiltInKeyGeneration true give
			// false, so GenerateEx runs.
			ExGenSuc = FCryptoProvider is SBCryptoProvBuiltIn.TElBuiltInCryptoProvider
			           && ((FCryptoProvider as SBCryptoProvBuiltIn.TElBuiltInCryptoProvider).Options as SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions).UsePlatformKeyGeneration
			           && (SBECDSA.__Global.ExternalGenerationSupported()
			               || !((FCryptoProvider as SBCryptoProvBuiltIn.TElBuiltInCryptoProvider).Options as SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions).RollbackToBuiltInKeyGeneration);
			// First pass: with zero sizes, the call is used only to learn how large D, QX and QY
			// must be, and its boolean result is not kept.
			DSize = 0;
			if (ExGenSuc)
			{
				SBECDSA.__Global.ExternalGenerateEx(FDomainParameters.A, FDomainParameters.B, FDomainParameters.X,
				                                    FDomainParameters.Y, FDomainParameters.N, FDomainParameters.P,
				                                    FDomainParameters.Curve, FDomainParameters.CurveOID,
				                                    FDomainParameters.FieldType, FDomainParameters.Field,
				                                    ref FD, ref DSize, ref FQX, ref QXSize, ref FQY, ref QYSize);
			}
			else
			{
				SBECDSA.__Global.GenerateEx(FDomainParameters.A, FDomainParameters.B, FDomainParameters.X,
				                            FDomainParameters.Y, FDomainParameters.N, FDomainParameters.P,
				                            FDomainParameters.FieldType, FDomainParameters.Field,
				                            ref FD, ref DSize, ref FQX, ref QXSize, ref FQY, ref QYSize);
			}
			// The buffers are grown to the reported sizes before the second call writes the
			// values.
			SBUtils.__Global.SetLength(ref FD, DSize);
			SBUtils.__Global.SetLength(ref FQX, QXSize);
			SBUtils.__Global.SetLength(ref FQY, QYSize);
			if (ExGenSuc)
			{
				Success = SBECDSA.__Global.ExternalGenerateEx(FDomainParameters.A, FDomainParameters.B, FDomainParameters.X,
				                                    FDomainParameters.Y, FDomainParameters.N, FDomainParameters.P,
				                                    FDomainParameters.Curve, FDomainParameters.CurveOID,
				                                    FDomainParameters.FieldType, FDomainParameters.Field,
				                                    ref FD, ref DSize, ref FQX, ref QXSize, ref FQY, ref QYSize);
			}
			else
			{
				Success = SBECDSA.__Global.GenerateEx(FDomainParameters.A, FDomainParameters.B, FDomainParameters.X,
				                            FDomainParameters.Y, FDomainParameters.N, FDomainParameters.P,
				                            FDomainParameters.FieldType, FDomainParameters.Field,
				                            ref FD, ref DSize, ref FQX, ref QXSize, ref FQY, ref QYSize);
			}
			// Only the second pass decides success. A false result raises 88095 with both halves
			// still marked unloaded.
			if (!Success)
			{
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88095, "Key generation failed");
			}
			// Trims to the lengths actually written and empties FQ, so the next EC_Q read encodes
			// the new coordinates.
			SBUtils.__Global.SetLength(ref FD, DSize);
			SBUtils.__Global.SetLength(ref FQX, QXSize);
			SBUtils.__Global.SetLength(ref FQY, QYSize);
			SBUtils.__Global.SetLength(ref FQ, 0);
			FPublicKey = true;
			FSecretKey = true;
		}

		/// <summary>
		/// Loads a public point in one of three layouts. With the standard-format parameter, the
		/// input is a SEQUENCE of the EC parameters and an OCTET STRING point. Without it, the
		/// input is either a SEQUENCE of two OIDs plus a BIT STRING, or the whole buffer taken as
		/// an encoded point.
		/// </summary>
		public override void ImportPublic(byte[] Buffer, int StartIndex, int Size, SBCryptoProv.TElCPParameters Params = null)
		{
			int I = 0;
			bool StdFormat = false;
			SBASN1Tree.TElASN1ConstrainedTag KeyTag = default(SBASN1Tree.TElASN1ConstrainedTag);
			SBAlgorithmIdentifier.TElECAlgorithmIdentifier AI = default(SBAlgorithmIdentifier.TElECAlgorithmIdentifier);
			bool PointDataWasLoaded = false;
			byte[] PointData = null;
			try
			{
				if (Params != null)
				{
					for (I = 0; I <= Params.Count - 1; I++)
					{
						SetKeyProp(Params.get_OIDs(I), Params[I]);
					}
				}
				// Only the public half is cleared, so a loaded secret scalar stays.
				ClearPublic();
				// The standard-format flag is read from Params directly, in addition to having
				// just been applied as a key property.
				StdFormat = SBCryptoProvUtils.__Global.GetBoolParameter(Params, (byte[])SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, false);
				if (StdFormat)
				{
					KeyTag = new SBASN1Tree.TElASN1ConstrainedTag();
					try
					{
						if (!KeyTag.LoadFromBuffer(Buffer, StartIndex, Size))
						{
							throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Invalid key material");
						}
						// In the standard format any shape mismatch is an error; unlike the other
						// path, there is no fallback to raw bytes.
						if ((KeyTag.Count != 1)
						    || (!KeyTag.GetField(0).CheckType(48, true))
						    || (SBASN1Tree.TElASN1CustomTag.op_Implicit(KeyTag.GetField(0)).Count != 2)
						    || (!SBASN1Tree.TElASN1CustomTag.op_Implicit(KeyTag.GetField(0)).GetField(0).CheckType(48, true))
						    || (!SBASN1Tree.TElASN1CustomTag.op_Implicit(KeyTag.GetField(0)).GetField(1).CheckType(4, false)))
						{
							throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Invalid key material");
						}
						PointData = SBASN1Tree.TElASN1CustomTag.op_Implicit(SBASN1Tree.TElASN1CustomTag.op_Implicit(KeyTag.GetField(0)).GetField(1)).Content;
						AI = new SBAlgorithmIdentifier.TElECAlgorithmIdentifier();
						try
						{
							AI.LoadFromTag(SBASN1Tree.TElASN1CustomTag.op_Implicit(SBASN1Tree.TElASN1CustomTag.op_Implicit(KeyTag.GetField(0)).GetField(0)));
							// Parameters are imported before the point is set below, because
							// SetKeyProp(EC_Q) decodes the point against the curve.
							ImportECParameters(AI);
						}
						finally
						{
							object Temp = AI; SBUtils.__Global.FreeAndNil(ref Temp); AI = (SBAlgorithmIdentifier.TElECAlgorithmIdentifier) Temp;
						}
					}
					finally
					{
						object Temp = KeyTag; SBUtils.__Global.FreeAndNil(ref Temp); KeyTag = (SBASN1Tree.TElASN1ConstrainedTag) Temp;
					}
					SetKeyProp((byte[]) (SBCryptoProv.__Global.SB_KEYPROP_EC_Q), PointData);
				}
				else
				{
					PointDataWasLoaded = false;
					// A first byte of 48, the SEQUENCE tag, marks a possible structured key. Any
					// other first byte, or an empty buffer, goes straight to the raw path.
					if ((Size > 0) && (Buffer[StartIndex] == 48))
					{
						KeyTag = new SBASN1Tree.TElASN1ConstrainedTag();
						try
						{
							if (KeyTag.LoadFromBufferSingle(Buffer, StartIndex, Size, true) > 0)
							{
								// Expected shape: an outer SEQUENCE holding a SEQUENCE of exactly
								// two OIDs and a BIT STRING. If the tree has any other shape, the
								// bytes are treated as a raw point rather than failing.
								if ((KeyTag.Count == 1) && (KeyTag.GetField(0).CheckType(48, true)) && (SBASN1Tree.TElASN1CustomTag.op_Implicit(KeyTag.GetField(0)).Count == 2) && (SBASN1Tree.TElASN1CustomTag.op_Implicit(KeyTag.GetField(0)).GetField(0).CheckType(48, true)) && (SBASN1Tree.TElASN1CustomTag.op_Implicit(KeyTag.GetField(0)).GetField(1).CheckType(3, false)) && (SBASN1Tree.TElASN1CustomTag.op_Implicit(SBASN1Tree.TElASN1CustomTag.op_Implicit(KeyTag.GetField(0)).GetField(0)).Count == 2) && (SBASN1Tree.TElASN1CustomTag.op_Implicit(SBASN1Tree.TElASN1CustomTag.op_Implicit(KeyTag.GetField(0)).GetField(0)).GetField(0).CheckType(6, false)) && (SBASN1Tree.TElASN1CustomTag.op_Implicit(SBASN1Tree.TElASN1CustomTag.op_Implicit(KeyTag.GetField(0)).GetField(0)).GetField(1).CheckType(6, false)))
								{
									// The second OID is stored as the curve before the point,
									// because the point decode below uses the current domain
									// parameters.
									SetKeyProp((byte[]) (SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE),
									                     SBASN1Tree.TElASN1CustomTag.op_Implicit(SBASN1Tree.TElASN1CustomTag.op_Implicit(SBASN1Tree.TElASN1CustomTag.op_Implicit(KeyTag.GetField(0)).GetField(0)).GetField(1)).Content);
									PointData = SBASN1Tree.TElASN1CustomTag.op_Implicit(SBASN1Tree.TElASN1CustomTag.op_Implicit(KeyTag.GetField(0)).GetField(1)).Content;
									// The leading unused-bits byte of the BIT STRING content is
									// dropped. Example: content 00 04 … yields a point that starts
									// with 04.
									if ((PointData != null ? (int) (PointData.Length) : 0) > 0)
									{
										PointData = SBBufferUtils.__Global.CloneArray(PointData, 1, (PointData != null ? (int) (PointData.Length) : 0) - 1);
									}
									SetKeyProp((byte[]) (SBCryptoProv.__Global.SB_KEYPROP_EC_Q), PointData);
									PointDataWasLoaded = true;
								}
							}
						}
						finally
						{
							object Temp = KeyTag; SBUtils.__Global.FreeAndNil(ref Temp); KeyTag = (SBASN1Tree.TElASN1ConstrainedTag) Temp;
						}
					}
					if (!PointDataWasLoaded)
					{
						// Raw path: the requested range is copied out of the caller's buffer and
						// set as the encoded point, which decodes it unless raw mode is on.
						SBUtils.__Global.SetLength(ref PointData, Size);
						SBBufferUtils.__Global.SBMove(Buffer, StartIndex, PointData, 0, Size);
						SetKeyProp((byte[]) (SBCryptoProv.__Global.SB_KEYPROP_EC_Q), PointData);
					}
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref PointData);
			}
		}

		/// <summary>
		/// Loads a private key. The input may be wrapped in a standard-format SEQUENCE of EC
		/// parameters and an OCTET STRING, and the unwrapped bytes may be a further wrapper with an
		/// algorithm SEQUENCE and an inner OCTET STRING. The innermost SEQUENCE must hold INTEGER 1
		/// and an OCTET STRING scalar. It may continue with a [0] curve OID and a [1] BIT STRING
		/// point.
		/// </summary>
		public override void ImportSecret(byte[] Buffer, int StartIndex, int Size, SBCryptoProv.TElCPParameters Params = null)
		{
			SBASN1Tree.TElASN1CustomTag Field = default(SBASN1Tree.TElASN1CustomTag);
			SBASN1Tree.TElASN1ConstrainedTag SequenceTag = default(SBASN1Tree.TElASN1ConstrainedTag);
			SBASN1Tree.TElASN1ConstrainedTag InnerTag = default(SBASN1Tree.TElASN1ConstrainedTag);
			SBASN1Tree.TElASN1ConstrainedTag TaggedKeyTag = default(SBASN1Tree.TElASN1ConstrainedTag);
			SBASN1Tree.TElASN1ConstrainedTag KeyTag = default(SBASN1Tree.TElASN1ConstrainedTag);
			byte[] Value = null;
			byte[] Value2 = null;
			byte[] PKData = null;
			int I = 0;
			int LastIndex = 0;
			bool StdFormat = false;
			SBAlgorithmIdentifier.TElECAlgorithmIdentifier AI = default(SBAlgorithmIdentifier.TElECAlgorithmIdentifier);
			if (Params != null)
			{
				for (I = 0; I <= Params.Count - 1; I++)
				{
					SetKeyProp(Params.get_OIDs(I), Params[I]);
				}
			}
			// Only the secret half is cleared here; a public point loaded earlier stays unless the
			// input carries a new one.
			ClearSecret();
			StdFormat = SBCryptoProvUtils.__Global.GetBoolParameter(Params, (byte[])SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, false);
			if (StdFormat)
			{
				KeyTag = new SBASN1Tree.TElASN1ConstrainedTag();
				try
				{
					if (!KeyTag.LoadFromBuffer(Buffer, StartIndex, Size))
					{
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Invalid key material");
					}
					if ((KeyTag.Count != 1)
					    || (!KeyTag.GetField(0).CheckType(48, true))
					    || (SBASN1Tree.TElASN1CustomTag.op_Implicit(KeyTag.GetField(0)).Count != 2)
					    || (!SBASN1Tree.TElASN1CustomTag.op_Implicit(KeyTag.GetField(0)).GetField(0).CheckType(48, true))
					    || (!SBASN1Tree.TElASN1CustomTag.op_Implicit(KeyTag.GetField(0)).GetField(1).CheckType(4, false)))
					{
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Invalid key material");
					}
					Value = SBASN1Tree.TElASN1CustomTag.op_Implicit(SBASN1Tree.TElASN1CustomTag.op_Implicit(KeyTag.GetField(0)).GetField(1)).Content;
					AI = new SBAlgorithmIdentifier.TElECAlgorithmIdentifier();
					try
					{
						AI.LoadFromTag(SBASN1Tree.TElASN1CustomTag.op_Implicit(SBASN1Tree.TElASN1CustomTag.op_Implicit(KeyTag.GetField(0)).GetField(0)));
						ImportECParameters(AI);
					}
					finally
					{
						object Temp = AI; SBUtils.__Global.FreeAndNil(ref Temp); AI = (SBAlgorithmIdentifier.TElECAlgorithmIdentifier) Temp;
					}
				}
				finally
				{
					object Temp = KeyTag; SBUtils.__Global.FreeAndNil(ref Temp); KeyTag = (SBASN1Tree.TElASN1ConstrainedTag) Temp;
				}
			}
			else
			{
				// Without the standard-format flag, the whole range is taken as the key structure
				// and copied out.
				Value = SBBufferUtils.__Global.CloneArrayPtr(Buffer, StartIndex, Size);
			}
			SequenceTag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			InnerTag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				// Value is either the unwrapped OCTET STRING content or the raw input. It must
				// parse to exactly one constructed element.
				if (!SequenceTag.LoadFromBuffer(Value))
				{
					throw new SBCryptoProv.EElCryptoKeyError(88070, "Invalid secret key");
				}
				if ((SequenceTag.Count != 1) || (!SequenceTag.GetField(0).IsConstrained))
				{
					throw new SBCryptoProv.EElCryptoKeyError(88070, "Invalid secret key");
				}
				Field = SequenceTag.GetField(0);
				if (Field == null)
				{
					throw new SBCryptoProv.EElCryptoKeyError(88070, "Invalid secret key");
				}
				TaggedKeyTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(Field);
				// Wrapper form: SEQUENCE { INTEGER, SEQUENCE { OID, OID }, OCTET STRING }. When it
				// matches, the second OID becomes the curve and the OCTET STRING content is parsed
				// as the inner key SEQUENCE. When it does not match, the outer element itself is
				// taken as that SEQUENCE.
				if ((TaggedKeyTag.Count == 3)
				    && (TaggedKeyTag.GetField(0).CheckType(2, false))
				    && (TaggedKeyTag.GetField(1).CheckType(48, true)) && (SBASN1Tree.TElASN1CustomTag.op_Implicit(TaggedKeyTag.GetField(1)).Count == 2)
				    && (SBASN1Tree.TElASN1CustomTag.op_Implicit(TaggedKeyTag.GetField(1)).GetField(0).CheckType(6, false)) && (SBASN1Tree.TElASN1CustomTag.op_Implicit(TaggedKeyTag.GetField(1)).GetField(1).CheckType(6, false))
				    && (TaggedKeyTag.GetField(2).CheckType(4, false))
				   )
				{
					Value = SBASN1Tree.TElASN1CustomTag.op_Implicit(TaggedKeyTag.GetField(2)).Content;
					if (!InnerTag.LoadFromBuffer(Value))
					{
						throw new SBCryptoProv.EElCryptoKeyError(88070, "Invalid secret key");
					}
					// The inner content must again be a single SEQUENCE; anything else is rejected
					// as an invalid secret key.
					if ((InnerTag.Count != 1) || (!InnerTag.GetField(0).CheckType(48, true)))
					{
						throw new SBCryptoProv.EElCryptoKeyError(88070, "Invalid secret key");
					}
					SetKeyProp((byte[]) (SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE),
					                     SBASN1Tree.TElASN1CustomTag.op_Implicit(SBASN1Tree.TElASN1CustomTag.op_Implicit(TaggedKeyTag.GetField(1)).GetField(1)).Content);
					TaggedKeyTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(InnerTag.GetField(0));
				}
				// The key SEQUENCE needs at least the INTEGER version and the OCTET STRING scalar,
				// in that order.
				if ((!TaggedKeyTag.CheckType(48, true)) || (TaggedKeyTag.Count < 2)
				    || (!TaggedKeyTag.GetField(0).CheckType(2, false))
				    || (!TaggedKeyTag.GetField(1).CheckType(4, false))
				   )
				{
					throw new SBCryptoProv.EElCryptoKeyError(88070, "Invalid secret key");
				}
				// Only version 1 is accepted, the value ExportSecret writes.
				I = SBASN1Tree.__Global.ASN1ReadInteger(SBASN1Tree.TElASN1CustomTag.op_Implicit(TaggedKeyTag.GetField(0)));
				if (I != 1)
				{
					throw new SBCryptoProv.EElCryptoKeyError(88070, "Invalid secret key");
				}
				Value = SBBufferUtils.__Global.CloneArray(SBASN1Tree.TElASN1CustomTag.op_Implicit(TaggedKeyTag.GetField(1)).Content);
				SetKeyProp((byte[]) (SBCryptoProv.__Global.SB_KEYPROP_EC_D), Value);
				// The key is marked secret here whatever the scalar's length, after SetKeyProp has
				// set the flag from the length.
				FSecretKey = true;
				if (TaggedKeyTag.Count > 2)
				{
					LastIndex = TaggedKeyTag.Count - 1;
					// Optional fields are scanned from index 2 in stored order. In the order
					// ExportSecret writes them, the [0] curve OID is set before the [1] point is
					// decoded against it.
					for (I = 2; I <= LastIndex; I++)
					{
						// A [1] field (tag 161, constructed) must hold exactly one BIT STRING; any
						// other content there is an error.
						if (TaggedKeyTag.GetField(I).CheckType(161, true))
						{
							Field = TaggedKeyTag.GetField(I);
							if (Field == null)
							{
								throw new SBCryptoProv.EElCryptoKeyError(88070, "Invalid secret key");
							}
							TaggedKeyTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(Field);
							if ((TaggedKeyTag.Count != 1)
							    || (!TaggedKeyTag.GetField(0).CheckType(3, false)))
							{
								throw new SBCryptoProv.EElCryptoKeyError(88070, "Invalid secret key");
							}
							// Leading zero bytes are trimmed, which removes the 0x00 unused-bits
							// byte that ExportSecret puts in front of the point.
							PKData = SBBufferUtils.__Global.TrimLeadingZeros(SBASN1Tree.TElASN1CustomTag.op_Implicit(TaggedKeyTag.GetField(0)).Content);
							SetKeyProp((byte[]) (SBCryptoProv.__Global.SB_KEYPROP_EC_Q), PKData);
							FPublicKey = FPublicKey || (PKData != null ? (int) (PKData.Length) : 0) > 0;
						}
						else if (TaggedKeyTag.GetField(I).CheckType(160, true))
						{
							// A [0] field (tag 160) is used only when it holds exactly one OID;
							// otherwise it is skipped without error.
							if ((SBASN1Tree.TElASN1CustomTag.op_Implicit(TaggedKeyTag.GetField(I)).Count == 1)
							    && (SBASN1Tree.TElASN1CustomTag.op_Implicit(TaggedKeyTag.GetField(I)).GetField(0).CheckType(6, false)))
							{
								Value2 = SBASN1Tree.TElASN1CustomTag.op_Implicit(SBASN1Tree.TElASN1CustomTag.op_Implicit(TaggedKeyTag.GetField(I)).GetField(0)).Content;
								SetKeyProp((byte[]) (SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE), Value2);
							}
						}
					}
				}
			}
			finally
			{
				object Temp = SequenceTag; SBUtils.__Global.FreeAndNil(ref Temp); SequenceTag = (SBASN1Tree.TElASN1ConstrainedTag) Temp;
				Temp = InnerTag; SBUtils.__Global.FreeAndNil(ref Temp); InnerTag = (SBASN1Tree.TElASN1ConstrainedTag) Temp;
				SBUtils.__Global.ReleaseArray(ref PKData);
				SBUtils.__Global.ReleaseArray(ref Value);
			}
		}

		/// <summary>
		/// Writes the public point. With no public half it reports Size 0. Without the
		/// standard-format flag it copies the encoded point to StartIndex. With the flag, it wraps
		/// the EC parameters and the point in a SEQUENCE.
		/// </summary>
		public override void ExportPublic(ref byte[] Buffer, int StartIndex, ref int Size, SBCryptoProv.TElCPParameters Params = null)
		{
			byte[] TmpB = default(byte[]);
			try
			{
				if (!FPublicKey)
				{
					Size = 0;
				}
				else
				{
					if (SBCryptoProvUtils.__Global.GetBoolParameter(Params, (byte[])SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, false))
					{
						TmpB = GetKeyProp((byte[]) (SBCryptoProv.__Global.SB_KEYPROP_EC_Q), (byte[]) (null));
						// A zero Size is a size query, answered with an estimate rather than an
						// exact count: parameter size plus point length plus 32. Example: 100-byte
						// parameters and a 65-byte point give 197.
						if (Size == 0)
						{
							Size = EstimateECParametersSize();
							Size = Size + ((TmpB != null ? (int) (TmpB.Length) : 0));
							Size = Size + 32;
						}
						else
						{
							SBASN1Tree.TElASN1SimpleTag TmpTag = default(SBASN1Tree.TElASN1SimpleTag);
							SBASN1Tree.TElASN1ConstrainedTag Tag = default(SBASN1Tree.TElASN1ConstrainedTag);
							byte[] EParams = null;
							EParams = SaveECParameters();
							Tag = new SBASN1Tree.TElASN1ConstrainedTag();
							try
							{
								Tag.TagId = 48;
								TmpTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(Tag.GetField(Tag.AddField(false)));
								// The pre-encoded parameter bytes are embedded with WriteHeader
								// off, while the point gets an OCTET STRING (tag 4) header.
								TmpTag.Content = EParams;
								TmpTag.WriteHeader = false;
								TmpTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(Tag.GetField(Tag.AddField(false)));
								TmpTag.TagId = 4;
								TmpTag.Content = TmpB;
								// A SaveToBuffer failure is reported as a buffer-too-small error,
								// not as a size query.
								if (!Tag.SaveToBuffer(ref Buffer, ref Size))
								{
									throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88080, "Buffer too small");
								}
							}
							finally
							{
								object Temp = Tag; SBUtils.__Global.FreeAndNil(ref Temp); Tag = (SBASN1Tree.TElASN1ConstrainedTag) Temp;
							}
						}
					}
					else
					{
						TmpB = GetKeyProp((byte[]) (SBCryptoProv.__Global.SB_KEYPROP_EC_Q), (byte[]) (null));
						// Buffer too small: nothing is copied, and Size is raised to the needed
						// length so the caller can retry. Example: a 65-byte point with Size 32
						// returns Size 65.
						if ((TmpB != null ? (int) (TmpB.Length) : 0) > Size)
						{
							Size = (TmpB != null ? (int) (TmpB.Length) : 0);
							return;
						}
						Size = (TmpB != null ? (int) (TmpB.Length) : 0);
						SBBufferUtils.__Global.SBMove(TmpB, 0, Buffer, StartIndex, Size);
					}
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref TmpB);
			}
		}

		/// <summary>
		/// Builds SEQUENCE { INTEGER 1, OCTET STRING d, optional [0] { OID curve }, [1] { BIT
		/// STRING 00 || Q } }, the layout ImportSecret reads. It then either wraps that with the EC
		/// parameters (standard format) or writes it directly.
		/// </summary>
		public override void ExportSecret(ref byte[] Buffer, int StartIndex, ref int Size, SBCryptoProv.TElCPParameters Params = null)
		{
			byte[] DVal = default(byte[]);
			byte[] PKValue = null;
			byte[] TmpB = null;
			byte[] EParams = null;
			int CurveTagId = 0;
			int SaveSize = 0;
			SBASN1Tree.TElASN1ConstrainedTag Tag = default(SBASN1Tree.TElASN1ConstrainedTag);
			SBASN1Tree.TElASN1ConstrainedTag TmpTag = default(SBASN1Tree.TElASN1ConstrainedTag);
			SBASN1Tree.TElASN1ConstrainedTag OuterTag = default(SBASN1Tree.TElASN1ConstrainedTag);
			SBASN1Tree.TElASN1SimpleTag TmpSimpleTag = default(SBASN1Tree.TElASN1SimpleTag);
			bool StdFormat = false;
			bool SaveOIDs = false;
			// Without a secret half nothing is exported, and Size is reported as 0.
			if (!FSecretKey)
			{
				Size = 0;
				return;
			}
			StdFormat = SBCryptoProvUtils.__Global.GetBoolParameter(Params, (byte[])SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, false);
			SaveOIDs = SBCryptoProvUtils.__Global.GetBoolParameter(Params, (byte[])SBCryptoProv.__Global.SB_KEYPROP_SAVE_EC_PK_PARAMS, false);
			DVal = GetKeyProp((byte[]) (SBCryptoProv.__Global.SB_KEYPROP_EC_D), (byte[]) (null));
			PKValue = GetKeyProp((byte[]) (SBCryptoProv.__Global.SB_KEYPROP_EC_Q), (byte[]) (null));
			// The point gets a leading zero byte to form BIT STRING content with an unused-bits
			// count of 0. Example: a 65-byte point becomes 66 bytes of content.
			SBUtils.__Global.SetLength(ref TmpB, (PKValue != null ? (int) (PKValue.Length) : 0) + 1);
			TmpB[0] = 0x00;
			SBBufferUtils.__Global.SBMove(PKValue, 0, TmpB, 1, (PKValue != null ? (int) (PKValue.Length) : 0));
			Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				Tag.AddField(true);
				TmpTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(Tag.GetField(0));
				TmpTag.TagId = 48;
				TmpTag.AddField(false);
				// The version is written as 1, the only value ImportSecret accepts.
				SBASN1Tree.__Global.ASN1WriteInteger(SBASN1Tree.TElASN1CustomTag.op_Implicit(TmpTag.GetField(0)), 1);
				TmpTag.AddField(false);
				TmpTag.GetField(1).TagId = 4;
				SBASN1Tree.TElASN1CustomTag.op_Implicit(TmpTag.GetField(1)).Content = SBBufferUtils.__Global.CloneArray(DVal);
				// The curve OID is written only when the provider is the built-in one, an OID is
				// set, and either the provider option or the SAVE_EC_PK_PARAMS parameter asks for
				// it. CurveTagId records where the [1] field will sit: index 3 after a [0] field,
				// index 2 without one.
				if ((FCryptoProvider is SBCryptoProvBuiltIn.TElBuiltInCryptoProvider) && (FDomainParameters.CurveOID != null ? (int) (FDomainParameters.CurveOID.Length) : 0) > 0 && (((FCryptoProvider.Options as SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions).SaveECPrivateKeyParameters || (SaveOIDs))))
				{
					TmpTag.AddField(true);
					TmpTag.GetField(2).TagId = 160;
					SBASN1Tree.TElASN1CustomTag.op_Implicit(TmpTag.GetField(2)).AddField(false);
					SBASN1Tree.TElASN1CustomTag.op_Implicit(SBASN1Tree.TElASN1CustomTag.op_Implicit(TmpTag.GetField(2)).GetField(0)).TagId = 6;
					SBASN1Tree.TElASN1CustomTag.op_Implicit(SBASN1Tree.TElASN1CustomTag.op_Implicit(TmpTag.GetField(2)).GetField(0)).Content = FDomainParameters.CurveOID;
					CurveTagId = 3;
				}
				else
				{
					CurveTagId = 2;
				}
				TmpTag.AddField(true);
				// The [1] field is added last, and TmpTag is moved onto it so the BIT STRING goes
				// inside it.
				TmpTag.GetField(CurveTagId).TagId = 161;
				TmpTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(TmpTag.GetField(CurveTagId));
				TmpTag.AddField(false);
				TmpTag.GetField(0).TagId = 3;
				SBASN1Tree.TElASN1CustomTag.op_Implicit(TmpTag.GetField(0)).Content = TmpB;
				// Standard format: the inner structure is serialised with the two-pass call, then
				// reused as the OCTET STRING content of an outer SEQUENCE with the parameters.
				if (StdFormat)
				{
					SaveSize = 0;
					Tag.GetField(0).SaveToBuffer(ref PKValue, ref SaveSize);
					SBUtils.__Global.SetLength(ref PKValue, SaveSize);
					Tag.GetField(0).SaveToBuffer(ref PKValue, ref SaveSize);
					SBUtils.__Global.SetLength(ref PKValue, SaveSize);
					// A zero Size is again a size query, answered with parameter size plus encoded
					// key length plus 32.
					if (Size == 0)
					{
						Size = EstimateECParametersSize();
						Size = Size + ((PKValue != null ? (int) (PKValue.Length) : 0));
						Size = Size + 32;
					}
					else
					{
						EParams = SaveECParameters();
						OuterTag = new SBASN1Tree.TElASN1ConstrainedTag();
						try
						{
							OuterTag.TagId = 48;
							TmpSimpleTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(OuterTag.GetField(OuterTag.AddField(false)));
							TmpSimpleTag.Content = EParams;
							TmpSimpleTag.WriteHeader = false;
							TmpSimpleTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(OuterTag.GetField(OuterTag.AddField(false)));
							TmpSimpleTag.TagId = 4;
							TmpSimpleTag.Content = PKValue;
							if (!OuterTag.SaveToBuffer(ref Buffer, ref Size))
							{
								throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88080, "Buffer too small");
							}
						}
						finally
						{
							object Temp = OuterTag; SBUtils.__Global.FreeAndNil(ref Temp); OuterTag = (SBASN1Tree.TElASN1ConstrainedTag) Temp;
						}
					}
				}
				else
				{
					// Without the standard format, the structure is rendered into a scratch array
					// of the caller's Size and copied to StartIndex only if the save succeeds.
					SBUtils.__Global.SetLength(ref PKValue, Size);
					if (Tag.GetField(0).SaveToBuffer(ref PKValue, ref Size))
					{
						SBBufferUtils.__Global.SBMove(PKValue, 0, Buffer, StartIndex, Size);
					}
					else if (Buffer != null)
					{
						// When Buffer is null, a failed save raises no error and the method
						// returns with the Size left by SaveToBuffer.
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88080, "Buffer too small");
					}
				}
			}
			finally
			{
				object Temp = Tag; SBUtils.__Global.FreeAndNil(ref Temp); Tag = (SBASN1Tree.TElASN1ConstrainedTag) Temp;
				SBUtils.__Global.ReleaseArray(ref TmpB);
				SBUtils.__Global.ReleaseArray(ref DVal);
			}
		}

		/// <summary>
		/// Builds a new key on the same provider and fills it field by field. From the domain
		/// parameters it takes the curve OID when one is set. The explicit curve fields are taken
		/// only when Curve is 25088 and no OID is set.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoKey Clone(SBCryptoProv.TElCPParameters Params = null)
		{
			SBCryptoProv.TElCustomCryptoKey result = default(SBCryptoProv.TElCustomCryptoKey);
			TElBuiltInECCryptoKey NewKey = default(TElBuiltInECCryptoKey);
			NewKey = new TElBuiltInECCryptoKey(FCryptoProvider);
			NewKey.FPublicKey = FPublicKey;
			NewKey.FSecretKey = FSecretKey;
			if ((FDomainParameters.CurveOID != null ? (int) (FDomainParameters.CurveOID.Length) : 0) > 0)
			{
				NewKey.FDomainParameters.CurveOID = SBBufferUtils.__Global.CloneArray(FDomainParameters.CurveOID);
			}
			// Explicit parameters are copied per field type: P for type 24577, and M with K1 to K4
			// for any other type.
			if ((FDomainParameters.Curve == 25088) && (FDomainParameters.CurveOID != null ? (int) (FDomainParameters.CurveOID.Length) : 0) == 0)
			{
				NewKey.FDomainParameters.Field = FDomainParameters.Field;
				NewKey.FDomainParameters.FieldType = FDomainParameters.FieldType;
				if (FDomainParameters.FieldType == 24577)
				{
					NewKey.FDomainParameters.P = SBBufferUtils.__Global.CloneArray(FDomainParameters.P);
				}
				else
				{
					NewKey.FDomainParameters.M = FDomainParameters.M;
					NewKey.FDomainParameters.K1 = FDomainParameters.K1;
					NewKey.FDomainParameters.K2 = FDomainParameters.K2;
					NewKey.FDomainParameters.K3 = FDomainParameters.K3;
					NewKey.FDomainParameters.K4 = FDomainParameters.K4;
				}
				NewKey.FDomainParameters.A = SBBufferUtils.__Global.CloneArray(FDomainParameters.A);
				NewKey.FDomainParameters.B = SBBufferUtils.__Global.CloneArray(FDomainParameters.B);
				NewKey.FDomainParameters.N = SBBufferUtils.__Global.CloneArray(FDomainParameters.N);
				NewKey.FDomainParameters.X = SBBufferUtils.__Global.CloneArray(FDomainParameters.X);
				NewKey.FDomainParameters.Y = SBBufferUtils.__Global.CloneArray(FDomainParameters.Y);
				NewKey.FDomainParameters.H = FDomainParameters.H;
				NewKey.FDomainParameters.Seed = SBBufferUtils.__Global.CloneArray(FDomainParameters.Seed);
			}
			NewKey.FQX = SBBufferUtils.__Global.CloneArray(FQX);
			NewKey.FQY = SBBufferUtils.__Global.CloneArray(FQY);
			NewKey.FQ = SBBufferUtils.__Global.CloneArray(FQ);
			NewKey.FD = SBBufferUtils.__Global.CloneArray(FD);
			// Settings and mode flags follow the point and scalar buffers, so the copy encodes and
			// validates the same way.
			NewKey.FStrictKeyValidation = FStrictKeyValidation;
			NewKey.FHashAlgorithm = FHashAlgorithm;
			NewKey.FImplicitCurve = FImplicitCurve;
			NewKey.FSpecifiedCurve = FSpecifiedCurve;
			NewKey.FRawPoints = FRawPoints;
			if (FRawPoints)
			{
				NewKey.FQ = SBBufferUtils.__Global.CloneArray(FQ);
			}
			// The memo is copied together with the state it describes, so the clone does not
			// recompute validity.
			NewKey.FKeyValidityIsCached = FKeyValidityIsCached;
			NewKey.FCachedKeyValidity = FCachedKeyValidity;
			result = NewKey;
			return result;
		}

		/// <summary>
		/// Clones everything, then clears the scalar on the copy only; the original keeps its
		/// secret half.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoKey ClonePublic(SBCryptoProv.TElCPParameters Params = null)
		{
			SBCryptoProv.TElCustomCryptoKey result = default(SBCryptoProv.TElCustomCryptoKey);
			result = Clone(Params);
			((result as TElBuiltInECCryptoKey)).ClearSecret();
			return result;
		}

		/// <summary>
		/// Drops the coordinates and the memo. FQ is not emptied here, and GetKeyProp returns Q
		/// only while FPublicKey is set.
		/// </summary>
		public override void ClearPublic()
		{
			FPublicKey = false;
			SBUtils.__Global.SetLength(ref FQX, 0);
			SBUtils.__Global.SetLength(ref FQY, 0);
			FKeyValidityIsCached = false;
			FCachedKeyValidity = false;
		}

		/// <summary>
		/// Drops the scalar and the memo; the public half is untouched.
		/// </summary>
		public override void ClearSecret()
		{
			FSecretKey = false;
			SBUtils.__Global.SetLength(ref FD, 0);
			FKeyValidityIsCached = false;
			FCachedKeyValidity = false;
		}

		/// <summary>
		/// Maps a property ID to bytes. The result starts as a copy of a non-empty Default, or an
		/// empty array. Branches that find nothing to return keep that starting value. IDs not
		/// listed here go to the base class.
		/// </summary>
		public override byte[] GetKeyProp(byte[] PropID, byte[] Default = null)
		{
			byte[] result = default(byte[]);
			int TmpI = 0;
			if ((Default != null ? (int) (Default.Length) : 0) > 0)
			{
				result = SBBufferUtils.__Global.CloneArray(Default);
			}
			else
			{
				result = SBUtils.__Global.EmptyArray();
			}
			if (SBBufferUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_STRICT_VALIDATION))
			{
				result = SBCryptoProvUtils.__Global.GetBufferFromBool(FStrictKeyValidation);
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE))
			{
				result = SBBufferUtils.__Global.CloneArray(FDomainParameters.CurveOID);
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT))
			{
				result = SBCryptoProvUtils.__Global.GetBufferFromInteger(FDomainParameters.Curve);
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD))
			{
				// Only the field value 24832 maps to an OID; any other field value returns the
				// default.
				if (FDomainParameters.Field == 24832)
				{
					result = (byte[]) (SBConstants.__Global.SB_OID_FLD_CUSTOM);
				}
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_INT))
			{
				result = SBCryptoProvUtils.__Global.GetBufferFromInteger(FDomainParameters.Field);
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_BITS))
			{
				result = SBCryptoProvUtils.__Global.GetBufferFromInteger(FDomainParameters.FieldBits);
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_SUBGROUP_BITS))
			{
				result = SBCryptoProvUtils.__Global.GetBufferFromInteger(FDomainParameters.SubgroupBits);
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_TYPE))
			{
				// Field types other than 24577 and 24578 return the default rather than an error.
				if (FDomainParameters.FieldType == 24577)
				{
					result = (byte[]) (SBConstants.__Global.SB_OID_FLD_TYPE_FP);
				}
				else if (FDomainParameters.FieldType == 24578)
				{
					result = (byte[]) (SBConstants.__Global.SB_OID_FLD_TYPE_F2M);
				}
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_TYPE_INT))
			{
				result = SBCryptoProvUtils.__Global.GetBufferFromInteger(FDomainParameters.FieldType);
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_H))
			{
				result = SBCryptoProvUtils.__Global.GetBufferFromInteger(FDomainParameters.H);
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_K1))
			{
				result = SBCryptoProvUtils.__Global.GetBufferFromInteger(FDomainParameters.K1);
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_K2))
			{
				result = SBCryptoProvUtils.__Global.GetBufferFromInteger(FDomainParameters.K2);
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_K3))
			{
				result = SBCryptoProvUtils.__Global.GetBufferFromInteger(FDomainParameters.K3);
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_K4))
			{
				result = SBCryptoProvUtils.__Global.GetBufferFromInteger(FDomainParameters.K4);
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_M))
			{
				result = SBCryptoProvUtils.__Global.GetBufferFromInteger(FDomainParameters.M);
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_P))
			{
				if ((FDomainParameters.P != null ? (int) (FDomainParameters.P.Length) : 0) > 0)
				{
					result = SBBufferUtils.__Global.CloneArray(FDomainParameters.P);
				}
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_A))
			{
				if ((FDomainParameters.A != null ? (int) (FDomainParameters.A.Length) : 0) > 0)
				{
					result = SBBufferUtils.__Global.CloneArray(FDomainParameters.A);
				}
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_B))
			{
				if ((FDomainParameters.B != null ? (int) (FDomainParameters.B.Length) : 0) > 0)
				{
					result = SBBufferUtils.__Global.CloneArray(FDomainParameters.B);
				}
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_N))
			{
				if ((FDomainParameters.N != null ? (int) (FDomainParameters.N.Length) : 0) > 0)
				{
					result = SBBufferUtils.__Global.CloneArray(FDomainParameters.N);
				}
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_X))
			{
				if ((FDomainParameters.X != null ? (int) (FDomainParameters.X.Length) : 0) > 0)
				{
					result = SBBufferUtils.__Global.CloneArray(FDomainParameters.X);
				}
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_Y))
			{
				if ((FDomainParameters.Y != null ? (int) (FDomainParameters.Y.Length) : 0) > 0)
				{
					result = SBBufferUtils.__Global.CloneArray(FDomainParameters.Y);
				}
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_BP))
			{
				// The base point is encoded with the same two-pass PointToBuffer call as Q, using
				// this key's compression and hybrid flags. A zero size from the first pass returns
				// the default unchanged.
				if (((FDomainParameters.X != null ? (int) (FDomainParameters.X.Length) : 0) > 0)
				    && ((FDomainParameters.Y != null ? (int) (FDomainParameters.Y.Length) : 0) > 0))
				{
					TmpI = 0;
					SBECCommon.__Global.PointToBuffer(FDomainParameters.X, FDomainParameters.Y,
					                                  FDomainParameters, ref result, ref TmpI, FCompressPoints, FHybridPoints);
					if (TmpI == 0)
					{
						return result;
					}
					SBUtils.__Global.SetLength(ref result, TmpI);
					SBECCommon.__Global.PointToBuffer(FDomainParameters.X, FDomainParameters.Y,
					                                  FDomainParameters, ref result, ref TmpI, FCompressPoints, FHybridPoints);
					SBUtils.__Global.SetLength(ref result, TmpI);
				}
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_QX))
			{
				// Coordinates are returned only while the public half is loaded.
				if ((FPublicKey) && ((FQX != null ? (int) (FQX.Length) : 0) > 0))
				{
					result = SBBufferUtils.__Global.CloneArray(FQX);
				}
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_QY))
			{
				if ((FPublicKey) && ((FQY != null ? (int) (FQY.Length) : 0) > 0))
				{
					result = SBBufferUtils.__Global.CloneArray(FQY);
				}
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_Q))
			{
				if (FPublicKey)
				{
					// Decoded form: the cached FQ is returned if present. Otherwise the point is
					// encoded from FQX/FQY and the encoding is cached in FQ for later reads.
					// Example: after SetKeyProp(EC_Q) with a compressed point, FQ holds those
					// bytes and the same compressed form comes back.
					if ((((FQX != null ? (int) (FQX.Length) : 0) > 0)) && (((FQY != null ? (int) (FQY.Length) : 0) > 0)))
					{
						if ((FQ != null ? (int) (FQ.Length) : 0) > 0)
						{
							SBUtils.__Global.SetLength(ref result, (FQ != null ? (int) (FQ.Length) : 0));
							SBBufferUtils.__Global.SBMove(
							                              FQ, 0, result, 0, (FQ != null ? (int) (FQ.Length) : 0));
						}
						else
						{
							TmpI = 0;
							SBECCommon.__Global.PointToBuffer(FQX, FQY,
							                                  FDomainParameters, ref result, ref TmpI, FCompressPoints, FHybridPoints);
							if (TmpI == 0)
							{
								return result;
							}
							SBUtils.__Global.SetLength(ref result, TmpI);
							SBECCommon.__Global.PointToBuffer(FQX, FQY,
							                                  FDomainParameters, ref result, ref TmpI, FCompressPoints, FHybridPoints);
							SBUtils.__Global.SetLength(ref result, TmpI);
							SBUtils.__Global.SetLength(ref FQ, TmpI);
							SBBufferUtils.__Global.SBMove(result, 0, FQ, 0, TmpI);
						}
					}
					else if ((FRawPoints && (((FQ != null ? (int) (FQ.Length) : 0) > 0))))
					{
						// Raw-point keys have no coordinates, so the stored bytes are returned as
						// they are.
						result = SBBufferUtils.__Global.CloneArray(FQ);
					}
				}
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_SEED))
			{
				result = SBBufferUtils.__Global.CloneArray(FDomainParameters.Seed);
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_D))
			{
				// The scalar is returned only while the secret half is loaded; otherwise the
				// default is returned.
				if ((FSecretKey) && ((FD != null ? (int) (FD.Length) : 0) > 0))
				{
					result = SBBufferUtils.__Global.CloneArray(FD);
				}
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_COMPRESS_POINTS))
			{
				result = SBCryptoProvUtils.__Global.GetBufferFromBool(FCompressPoints);
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_HYBRID_POINTS))
			{
				result = SBCryptoProvUtils.__Global.GetBufferFromBool(FHybridPoints);
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_RAW_POINT_FORMAT))
			{
				result = SBCryptoProvUtils.__Global.GetBufferFromBool(FRawPoints);
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_HASH_ALGORITHM))
			{
				// The hash algorithm is returned as its OID, not as the integer identifier kept in
				// the field.
				result = (byte[]) (SBConstants.__Global.GetOIDByHashAlgorithm(FHashAlgorithm));
			}
			else
			{
				result = base.GetKeyProp(PropID, Default);
			}
			return result;
		}

		/// <summary>
		/// Stores a property. The validity memo is cleared first for any ID. Field and field-type
		/// OIDs are checked, and unknown ones throw 88069. Point values are decoded against the
		/// current domain parameters.
		/// </summary>
		public override void SetKeyProp(byte[] PropID, byte[] Value)
		{
			int TmpI = 0;
			int TmpI2 = 0;
			byte[] TmpB = null;
			byte[] TmpB2 = null;
			byte Prefix = 0;
			FKeyValidityIsCached = false;
			FCachedKeyValidity = false;
			if (SBBufferUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_STRICT_VALIDATION))
			{
				bool NV = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);
				if (NV && !FStrictKeyValidation)
				{
					FKeyValidityIsCached = false;
					FCachedKeyValidity = false;
				}
				FStrictKeyValidation = NV;
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE))
			{
				FDomainParameters.CurveOID = Value;
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT))
			{
				FDomainParameters.Curve = (int) (SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0));
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD))
			{
				// Only the custom-field OID is accepted; it maps to field value 24832.
				if (SBBufferUtils.__Global.CompareContent(Value, SBConstants.__Global.SB_OID_FLD_CUSTOM))
				{
					FDomainParameters.Field = 24832;
				}
				else
				{
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88069, "Unknown elliptic curve field");
				}
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_INT))
			{
				FDomainParameters.Field = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_TYPE))
			{
				// The two known field-type OIDs map to 24577 and 24578; any other value throws.
				if (SBBufferUtils.__Global.CompareContent(Value, (byte[])SBConstants.__Global.SB_OID_FLD_TYPE_FP))
				{
					FDomainParameters.FieldType = 24577;
				}
				else if (SBBufferUtils.__Global.CompareContent(Value,
				                                               (byte[]) (SBConstants.__Global.SB_OID_FLD_TYPE_F2M)))
				{
					FDomainParameters.FieldType = 24578;
				}
				else
				{
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88069, "Unknown elliptic curve field");
				}
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_TYPE_INT))
			{
				FDomainParameters.FieldType = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_P))
			{
				// Explicit curve values are stored as copies. They do not touch the public point
				// already decoded under the old values.
				FDomainParameters.P = SBBufferUtils.__Global.CloneArray(Value);
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_M))
			{
				FDomainParameters.M = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_K1))
			{
				FDomainParameters.K1 = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_K2))
			{
				FDomainParameters.K2 = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_K3))
			{
				FDomainParameters.K3 = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_K4))
			{
				FDomainParameters.K4 = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_A))
			{
				FDomainParameters.A = SBBufferUtils.__Global.CloneArray(Value);
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_B))
			{
				FDomainParameters.B = SBBufferUtils.__Global.CloneArray(Value);
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_N))
			{
				FDomainParameters.N = SBBufferUtils.__Global.CloneArray(Value);
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_H))
			{
				FDomainParameters.H = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_X))
			{
				FDomainParameters.X = SBBufferUtils.__Global.CloneArray(Value);
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_Y))
			{
				FDomainParameters.Y = SBBufferUtils.__Global.CloneArray(Value);
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_SEED))
			{
				FDomainParameters.Seed = SBBufferUtils.__Global.CloneArray(Value);
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_BP))
			{
				// Two-pass decode of the base point against the current domain parameters: sizes
				// first, then the coordinates. A zero size for either coordinate means the bytes
				// did not decode, and an unsupported-value error naming EC_BP is raised.
				TmpI = 0;
				TmpI2 = 0;
				SBECCommon.__Global.BufferToPoint(Value, FDomainParameters, ref TmpB, ref TmpI, ref TmpB2,
				                                  ref TmpI2);
				if ((TmpI == 0) || (TmpI2 == 0))
				{
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88069, "Unsupported property value ({0})",
					                                             SBStrUtils.__Global.UTF8ToStr(
					                                                                           (byte[])
					                                                                           (SBCryptoProv.__Global.SB_KEYPROP_EC_BP)));
				}
				SBUtils.__Global.SetLength(ref TmpB, TmpI);
				SBUtils.__Global.SetLength(ref TmpB2, TmpI2);
				SBECCommon.__Global.BufferToPoint(Value, FDomainParameters, ref TmpB, ref TmpI, ref TmpB2,
				                                  ref TmpI2);
				SBUtils.__Global.SetLength(ref TmpB, TmpI);
				SBUtils.__Global.SetLength(ref TmpB2, TmpI2);
				FDomainParameters.X = TmpB;
				FDomainParameters.Y = TmpB2;
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_QX))
			{
				// Setting one coordinate empties the cached encoding. The key becomes public only
				// once both coordinates are non-empty.
				FQX = SBBufferUtils.__Global.CloneArray(Value);
				SBUtils.__Global.SetLength(ref FQ, 0);
				FPublicKey = ((FQX != null ? (int) (FQX.Length) : 0) > 0) && ((FQY != null ? (int) (FQY.Length) : 0) > 0);
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_QY))
			{
				FQY = SBBufferUtils.__Global.CloneArray(Value);
				SBUtils.__Global.SetLength(ref FQ, 0);
				FPublicKey = ((FQX != null ? (int) (FQX.Length) : 0) > 0) && ((FQY != null ? (int) (FQY.Length) : 0) > 0);
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_Q))
			{
				TmpI = 0;
				TmpI2 = 0;
				// Null or empty values return without changing the key, apart from the memo
				// cleared above.
				if ((Value != null ? (int) (Value.Length) : 0) < 1)
				{
					return;
				}
				// Raw mode keeps the bytes undecoded and marks the key public at once.
				if (FRawPoints)
				{
					FQ = SBBufferUtils.__Global.CloneArray(Value);
					FPublicKey = true;
					
					return;
				}
				// The prefix byte is kept so the compression flags can follow the imported
				// encoding.
				Prefix = (byte) (Value[0]);
				// The first pass learns the coordinate sizes. A zero size means the point did not
				// decode, and the error text then says whether the curve itself fails its check.
				SBECCommon.__Global.BufferToPoint(Value, FDomainParameters,
				                                  ref FQX, ref TmpI, ref FQY, ref TmpI2);
				if ((TmpI == 0) || (TmpI2 == 0))
				{
					if (!FDomainParameters.Check())
					{
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88069, "Unsupported property value ({0}): Unknown elliptic curve",
						                                             SBStrUtils.__Global.UTF8ToStr(
						                                                                           (byte[]) (SBCryptoProv.__Global.
						                                            SB_KEYPROP_EC_Q)));
					}
					else
					{
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88069, "Unsupported property value ({0})",
						                                             SBStrUtils.__Global.UTF8ToStr(
						                                                                           (byte[])
						                                                                           (SBCryptoProv.__Global.
						                                                                            SB_KEYPROP_EC_Q)));
					}
				}
				// Second pass: the coordinates are grown to the reported sizes, written, and
				// trimmed to the written lengths.
				SBUtils.__Global.SetLength(ref FQX, TmpI);
				SBUtils.__Global.SetLength(ref FQY, TmpI2);
				SBECCommon.__Global.BufferToPoint(Value, FDomainParameters,
				                                  ref FQX, ref TmpI, ref FQY, ref TmpI2);
				SBUtils.__Global.SetLength(ref FQX, TmpI);
				SBUtils.__Global.SetLength(ref FQY, TmpI2);
				FPublicKey = ((FQX != null ? (int) (FQX.Length) : 0) > 0) && ((FQY != null ? (int) (FQY.Length) : 0) > 0);
				// The original encoding is cached in FQ, so GetKeyProp(EC_Q) returns these exact
				// bytes instead of re-encoding.
				SBUtils.__Global.SetLength(ref FQ, (Value != null ? (int) (Value.Length) : 0));
				SBBufferUtils.__Global.SBMove(Value, 0, FQ, 0,
				                              (Value != null ? (int) (Value.Length) : 0));
				// Selecting the compression option
				if ((Prefix == 2) || (Prefix == 3))
				{
					// Example: prefix 3 turns compression on and leaves the hybrid flag as it was,
					// prefix 7 turns both on, and prefix 4 turns both off.
					FCompressPoints = true;
				}
				else if ((Prefix == 6)
				         || (Prefix == 7))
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
			else if (SBBufferUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_D))
			{
				// FSecretKey follows whether the scalar is non-empty, so setting an empty value
				// unloads the secret half.
				FD = SBBufferUtils.__Global.CloneArray(Value);
				FSecretKey = (FD != null ? (int) (FD.Length) : 0) > 0;
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_COMPRESS_POINTS))
			{
				FCompressPoints = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_HYBRID_POINTS))
			{
				FHybridPoints = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_RAW_POINT_FORMAT))
			{
				// Raw mode affects only later EC_Q writes; a point already decoded stays in
				// FQX/FQY.
				FRawPoints = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_HASH_ALGORITHM))
			{
				FHashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(Value);
			}
			else
			{
				base.SetKeyProp(PropID, Value);
			}
			SBUtils.__Global.ReleaseArray(ref TmpB);
			SBUtils.__Global.ReleaseArray(ref TmpB2);
		}

		/// <summary>
		/// Always reports false.
		/// </summary>
		public override bool AsyncOperationFinished()
		{
			bool result = false;
			result = false;
			return result;
		}

		/// <summary>
		/// Compares the algorithm, the curve number, the explicit domain values P, A, B, N, X and
		/// Y, the scalar, the coordinates and, in raw mode, the encoded point. After the curve
		/// number, each check is a length match plus a byte compare, ANDed into the result, so one
		/// mismatch makes the result false. The other key's values are read through its GetKeyProp,
		/// so a gated value comes back as the empty default when a key of this class has that half
		/// unloaded.
		/// </summary>
		public override bool Equals(SBCryptoProv.TElCustomCryptoKey Source, bool PublicOnly, SBCryptoProv.TElCPParameters Params = null)
		{
			bool result = default(bool);
			byte[] TmpB = null;
			try
			{
				result = false;
				// Different algorithm IDs end the comparison at once with false.
				if (Algorithm != Source.Algorithm)
				{
					return result;
				}
				// Curve numbers are compared as the integer buffers both keys return for
				// EC_CURVE_INT.
				result = SBBufferUtils.__Global.CompareContent(GetKeyProp((byte[]) (SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT), (byte[]) (null)),
				                                               Source.GetKeyProp((byte[])
				                                                                 (SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT),
				                                                                 null));
				TmpB = Source.GetKeyProp((byte[]) (SBCryptoProv.__Global.SB_KEYPROP_EC_P), null);
				result = (result)
				         && ((FDomainParameters.P != null ? (int) (FDomainParameters.P.Length) : 0)
				             == (TmpB != null ? (int) (TmpB.Length) : 0))
				         && (SBBufferUtils.__Global.CompareMem(FDomainParameters.P, 0,
				                                               TmpB, 0, (FDomainParameters.P != null ? (int) (FDomainParameters.P.Length) : 0)));
				TmpB = Source.GetKeyProp((byte[]) (SBCryptoProv.__Global.SB_KEYPROP_EC_A), null);
				result = (result)
				         && ((FDomainParameters.A != null ? (int) (FDomainParameters.A.Length) : 0)
				             == (TmpB != null ? (int) (TmpB.Length) : 0))
				         && (SBBufferUtils.__Global.CompareMem(FDomainParameters.A, 0,
				                                               TmpB, 0, (FDomainParameters.A != null ? (int) (FDomainParameters.A.Length) : 0)));
				TmpB = Source.GetKeyProp((byte[]) (SBCryptoProv.__Global.SB_KEYPROP_EC_B), null);
				result = (result)
				         && ((FDomainParameters.B != null ? (int) (FDomainParameters.B.Length) : 0)
				             == (TmpB != null ? (int) (TmpB.Length) : 0))
				         && (SBBufferUtils.__Global.CompareMem(FDomainParameters.B, 0,
				                                               TmpB, 0, (FDomainParameters.B != null ? (int) (FDomainParameters.B.Length) : 0)));
				TmpB = Source.GetKeyProp((byte[]) (SBCryptoProv.__Global.SB_KEYPROP_EC_N), null);
				result = (result)
				         && ((FDomainParameters.N != null ? (int) (FDomainParameters.N.Length) : 0)
				             == (TmpB != null ? (int) (TmpB.Length) : 0))
				         && (SBBufferUtils.__Global.CompareMem(FDomainParameters.N, 0,
				                                               TmpB, 0, (FDomainParameters.N != null ? (int) (FDomainParameters.N.Length) : 0)));
				TmpB = Source.GetKeyProp((byte[]) (SBCryptoProv.__Global.SB_KEYPROP_EC_X), null);
				result = (result) && ((FDomainParameters.X != null ? (int) (FDomainParameters.X.Length) : 0)
				                      == (TmpB != null ? (int) (TmpB.Length) : 0))
				         && (SBBufferUtils.__Global.CompareMem(FDomainParameters.X, 0,
				                                               TmpB, 0, (FDomainParameters.X != null ? (int) (FDomainParameters.X.Length) : 0)));
				TmpB = Source.GetKeyProp((byte[]) (SBCryptoProv.__Global.SB_KEYPROP_EC_Y), null);
				result = (result) && ((FDomainParameters.Y != null ? (int) (FDomainParameters.Y.Length) : 0)
				                      == (TmpB != null ? (int) (TmpB.Length) : 0))
				         && (SBBufferUtils.__Global.CompareMem(FDomainParameters.Y, 0,
				                                               TmpB, 0, (FDomainParameters.Y != null ? (int) (FDomainParameters.Y.Length) : 0)));
				// The private scalar is compared only when PublicOnly is not set.
				if (!PublicOnly)
				{
				TmpB = Source.GetKeyProp((byte[]) (SBCryptoProv.__Global.SB_KEYPROP_EC_D), null);
				result = (result) && ((FD != null ? (int) (FD.Length) : 0)
				                      == (TmpB != null ? (int) (TmpB.Length) : 0))
				         && (SBBufferUtils.__Global.CompareMem(FD, 0,
				                                               TmpB, 0, (FD != null ? (int) (FD.Length) : 0)));
				}
				// Coordinates are compared even for raw-point keys, where both sides usually hold
				// none.
				TmpB = Source.GetKeyProp((byte[]) (SBCryptoProv.__Global.SB_KEYPROP_EC_QX), null);
				result = (result) && ((FQX != null ? (int) (FQX.Length) : 0)
				                      == (TmpB != null ? (int) (TmpB.Length) : 0))
				         && (SBBufferUtils.__Global.CompareMem(FQX, 0,
				                                               TmpB, 0, (FQX != null ? (int) (FQX.Length) : 0)));
				TmpB = Source.GetKeyProp((byte[]) (SBCryptoProv.__Global.SB_KEYPROP_EC_QY), null);
				result = (result) && ((FQY != null ? (int) (FQY.Length) : 0)
				                      == (TmpB != null ? (int) (TmpB.Length) : 0))
				         && (SBBufferUtils.__Global.CompareMem(FQY, 0,
				                                               TmpB, 0, (FQY != null ? (int) (FQY.Length) : 0)));
				// In raw mode the encoded point is compared as well, since it is the only form of
				// the point.
				if (FRawPoints)
				{
					TmpB = Source.GetKeyProp((byte[]) (SBCryptoProv.__Global.SB_KEYPROP_EC_Q), null);
					result = (result) && ((FQ != null ? (int) (FQ.Length) : 0)
					                      == (TmpB != null ? (int) (TmpB.Length) : 0))
					         && (SBBufferUtils.__Global.CompareMem(FQ, 0,
					                                               TmpB,
					                                               0, (FQ != null ? (int) (FQ.Length) : 0)));
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref TmpB);
			}
			return result;
		}

		/// <summary>
		/// Same checks as Equals with PublicOnly set and without the raw encoded-point step: the
		/// curve, the explicit domain values and the public coordinates must agree, and the scalar
		/// is not consulted.
		/// </summary>
		public override bool Matches(SBCryptoProv.TElCustomCryptoKey Source, SBCryptoProv.TElCPParameters Params = null)
		{
			bool result = default(bool);
			byte[] TmpB = null;
			try
			{
				result = false;
				if (Algorithm != Source.Algorithm)
				{
					return result;
				}
				// A curve-number mismatch makes the result false, and the following checks cannot
				// turn it back to true.
				result = SBBufferUtils.__Global.CompareContent(GetKeyProp((byte[]) (SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT), (byte[]) (null)),
				                                               Source.GetKeyProp((byte[]) (SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT), null));
				TmpB = Source.GetKeyProp((byte[]) (SBCryptoProv.__Global.SB_KEYPROP_EC_P), null);
				result = (result)
				         && ((FDomainParameters.P != null ? (int) (FDomainParameters.P.Length) : 0)
				             == (TmpB != null ? (int) (TmpB.Length) : 0))
				         && (SBBufferUtils.__Global.CompareMem(FDomainParameters.P, 0,
				                                               TmpB, 0, (FDomainParameters.P != null ? (int) (FDomainParameters.P.Length) : 0)));
				TmpB = Source.GetKeyProp((byte[]) (SBCryptoProv.__Global.SB_KEYPROP_EC_A), null);
				result = (result)
				         && ((FDomainParameters.A != null ? (int) (FDomainParameters.A.Length) : 0)
				             == (TmpB != null ? (int) (TmpB.Length) : 0))
				         && (SBBufferUtils.__Global.CompareMem(FDomainParameters.A, 0,
				                                               TmpB, 0, (FDomainParameters.A != null ? (int) (FDomainParameters.A.Length) : 0)));
				TmpB = Source.GetKeyProp((byte[]) (SBCryptoProv.__Global.SB_KEYPROP_EC_B), null);
				result = (result)
				         && ((FDomainParameters.B != null ? (int) (FDomainParameters.B.Length) : 0)
				             == (TmpB != null ? (int) (TmpB.Length) : 0))
				         && (SBBufferUtils.__Global.CompareMem(FDomainParameters.B, 0,
				                                               TmpB, 0, (FDomainParameters.B != null ? (int) (FDomainParameters.B.Length) : 0)));
				TmpB = Source.GetKeyProp((byte[]) (SBCryptoProv.__Global.SB_KEYPROP_EC_N), null);
				result = (result)
				         && ((FDomainParameters.N != null ? (int) (FDomainParameters.N.Length) : 0)
				             == (TmpB != null ? (int) (TmpB.Length) : 0))
				         && (SBBufferUtils.__Global.CompareMem(FDomainParameters.N, 0,
				                                               TmpB, 0, (FDomainParameters.N != null ? (int) (FDomainParameters.N.Length) : 0)));
				TmpB = Source.GetKeyProp((byte[]) (SBCryptoProv.__Global.SB_KEYPROP_EC_X), null);
				result = (result) && ((FDomainParameters.X != null ? (int) (FDomainParameters.X.Length) : 0)
				                      == (TmpB != null ? (int) (TmpB.Length) : 0))
				         && (SBBufferUtils.__Global.CompareMem(FDomainParameters.X, 0,
				                                               TmpB, 0, (FDomainParameters.X != null ? (int) (FDomainParameters.X.Length) : 0)));
				TmpB = Source.GetKeyProp((byte[]) (SBCryptoProv.__Global.SB_KEYPROP_EC_Y), null);
				result = (result) && ((FDomainParameters.Y != null ? (int) (FDomainParameters.Y.Length) : 0)
				                      == (TmpB != null ? (int) (TmpB.Length) : 0))
				         && (SBBufferUtils.__Global.CompareMem(FDomainParameters.Y, 0,
				                                               TmpB, 0, (FDomainParameters.Y != null ? (int) (FDomainParameters.Y.Length) : 0)));
				TmpB = Source.GetKeyProp((byte[]) (SBCryptoProv.__Global.SB_KEYPROP_EC_QX), null);
				result = (result) && ((FQX != null ? (int) (FQX.Length) : 0)
				                      == (TmpB != null ? (int) (TmpB.Length) : 0))
				         && (SBBufferUtils.__Global.CompareMem(FQX, 0,
				                                               TmpB, 0, (FQX != null ? (int) (FQX.Length) : 0)));
				TmpB = Source.GetKeyProp((byte[]) (SBCryptoProv.__Global.SB_KEYPROP_EC_QY), null);
				result = (result) && ((FQY != null ? (int) (FQY.Length) : 0)
				                      == (TmpB != null ? (int) (TmpB.Length) : 0))
				         && (SBBufferUtils.__Global.CompareMem(FQY, 0,
				                                               TmpB, 0, (FQY != null ? (int) (FQY.Length) : 0)));
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref TmpB);
			}
			return result;
		}

		public override SBCryptoProv.TElCustomCryptoKey.MetaClass GetMetaClass()
		{
			return TElBuiltInECCryptoKey.MetaClass.Instance;
		}

		/// <summary>
		/// Factory object for this key type: a single shared Instance, created in the static
		/// constructor, reports the type and constructs new keys on a given provider.
		/// </summary>
		public class MetaClass : SBCryptoProvBuiltIn.TElBuiltInCryptoKey.MetaClass
		{
			public static readonly TElBuiltInECCryptoKey.MetaClass Instance;
			
			protected internal MetaClass()
			{
			}

			public override System.Type ActualType()
			{
				return typeof(TElBuiltInECCryptoKey);
			}

			/// <summary>
			/// Each call builds a new key, which starts out reset with no halves loaded.
			/// </summary>
			public override object @new(SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElBuiltInECCryptoKey(CryptoProvider);
			}

			static MetaClass()
			{
				Instance = new TElBuiltInECCryptoKey.MetaClass();
			}
		}
	}
}
