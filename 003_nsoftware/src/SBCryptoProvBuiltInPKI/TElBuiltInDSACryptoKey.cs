/*
 * Holds a DSA key in memory as the byte arrays p, q, g, y and x, plus an encoded private-key blob,
 * and exposes it through the provider's generic key interface. Keys enter through generation,
 * secret or public import, or individual SetKeyProp calls, and leave through the export methods or
 * property reads. Generation and secret import use a two-pass pattern: a first call reports the
 * needed lengths, the arrays are sized, and a second call fills them. A lazily computed validity
 * result is cached and cleared by each method that changes key material. PrepareForSigning starts
 * an asynchronous DSA computation whose token lives in FToken until it is cancelled, reset or
 * destroyed.
 */
using System;
using SBCryptoProv;
using SBTypes;
using SBMath;
using SBCryptoProvBuiltIn;
using SBASN1Tree;
using SBPKIAsync;
using static SBUtils.__Global;
using static SBBufferUtils.__Global;
using static SBConstants.__Global;
using static SBCryptoProv.__Global;
using static SBCryptoProvUtils.__Global;
using static SBDSA.__Global;
using static SBASN1Tree.__Global;
using static SBMath.__Global;
using static SBPKIAsync.__Global;
using static SBCryptoProvBuiltInPKI.__Global;

namespace SBCryptoProvBuiltInPKI {
internal partial class TElBuiltInDSACryptoKey : TElBuiltInCryptoKey
{
	/// <summary>
	/// Numeric codes passed to the thrown exceptions and identifiers compared against
	/// FHashAlgorithm and returned by GetAlgorithm.
	/// </summary>
	private const int SB_ERROR_INVALID_KEY = 88070;
	private const int SB_ERROR_KEY_TOO_LONG = 88071;
	private const int SB_ERROR_OUT_BUFFER_TOO_SMALL = 88080;
	private const int SB_ERROR_PROPERTY_READONLY = 88091;
	private const int SB_ERROR_KEYGEN_FAILED = 88095;
	private const int SB_ERROR_KEY_PREPARED = 88096;
	private const int SB_ALGORITHM_DGST_SHA1 = 28929;
	private const int SB_ALGORITHM_DGST_SHA256 = 28932;
	private const int SB_ALGORITHM_DGST_SHA384 = 28933;
	private const int SB_ALGORITHM_DGST_SHA512 = 28934;
	private const int SB_ALGORITHM_DGST_SHA224 = 28935;
	private const int SB_ALGORITHM_ASYMMETRIC_DSA = 29698;
	/// <summary>
	/// DER tag bytes for INTEGER, BIT STRING, OBJECT IDENTIFIER and constructed SEQUENCE, used when
	/// building and checking the ASN.1 trees below.
	/// </summary>
	private const byte SB_ASN1_INTEGER = 2;
	private const byte SB_ASN1_BIT_STRING = 3;
	private const byte SB_ASN1_OBJECT = 6;
	private const byte SB_ASN1_SEQUENCE = 48;

	/// <summary>
	/// GetIsPublic and GetIsSecret return these flags. Generate, the import methods and SetKeyProp
	/// set them, and Reset and ClearSecret clear them.
	/// </summary>
	internal bool FPublicKey;
	internal bool FSecretKey;
	/// <summary>
	/// Encoded private key, written by EncodePrivateKey in Generate or copied from the input in
	/// ImportSecret. ExportSecret returns it as is, and it is emptied whenever the key becomes
	/// public-only.
	/// </summary>
	internal byte[] FKeyBlob;
	/// <summary>
	/// Key components as raw byte arrays: the domain parameters p, q, g, the public value y and the
	/// private value x.
	/// </summary>
	internal byte[] PrimeModulus;
	internal byte[] SubgroupOrder;
	internal byte[] Generator;
	internal byte[] PublicValue;
	internal byte[] PrivateValue;
	/// <summary>
	/// Forwarded to IsValidKey as its strictness argument.
	/// </summary>
	internal bool FStrictKeyValidation;
	/// <summary>
	/// Set through SetKeyProp from a hash OID. When no explicit size is given, it selects the
	/// subgroup size in Generate.
	/// </summary>
	internal int FHashAlgorithm;
	/// <summary>
	/// Non-null only between PrepareForSigning and CancelPreparation, Reset or Destroy. A second
	/// PrepareForSigning while it is set throws.
	/// </summary>
	internal TElPublicKeyComputationToken FToken;
	internal bool FReleaseToken;
	/// <summary>
	/// GetIsValid fills FCachedKeyValidity once and sets this flag. Every method that changes key
	/// material clears both fields so that validity is computed again.
	/// </summary>
	internal bool FKeyValidityIsCached;
	internal bool FCachedKeyValidity;
	/// <summary>
	/// Normalises each component through TrimParam. PrivateValue is trimmed only when non-empty, so
	/// a public-only key keeps its empty x. ImportSecret calls this after decoding.
	/// </summary>
	internal void TrimParams()
	{
		unchecked
		{
			PrimeModulus = TrimParam(PrimeModulus);
			SubgroupOrder = TrimParam(SubgroupOrder);
			Generator = TrimParam(Generator);
			PublicValue = TrimParam(PublicValue);
			if (PrivateValue != null && PrivateValue.Length > 0)
			{
				PrivateValue = TrimParam(PrivateValue);
			}
		}
	}
	/// <summary>
	/// Generates fresh domain parameters and a key pair of the given sizes, then encodes them into
	/// FKeyBlob. The flags are cleared first, so a failure leaves the key neither public nor
	/// secret.
	/// </summary>
	internal void Generate(int PBits, int QBits)
	{
		// A MaxPublicKeySize of zero or less disables the limit. With a limit of 2048, asking for
		// 3072 bits throws before any work is done.
		if ((FCryptoProvider != null) && (FCryptoProvider.Options.MaxPublicKeySize > 0) && (PBits > FCryptoProvider.Options.MaxPublicKeySize))
		{
			throw new EElBuiltInCryptoProviderError(SB_ERROR_KEY_TOO_LONG, "Public key is too long");
		}
		FPublicKey = false;
		FSecretKey = false;
		FKeyValidityIsCached = false;
		FCachedKeyValidity = false;
		int PLen, QLen, GLen, YLen, XLen, TempLen;
		bool UsePlatformKeyGeneration;
		if (FCryptoProvider is TElBuiltInCryptoProvider) {
			// The platform generator is used only when the option is on and either external
			// generation is supported or falling back is disallowed. With the option on, support
			// absent and rollback allowed, the built-in path is taken.
			UsePlatformKeyGeneration = ((FCryptoProvider as TElBuiltInCryptoProvider).Options as TElBuiltInCryptoProviderOptions).UsePlatformKeyGeneration && (ExternalGenerationSupported() || !((FCryptoProvider as TElBuiltInCryptoProvider).Options as TElBuiltInCryptoProviderOptions).RollbackToBuiltInKeyGeneration);
		} else {
			UsePlatformKeyGeneration = false;
		}
		PLen = 0;
		QLen = 0;
		GLen = 0;
		YLen = 0;
		XLen = 0;
		TempLen = 0;
		if (UsePlatformKeyGeneration)
		{
			// Sizing pass: the return value is ignored, and only the lengths written back into
			// PLen..XLen are used to size the arrays.
			ExternalGenerateEx(PBits, QBits, ref PrimeModulus, ref PLen, ref SubgroupOrder, ref QLen, ref Generator, ref GLen, ref PublicValue, ref YLen, ref PrivateValue, ref XLen, null, null);
		}
		else
		{
			GenerateEx(PBits, QBits, ref PrimeModulus, ref PLen, ref SubgroupOrder, ref QLen, ref Generator, ref GLen, ref PublicValue, ref YLen, ref PrivateValue, ref XLen, null, null);
		}
		// Arrays are allocated to the reported lengths before the filling pass.
		SetLength(ref PrimeModulus, PLen);
		SetLength(ref SubgroupOrder, QLen);
		SetLength(ref Generator, GLen);
		SetLength(ref PublicValue, YLen);
		SetLength(ref PrivateValue, XLen);
		bool Generated;
		if (UsePlatformKeyGeneration)
		{
			// Filling pass: its result decides success, and the lengths are updated to what was
			// actually written.
			Generated = ExternalGenerateEx(PBits, QBits, ref PrimeModulus, ref PLen, ref SubgroupOrder, ref QLen, ref Generator, ref GLen, ref PublicValue, ref YLen, ref PrivateValue, ref XLen, null, null);
		}
		else
		{
			Generated = GenerateEx(PBits, QBits, ref PrimeModulus, ref PLen, ref SubgroupOrder, ref QLen, ref Generator, ref GLen, ref PublicValue, ref YLen, ref PrivateValue, ref XLen, null, null);
		}
		if (!Generated)
		{
			throw new EElBuiltInCryptoProviderError(SB_ERROR_KEYGEN_FAILED, "Key generation failed");
		}
		// Same two-pass pattern for the blob: the first call yields TempLen, the buffer is sized,
		// and the second call encodes into it.
		EncodePrivateKey(PrimeModulus, SubgroupOrder, Generator, PublicValue, PrivateValue, ref FKeyBlob, ref TempLen);
		SetLength(ref FKeyBlob, TempLen);
		EncodePrivateKey(PrimeModulus, SubgroupOrder, Generator, PublicValue, PrivateValue, ref FKeyBlob, ref TempLen);
		unchecked
		{
			// Final trim to the lengths from the filling passes, which can be shorter than the
			// sizing estimates.
			SetLength(ref PrimeModulus, PLen);
			SetLength(ref SubgroupOrder, QLen);
			SetLength(ref Generator, GLen);
			SetLength(ref PublicValue, YLen);
			SetLength(ref PrivateValue, XLen);
			SetLength(ref FKeyBlob, TempLen);
			FSecretKey = true;
			FPublicKey = true;
		}
	}
	/// <summary>
	/// Chooses the subgroup size, then delegates to the two-argument overload. The first source
	/// with a non-zero value wins, in this order: an explicit SB_KEYPROP_DSA_QBITS parameter, the
	/// configured hash, then a table keyed by Bits.
	/// </summary>
	public override void Generate(int Bits, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
	{
		unchecked
		{
			if ((FCryptoProvider != null) && (FCryptoProvider.Options.MaxPublicKeySize > 0) && (Bits > FCryptoProvider.Options.MaxPublicKeySize))
			{
				throw new EElBuiltInCryptoProviderError(SB_ERROR_KEY_TOO_LONG, "Public key is too long");
			}
			int QBits = 0;
			if (Params != null)
			{
				// Scans the parameters in order and stops at the first matching OID. A value of 0
				// there falls through to the later rules.
				int LastIndex = Params.Count - 1;
				int I = 0;
				if (I <= LastIndex)
				{
					do
					{
						if (CompareContent(Params.get_OIDs(I), SB_KEYPROP_DSA_QBITS))
						{
							QBits = GetIntegerPropFromBuffer(Params[I], 0);
							break;
						}
						I++;
					}
					while (I != LastIndex + 1);
				}
			}
			// The hash output size gives q. Any other FHashAlgorithm, including the reset value 0,
			// leaves it at 0.
			int _QBits = 0;
			if (FHashAlgorithm == SB_ALGORITHM_DGST_SHA1)
			{
				_QBits = 160;
			}
			else
			{
				if (FHashAlgorithm == SB_ALGORITHM_DGST_SHA224)
				{
					_QBits = 224;
				}
				else
				{
					if (FHashAlgorithm == SB_ALGORITHM_DGST_SHA256)
					{
						_QBits = 256;
					}
					else
					{
						if (FHashAlgorithm == SB_ALGORITHM_DGST_SHA384)
						{
							_QBits = 384;
						}
						else
						{
							if (FHashAlgorithm == SB_ALGORITHM_DGST_SHA512)
							{
								_QBits = 512;
							}
						}
					}
				}
			}
			if (QBits == 0)
			{
				QBits = _QBits;
			}
			// Size table used when nothing else applies: up to 1024 gives 160, up to 3072 gives
			// 256, up to 8192 gives 384, and larger gives 512. For example, Bits 2048 with no hash
			// set yields 256, while Bits 1024 with SHA-256 configured also yields 256, because the
			// hash takes precedence.
			if (QBits == 0)
			{
				if (Bits <= 1024)
				{
					QBits = 160;
				}
				else
				{
					if (Bits <= 2048)
					{
						QBits = 256;
					}
					else
					{
						if (Bits <= 3072)
						{
							QBits = 256;
						}
						else
						{
							if (Bits <= 8192)
							{
								QBits = 384;
							}
							else
							{
								QBits = 512;
							}
						}
					}
				}
			}
			Generate(Bits, QBits);
		}
	}
	protected internal override bool GetIsPublic()
	{
		unchecked
		{
			return FPublicKey;
		}
	}
	protected internal override bool GetIsSecret()
	{
		unchecked
		{
			return FSecretKey;
		}
	}
	/// <summary>
	/// Exportable is always reported true and persistence always false, whatever the key holds.
	/// </summary>
	protected internal override bool GetIsExportable()
	{
		unchecked
		{
			return true;
		}
	}
	protected internal override bool GetIsPersistent()
	{
		unchecked
		{
			return false;
		}
	}
	/// <summary>
	/// Computes validity on first use only. FSecretKey tells IsValidKey whether x is checked as
	/// well, and the result stays cached until a mutating method clears FKeyValidityIsCached.
	/// </summary>
	protected internal override bool GetIsValid()
	{
		if (!FKeyValidityIsCached)
		{
			if (FSecretKey)
			{
				FCachedKeyValidity = IsValidKey(PrimeModulus, SubgroupOrder, Generator, PublicValue, PrivateValue, true, FStrictKeyValidation);
			}
			else
			{
				FCachedKeyValidity = IsValidKey(PrimeModulus, SubgroupOrder, Generator, PublicValue, PrivateValue, false, FStrictKeyValidation);
			}
			FKeyValidityIsCached = true;
		}
		return FCachedKeyValidity;
	}
	protected internal override int GetAlgorithm()
	{
		unchecked
		{
			return SB_ALGORITHM_ASYMMETRIC_DSA;
		}
	}
	protected internal override TElCustomCryptoKeyContainer GetKeyContainer()
	{
		// No key container is associated with this key type.
		unchecked
		{
			return null;
		}
	}
	public TElBuiltInDSACryptoKey(TElCustomCryptoProvider CryptoProvider) : base(CryptoProvider)
	{
		unchecked
		{
			// Reset puts every field into the empty state so a new key is neither public nor
			// secret.
			Reset();
		}
	}
	/// <summary>
	/// Frees any pending signing token before releasing the component arrays and handing over to
	/// the base destructor.
	/// </summary>
	public override void Destroy()
	{
		unchecked
		{
			if (FToken != null)
			{
				object TokenObj = FToken;
				FreeAndNil(ref TokenObj);
				FToken = (TElPublicKeyComputationToken)TokenObj;
			}
			SBUtils.__Global.ReleaseArray(ref FKeyBlob);
			SBUtils.__Global.ReleaseArray(ref PrimeModulus);
			SBUtils.__Global.ReleaseArray(ref SubgroupOrder);
			SBUtils.__Global.ReleaseArray(ref Generator);
			SBUtils.__Global.ReleaseArray(ref PublicValue);
			SBUtils.__Global.ReleaseArray(ref PrivateValue);
			base.Destroy();
		}
	}
	public override void Reset()
	{
		unchecked
		{
			// The base is reset first, then every component is emptied. A pending token is freed
			// directly, without calling Cancel as CancelPreparation does.
			base.Reset();
			FPublicKey = false;
			FSecretKey = false;
			SBUtils.__Global.SetLength(ref FKeyBlob, 0);
			SBUtils.__Global.SetLength(ref PrimeModulus, 0);
			SBUtils.__Global.SetLength(ref SubgroupOrder, 0);
			SBUtils.__Global.SetLength(ref Generator, 0);
			SBUtils.__Global.SetLength(ref PublicValue, 0);
			SBUtils.__Global.SetLength(ref PrivateValue, 0);
			FStrictKeyValidation = false;
			FHashAlgorithm = 0;
			FKeyValidityIsCached = false;
			FCachedKeyValidity = false;
			if (FToken != null)
			{
				object TokenObj = FToken;
				FreeAndNil(ref TokenObj);
				FToken = (TElPublicKeyComputationToken)TokenObj;
			}
		}
	}
	/// <summary>
	/// Two formats. With SB_KEYPROP_STD_FORMAT the input is SEQUENCE { SEQUENCE { OID, SEQUENCE {
	/// p, q, g } }, BIT STRING wrapping INTEGER y }. Otherwise it is a bare INTEGER y, and only
	/// PublicValue is replaced. The first path leaves the key public-only, and the second changes no flag.
	/// </summary>
	public override void ImportPublic(byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null)
	{
		// The cache is cleared before parsing, so even a failed import drops any earlier validity
		// result.
		FKeyValidityIsCached = false;
		FCachedKeyValidity = false;
		bool Success = false;
		if (GetBoolParameter(Params, SB_KEYPROP_STD_FORMAT, false))
		{
			byte[] NewP = null;
			byte[] NewQ = null;
			byte[] NewG = null;
			byte[] NewY = null;
			TElASN1ConstrainedTag tmpPublicKey = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (!tmpPublicKey.LoadFromBuffer(Buffer, StartIndex, Size))
				{
					throw new EElBuiltInCryptoProviderError(SB_ERROR_INVALID_KEY, "Invalid public key");
				}
				// Requires exactly one outer SEQUENCE holding an algorithm SEQUENCE and a BIT
				// STRING. Any other shape leaves Success false and ends in the exception below.
				if ((tmpPublicKey.Count == 1) && tmpPublicKey.GetField(0).CheckType(SB_ASN1_SEQUENCE, true) && ((TElASN1ConstrainedTag)(tmpPublicKey.GetField(0))).Count == 2 && ((TElASN1ConstrainedTag)(tmpPublicKey.GetField(0))).GetField(0).CheckType(SB_ASN1_SEQUENCE, true) && ((TElASN1ConstrainedTag)(tmpPublicKey.GetField(0))).GetField(1).CheckType(SB_ASN1_BIT_STRING, false))
				{
					TElASN1ConstrainedTag AlgID = (TElASN1ConstrainedTag)(((TElASN1ConstrainedTag)(tmpPublicKey.GetField(0))).GetField(0));
					if (AlgID.Count == 2 && AlgID.GetField(0).CheckType(SB_ASN1_OBJECT, false) && AlgID.GetField(1).CheckType(SB_ASN1_SEQUENCE, true) && CompareContent(((TElASN1SimpleTag)(AlgID.GetField(0))).Content, SB_OID_DSA))
					{
						AlgID = (TElASN1ConstrainedTag)(AlgID.GetField(1));
						if (AlgID.Count == 3 && AlgID.GetField(0).CheckType(SB_ASN1_INTEGER, false) && AlgID.GetField(1).CheckType(SB_ASN1_INTEGER, false) && AlgID.GetField(2).CheckType(SB_ASN1_INTEGER, false))
						{
							NewP = ((TElASN1SimpleTag)(AlgID.GetField(0))).Content;
							NewQ = ((TElASN1SimpleTag)(AlgID.GetField(1))).Content;
							NewG = ((TElASN1SimpleTag)(AlgID.GetField(2))).Content;
							// Per DER, the BIT STRING's first byte is the unused-bits count. It is
							// stripped, and the rest is read as the encoded INTEGER y.
							byte[] TempArr = ((TElASN1SimpleTag)(((TElASN1ConstrainedTag)(tmpPublicKey.GetField(0))).GetField(1))).Content;
							// An empty BIT STRING content leaves Success false, so the import is
							// rejected.
							if (TempArr != null && TempArr.Length > 0)
							{
								int LenLen = 0;
								TempArr = CloneArray(TempArr, 1, TempArr.Length - 1);
								TempArr = ASN1ReadSimpleValue(TempArr, ref LenLen);
								NewY = TempArr;
								Success = true;
							}
						}
					}
				}
				if (Success)
				{
					// Fields are replaced only after the whole structure has parsed, so malformed
					// input leaves the previous key material in place.
					PrimeModulus = NewP;
					SubgroupOrder = NewQ;
					Generator = NewG;
					PublicValue = NewY;
					PrivateValue = EmptyArray();
					SBUtils.__Global.SetLength(ref FKeyBlob, 0);
					FPublicKey = true;
					FSecretKey = false;
				}
				else
				{
					throw new EElBuiltInCryptoProviderError(SB_ERROR_INVALID_KEY, "Invalid public key");
				}
			}
			finally
			{
				object TagObj = tmpPublicKey;
				FreeAndNil(ref TagObj);
				tmpPublicKey = (TElASN1ConstrainedTag)TagObj;
			}
		}
		else
		{
			TElASN1ConstrainedTag tmpPublicKey = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				Success = false;
				if (tmpPublicKey.LoadFromBuffer(Buffer, StartIndex, Size))
				{
					if (tmpPublicKey.Count == 1 && tmpPublicKey.GetField(0).CheckType(SB_ASN1_INTEGER, false))
					{
						// Only y is replaced here. p, q, g, x, FKeyBlob and the flags keep
						// whatever they held before.
						PublicValue = ((TElASN1SimpleTag)(tmpPublicKey.GetField(0))).Content;
						Success = true;
					}
				}
				if (!Success)
				{
					throw new EElBuiltInCryptoProviderError(SB_ERROR_INVALID_KEY, "Invalid public key");
				}
			}
			finally
			{
				object TagObj = tmpPublicKey;
				FreeAndNil(ref TagObj);
				tmpPublicKey = (TElASN1ConstrainedTag)TagObj;
			}
		}
	}
	/// <summary>
	/// Decodes an encoded private key. Every one of the five lengths must be positive after the
	/// sizing call, otherwise the input is rejected as an invalid secret key.
	/// </summary>
	public override void ImportSecret(byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null)
	{
		unchecked
		{
			FKeyValidityIsCached = false;
			FCachedKeyValidity = false;
			int PLen = 0, QLen = 0, GLen = 0, YLen = 0, XLen = 0;
			byte[] Blob = new byte[0];
			try
			{
				PLen = 0;
				QLen = 0;
				GLen = 0;
				YLen = 0;
				XLen = 0;
				// Copies exactly Size bytes from StartIndex so the decoder sees the key starting
				// at offset 0.
				Blob = CloneArray(Buffer, StartIndex, Size);
				DecodePrivateKey(Blob, PrimeModulus, ref PLen, ref SubgroupOrder, ref QLen, ref Generator, ref GLen, ref PublicValue, ref YLen, ref PrivateValue, ref XLen);
				if (!(PLen > 0) || !(QLen > 0) || !(GLen > 0) || !(YLen > 0) || !(XLen > 0))
				{
					throw new EElCryptoKeyError(SB_ERROR_INVALID_KEY, "Invalid secret key");
				}
				SetLength(ref PrimeModulus, PLen);
				SetLength(ref SubgroupOrder, QLen);
				SetLength(ref Generator, GLen);
				SetLength(ref PublicValue, YLen);
				SetLength(ref PrivateValue, XLen);
				// Filling pass into the arrays just sized to the reported lengths.
				if (DecodePrivateKey(Blob, PrimeModulus, ref PLen, ref SubgroupOrder, ref QLen, ref Generator, ref GLen, ref PublicValue, ref YLen, ref PrivateValue, ref XLen))
				{
					FPublicKey = true;
					FSecretKey = true;
					// Keeps a copy of the imported encoding so ExportSecret returns the same
					// bytes.
					SetLength(ref FKeyBlob, Size);
					SBMove(Blob, 0, FKeyBlob, 0, (FKeyBlob != null ? FKeyBlob.Length : 0));
					TrimParams();
				}
				else
				{
					throw new EElCryptoKeyError(SB_ERROR_INVALID_KEY, "Invalid secret key");
				}
			}
			finally
			{
				// The temporary copy is released on success and on every exception path.
				SBUtils.__Global.ReleaseArray(ref Blob);
			}
		}
	}
	/// <summary>
	/// Size-query protocol: when Size is 0 and the output does not fit, the needed size is returned
	/// in Size and nothing is written. A non-zero but too small Size throws.
	/// </summary>
	public override void ExportPublic(ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null)
	{
		unchecked
		{
			if (GetBoolParameter(Params, SB_KEYPROP_STD_FORMAT, false))
			{
				// Upper estimate: the component lengths plus 80 bytes for tags, lengths and the
				// OID. With p, g, y of 128 bytes and q of 20 bytes this gives 484.
				int TLen = (PrimeModulus != null ? PrimeModulus.Length : 0) + (SubgroupOrder != null ? SubgroupOrder.Length : 0) + (Generator != null ? Generator.Length : 0) + (PublicValue != null ? PublicValue.Length : 0) + 80;
				if (TLen <= Size)
				{
					TElASN1ConstrainedTag tmpPublicKey = TElASN1ConstrainedTag.CreateInstance();
					try
					{
						tmpPublicKey.TagId = SB_ASN1_SEQUENCE;
						TElASN1ConstrainedTag AlgID = (TElASN1ConstrainedTag)(tmpPublicKey.GetField(tmpPublicKey.AddField(true)));
						AlgID.TagId = SB_ASN1_SEQUENCE;
						TElASN1SimpleTag DefParam = (TElASN1SimpleTag)(AlgID.GetField(AlgID.AddField(false)));
						DefParam.TagId = SB_ASN1_OBJECT;
						DefParam.Content = SB_OID_DSA;
						TElASN1ConstrainedTag DefParamValue = (TElASN1ConstrainedTag)(AlgID.GetField(AlgID.AddField(true)));
						DefParamValue.TagId = SB_ASN1_SEQUENCE;
						DefParam = (TElASN1SimpleTag)(DefParamValue.GetField(DefParamValue.AddField(false)));
						DefParam.TagId = SB_ASN1_INTEGER;
						DefParam.Content = CloneArray(PrimeModulus);
						DefParam = (TElASN1SimpleTag)(DefParamValue.GetField(DefParamValue.AddField(false)));
						DefParam.TagId = SB_ASN1_INTEGER;
						DefParam.Content = CloneArray(SubgroupOrder);
						DefParam = (TElASN1SimpleTag)(DefParamValue.GetField(DefParamValue.AddField(false)));
						DefParam.TagId = SB_ASN1_INTEGER;
						DefParam.Content = CloneArray(Generator);
						DefParam = (TElASN1SimpleTag)(tmpPublicKey.GetField(tmpPublicKey.AddField(false)));
						DefParam.TagId = SB_ASN1_BIT_STRING;
						// A zero unused-bits byte followed by y encoded as a DER INTEGER, the
						// layout ImportPublic's standard branch reads back.
						DefParam.Content = SBConcatArrays(GetByteArrayFromByte(0), CloneArray(FormatAttributeValue(SB_ASN1_INTEGER, PublicValue)));
						tmpPublicKey.SaveToBuffer(ref Buffer, ref Size);
					}
					finally
					{
						object TagObj = tmpPublicKey;
						FreeAndNil(ref TagObj);
						tmpPublicKey = (TElASN1ConstrainedTag)(TagObj);
					}
				}
				else
				{
					if (Size == 0)
					{
						Size = TLen;
					}
					else
					{
						throw new EElBuiltInCryptoProviderError(SB_ERROR_OUT_BUFFER_TOO_SMALL, "Buffer too small");
					}
				}
			}
			else
			{
				TElASN1SimpleTag Tag = TElASN1SimpleTag.CreateInstance();
				byte[] TempBuf = new byte[0];
				try
				{
					Tag.TagId = SB_ASN1_INTEGER;
					Tag.Content = PublicValue;
					int TempSize = 0;
					// Measuring pass into an empty buffer to learn the encoded length of the
					// INTEGER.
					Tag.SaveToBuffer(ref TempBuf, ref TempSize);
					if (TempSize <= Size)
					{
						SetLength(ref TempBuf, TempSize);
						// Encodes into a buffer of exactly TempSize and copies it to Buffer at
						// StartIndex. Size ends as the written length.
						Tag.SaveToBuffer(ref TempBuf, ref Size);
						SBMove(TempBuf, 0, Buffer, StartIndex, Size);
					}
					else
					{
						if (Size == 0)
						{
							Size = TempSize;
						}
						else
						{
							throw new EElBuiltInCryptoProviderError(SB_ERROR_OUT_BUFFER_TOO_SMALL, "Buffer too small");
						}
					}
				}
				finally
				{
					object TagObj = Tag;
					FreeAndNil(ref TagObj);
					Tag = (TElASN1SimpleTag)(TagObj);
					SBUtils.__Global.ReleaseArray(ref TempBuf);
				}
			}
		}
	}
	/// <summary>
	/// Returns FKeyBlob unchanged, using the same size-query protocol as ExportPublic. On success
	/// Size is set to the blob length, which is 0 for a public-only key.
	/// </summary>
	public override void ExportSecret(ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null)
	{
		unchecked
		{
			int BlobLen = (FKeyBlob != null ? FKeyBlob.Length : 0);
			if (Size == 0)
			{
				Size = BlobLen;
			}
			else
			{
				if (Size < BlobLen)
				{
					throw new EElCryptoKeyError(SB_ERROR_OUT_BUFFER_TOO_SMALL, "Buffer too small");
				}
				Size = BlobLen;
				SBMove(FKeyBlob, 0, Buffer, StartIndex, Size);
			}
		}
	}
	/// <summary>
	/// Deep-copies every component and the cached validity. FToken is not copied, so the clone
	/// starts unprepared for signing.
	/// </summary>
	public override TElCustomCryptoKey Clone(TElCPParameters Params = null)
	{
		unchecked
		{
			TElBuiltInDSACryptoKey tmpKey = new TElBuiltInDSACryptoKey(FCryptoProvider);
			tmpKey.FKeyBlob = CloneArray(FKeyBlob);
			tmpKey.PrimeModulus = CloneArray(PrimeModulus);
			tmpKey.SubgroupOrder = CloneArray(SubgroupOrder);
			tmpKey.Generator = CloneArray(Generator);
			tmpKey.PublicValue = CloneArray(PublicValue);
			tmpKey.PrivateValue = CloneArray(PrivateValue);
			tmpKey.FPublicKey = FPublicKey;
			tmpKey.FSecretKey = FSecretKey;
			tmpKey.FHashAlgorithm = FHashAlgorithm;
			tmpKey.FStrictKeyValidation = FStrictKeyValidation;
			tmpKey.FKeyValidityIsCached = FKeyValidityIsCached;
			tmpKey.FCachedKeyValidity = FCachedKeyValidity;
			return tmpKey;
		}
	}
	/// <summary>
	/// The clone holds no secret material, because ClearSecret clears PrivateValue, FKeyBlob and the
	/// secret flag.
	/// </summary>
	public override TElCustomCryptoKey ClonePublic(TElCPParameters Params = null)
	{
		unchecked
		{
			TElCustomCryptoKey Result = Clone(Params);
			(Result as TElBuiltInDSACryptoKey).ClearSecret();
			return Result;
		}
	}
	public override void ClearPublic()
	{
		// Clearing the public part empties the secret part too, because p, q, g are shared by
		// both.
		unchecked
		{
			Reset();
		}
	}
	/// <summary>
	/// Keeps p, q, g and y, so the key stays usable as a public key.
	/// </summary>
	public override void ClearSecret()
	{
		unchecked
		{
			PrivateValue = EmptyArray();
			SBUtils.__Global.SetLength(ref FKeyBlob, 0);
			FSecretKey = false;
			FKeyValidityIsCached = false;
			FCachedKeyValidity = false;
		}
	}
	/// <summary>
	/// The cache is cleared up front. After any property is stored, both flags are recomputed from
	/// which components are non-empty.
	/// </summary>
	public override void SetKeyProp(byte[] PropID, byte[] Value)
	{
		unchecked
		{
			FKeyValidityIsCached = false;
			FCachedKeyValidity = false;
			if (CompareContent(PropID, SB_KEYPROP_DSA_STRICT_VALIDATION))
			{
				bool NewValue = GetBoolFromBuffer(Value, false);
				if (NewValue && (!FStrictKeyValidation))
				{
					FKeyValidityIsCached = false;
					FCachedKeyValidity = false;
				}
				FStrictKeyValidation = NewValue;
			}
			else if (CompareContent(PropID, SB_KEYPROP_HASH_ALGORITHM))
			{
				// Unknown OIDs map to whatever GetHashAlgorithmByOID returns. Generate's hash
				// mapping gives q = 0 for values it does not list.
				FHashAlgorithm = GetHashAlgorithmByOID(Value);
			}
			else if (CompareContent(PropID, SB_KEYPROP_DSA_P))
			{
				PrimeModulus = CloneArray(Value);
			}
			else if (CompareContent(PropID, SB_KEYPROP_DSA_Q))
			{
				SubgroupOrder = CloneArray(Value);
			}
			else if (CompareContent(PropID, SB_KEYPROP_DSA_G))
			{
				Generator = CloneArray(Value);
			}
			else if (CompareContent(PropID, SB_KEYPROP_DSA_X))
			{
				PrivateValue = CloneArray(Value);
			}
			else if (CompareContent(PropID, SB_KEYPROP_DSA_Y))
			{
				PublicValue = CloneArray(Value);
			}
			else if (CompareContent(PropID, SB_KEYPROP_DSA_QBITS))
			{
				// The subgroup size follows from q and cannot be set directly.
				throw new EElBuiltInCryptoProviderError(SB_ERROR_PROPERTY_READONLY, "Cannot modify read-only property");
			}
			else
			{
				base.SetKeyProp(PropID, Value);
			}
			// Public requires p, q, g and y, and secret requires p, q, g and x. Setting only p, q,
			// g and x therefore yields a secret key that reports not public.
			FPublicKey = (PrimeModulus != null) && (PrimeModulus.Length > 0) && (SubgroupOrder != null) && (SubgroupOrder.Length > 0) && (Generator != null) && (Generator.Length > 0) && (PublicValue != null) && (PublicValue.Length > 0);
			FSecretKey = (PrimeModulus != null) && (PrimeModulus.Length > 0) && (SubgroupOrder != null) && (SubgroupOrder.Length > 0) && (Generator != null) && (Generator.Length > 0) && (PrivateValue != null) && (PrivateValue.Length > 0);
		}
	}
	/// <summary>
	/// Starts an asynchronous DSA signing computation over p, q, g. Only one preparation may be
	/// pending at a time.
	/// </summary>
	public override void PrepareForSigning(bool MultiUse = false)
	{
		unchecked
		{
			if (FToken != null)
			{
				throw new EElBuiltInCryptoProviderError(SB_ERROR_KEY_PREPARED, "Key is already prepared");
			}
			// Same size limit as Generate, checked against the key's Bits.
			if ((FCryptoProvider != null) && (FCryptoProvider.Options.MaxPublicKeySize > 0) && (Bits > FCryptoProvider.Options.MaxPublicKeySize))
			{
				throw new EElBuiltInCryptoProviderError(SB_ERROR_KEY_TOO_LONG, "Public key is too long");
			}
			TLInt P, Q, G;
			LCreate(out P);
			LCreate(out Q);
			LCreate(out G);
			try
			{
				// Converts each domain parameter into a TLInt. The locals are destroyed in the
				// finally block whether BeginDSASigning succeeds or throws.
				PointerToLInt(ref P, PrimeModulus, 0, (PrimeModulus != null ? PrimeModulus.Length : 0));
				PointerToLInt(ref Q, SubgroupOrder, 0, (SubgroupOrder != null ? SubgroupOrder.Length : 0));
				PointerToLInt(ref G, Generator, 0, (Generator != null ? Generator.Length : 0));
				FToken = GetGlobalAsyncCalculator().BeginDSASigning(P, Q, G);
				// FReleaseToken records whether the preparation is single-use.
				FReleaseToken = !MultiUse;
			}
			finally
			{
				LDestroy(ref P);
				LDestroy(ref Q);
				LDestroy(ref G);
			}
		}
	}
	/// <summary>
	/// Does nothing when no preparation is pending. The token is freed even if Cancel throws.
	/// </summary>
	public override void CancelPreparation()
	{
		unchecked
		{
			if (FToken != null)
			{
				try
				{
					FToken.Cancel();
				}
				finally
				{
					object TokenObj = FToken;
					FreeAndNil(ref TokenObj);
					FToken = (TElPublicKeyComputationToken)TokenObj;
				}
			}
		}
	}
	public override bool AsyncOperationFinished()
	{
		unchecked
		{
			bool Result;
			// Returns false when no preparation has been started.
			if (FToken != null)
			{
				Result = FToken.Finished;
			}
			else
			{
				Result = false;
			}
			return Result;
		}
	}
	/// <summary>
	/// Compares the full key with Source. It returns false early on an algorithm mismatch, and
	/// otherwise checks each field in turn, skipping the comparison once one field has failed.
	/// X is compared only when PublicOnly is false.
	/// </summary>
	public override bool Equals(TElCustomCryptoKey Source, bool PublicOnly, TElCPParameters Params = null)
	{
		byte[] TempArr = new byte[0];
		try
		{
			bool Result = false;
			if (Algorithm != Source.Algorithm)
			{
				return Result;
			}
			Result = true;
			TempArr = Source.GetKeyProp(SB_KEYPROP_DSA_P);
			if (Result)
			{
				// Lengths are compared first because CompareMem only compares as many bytes as
				// this key holds.
				Result = ((PrimeModulus != null ? PrimeModulus.Length : 0) == (TempArr != null ? TempArr.Length : 0)) && (CompareMem(PrimeModulus, 0, TempArr, 0, (PrimeModulus != null ? PrimeModulus.Length : 0)));
			}
			TempArr = Source.GetKeyProp(SB_KEYPROP_DSA_Q);
			if (Result)
			{
				Result = ((SubgroupOrder != null ? SubgroupOrder.Length : 0) == (TempArr != null ? TempArr.Length : 0)) && (CompareMem(SubgroupOrder, 0, TempArr, 0, (SubgroupOrder != null ? SubgroupOrder.Length : 0)));
			}
			TempArr = Source.GetKeyProp(SB_KEYPROP_DSA_G);
			if (Result)
			{
				Result = ((Generator != null ? Generator.Length : 0) == (TempArr != null ? TempArr.Length : 0)) && (CompareMem(Generator, 0, TempArr, 0, (Generator != null ? Generator.Length : 0)));
			}
			// Source's x is fetched even when PublicOnly is true; only the comparison is skipped.
			TempArr = Source.GetKeyProp(SB_KEYPROP_DSA_X);
			if (Result && !PublicOnly)
			{
				Result = ((PrivateValue != null ? PrivateValue.Length : 0) == (TempArr != null ? TempArr.Length : 0)) && (CompareMem(PrivateValue, 0, TempArr, 0, (PrivateValue != null ? PrivateValue.Length : 0)));
			}
			TempArr = Source.GetKeyProp(SB_KEYPROP_DSA_Y);
			if (Result)
			{
				Result = ((PublicValue != null ? PublicValue.Length : 0) == (TempArr != null ? TempArr.Length : 0)) && (CompareMem(PublicValue, 0, TempArr, 0, (PublicValue != null ? PublicValue.Length : 0)));
			}
			return Result;
		}
		finally
		{
			SBUtils.__Global.ReleaseArray(ref TempArr);
		}
	}
	/// <summary>
	/// Checks only the domain parameters p, q and g. Two different key pairs sharing one parameter
	/// set match, for example keys with different y but the same p, q, g.
	/// </summary>
	public override bool Matches(TElCustomCryptoKey Source, TElCPParameters Params = null)
	{
		byte[] TempArr = new byte[0];
		try
		{
			bool Result = false;
			if (Algorithm != Source.Algorithm)
			{
				return Result;
			}
			Result = true;
			TempArr = Source.GetKeyProp(SB_KEYPROP_DSA_P);
			if (Result)
			{
				Result = ((PrimeModulus != null ? PrimeModulus.Length : 0) == (TempArr != null ? TempArr.Length : 0)) && (CompareMem(PrimeModulus, 0, TempArr, 0, (PrimeModulus != null ? PrimeModulus.Length : 0)));
			}
			TempArr = Source.GetKeyProp(SB_KEYPROP_DSA_Q);
			if (Result)
			{
				Result = ((SubgroupOrder != null ? SubgroupOrder.Length : 0) == (TempArr != null ? TempArr.Length : 0)) && (CompareMem(SubgroupOrder, 0, TempArr, 0, (SubgroupOrder != null ? SubgroupOrder.Length : 0)));
			}
			TempArr = Source.GetKeyProp(SB_KEYPROP_DSA_G);
			if (Result)
			{
				Result = ((Generator != null ? Generator.Length : 0) == (TempArr != null ? TempArr.Length : 0)) && (CompareMem(Generator, 0, TempArr, 0, (Generator != null ? Generator.Length : 0)));
			}
			return Result;
		}
		finally
		{
			SBUtils.__Global.ReleaseArray(ref TempArr);
		}
	}

	public class MetaClass : TElBuiltInCryptoKey.MetaClass
	{
		public static readonly MetaClass Instance = new MetaClass();
		protected internal MetaClass()
		{
		}

		public override Type ActualType()
		{
			return typeof(TElBuiltInDSACryptoKey);
		}
		public override object @new(TElCustomCryptoProvider CryptoProvider)
		{
			return new TElBuiltInDSACryptoKey(CryptoProvider);
		}
	}
	/// <summary>
	/// Every instance returns the same shared MetaClass object.
	/// </summary>
	public override TElCustomCryptoKey.MetaClass GetMetaClass() { return TElBuiltInDSACryptoKey.MetaClass.Instance; }

}

} // namespace SBCryptoProvBuiltInPKI
