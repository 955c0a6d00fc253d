// Written from its callers: the SBJWCrypto unit's global functions and tables are absent from the first commit.
// Only what TElJWCryptoBase and TElJWSignature name: base64url helpers, the JWS "alg" names (RFC 7518, RFC 8812 for ES256K,
// the ML-DSA drafts; the other appended kinds keep their enum names), the key type and size each algorithm needs, and the
// verification-result mapping.
using System;
using SBJSON;

namespace SBJWCrypto
{
	public partial class __Global
	{
		// Indexed by TSBJWSignAlgorithm.
		public static readonly string[] SSignAlgorithmValues = new string[] {
			"", "HS256", "HS384", "HS512", "RS256", "RS384", "RS512", "ES256", "ES384", "ES512", "PS256", "PS384", "PS512",
			"BP256R1", "BP384R1", "BP512R1", "ML-DSA-44", "ML-DSA-65", "ML-DSA-87", "none",
			"ES256K", "ES512K", "ESKP", "MLDSA65_RSA3072_PSS_SHA512", "MLDSA65_ECDSA_BRAINPOOLP256R1_SHA512" };

		public static readonly TSBJWKeyType[] SignAlgKeys = new TSBJWKeyType[] {
			TSBJWKeyType.jwkUnknown, TSBJWKeyType.jwkOctetSequence, TSBJWKeyType.jwkOctetSequence, TSBJWKeyType.jwkOctetSequence,
			TSBJWKeyType.jwkRSA, TSBJWKeyType.jwkRSA, TSBJWKeyType.jwkRSA,
			TSBJWKeyType.jwkEllipticCurve, TSBJWKeyType.jwkEllipticCurve, TSBJWKeyType.jwkEllipticCurve,
			TSBJWKeyType.jwkRSA, TSBJWKeyType.jwkRSA, TSBJWKeyType.jwkRSA,
			TSBJWKeyType.jwkEllipticCurve, TSBJWKeyType.jwkEllipticCurve, TSBJWKeyType.jwkEllipticCurve,
			TSBJWKeyType.jwkAKP, TSBJWKeyType.jwkAKP, TSBJWKeyType.jwkAKP, TSBJWKeyType.jwkUnknown,
			TSBJWKeyType.jwkEllipticCurve, TSBJWKeyType.jwkEllipticCurve, TSBJWKeyType.jwkEllipticCurve, TSBJWKeyType.jwkAKP, TSBJWKeyType.jwkAKP };

		// The curve size an EC algorithm needs; 0 where any key size of the type is taken.
		public static readonly int[] SignAlgBits = new int[] {
			0, 0, 0, 0, 0, 0, 0, 256, 384, 521, 0, 0, 0, 256, 384, 512, 0, 0, 0, 0, 256, 521, 0, 0, 0 };

		// Indexed by SBPublicKeyCrypto.TSBPublicKeyVerificationResult (success, invalid signature, key not found, failure).
		public static readonly TSBJWValidationResult[] VerificationResults = new TSBJWValidationResult[] {
			TSBJWValidationResult.jwvrSuccess, TSBJWValidationResult.jwvrInvalidSignature, TSBJWValidationResult.jwvrKeyNotFound, TSBJWValidationResult.jwvrFailure };

		public static TSBJWSignAlgorithm ParseJWSignAlgorithm(string Value)
		{
			for (int I = 1; I < SSignAlgorithmValues.Length; I++)
				if (string.Equals(SSignAlgorithmValues[I], Value, StringComparison.Ordinal))
					return (TSBJWSignAlgorithm)I;
			return TSBJWSignAlgorithm.jwsalUnknown;
		}

		/// <summary>RSA keys give RS* (PS* when UsePSS), EC keys ES*, by the hash; anything else is unknown.</summary>
		public static TSBJWSignAlgorithm ChooseJWSignAlgorithmByCertificateAlgorithm(int PublicKeyAlgorithm, int HashAlgorithm, bool UsePSS)
		{
			int Level = HashAlgorithm == SBConstants.ConstantGroups.SB_ALGORITHM_DGST_SHA384 ? 1 : HashAlgorithm == SBConstants.ConstantGroups.SB_ALGORITHM_DGST_SHA512 ? 2 : 0;
			if (PublicKeyAlgorithm == SBConstants.ConstantGroups.SB_CERT_ALGORITHM_ID_RSAENCRYPTION || PublicKeyAlgorithm == SBConstants.ConstantGroups.SB_CERT_ALGORITHM_ID_RSAPSS)
				return (UsePSS || PublicKeyAlgorithm == SBConstants.ConstantGroups.SB_CERT_ALGORITHM_ID_RSAPSS ? TSBJWSignAlgorithm.jwsalPS256 : TSBJWSignAlgorithm.jwsalRS256) + Level;
			if (PublicKeyAlgorithm == SBConstants.ConstantGroups.SB_CERT_ALGORITHM_EC)
				return TSBJWSignAlgorithm.jwsalES256 + Level;
			return TSBJWSignAlgorithm.jwsalUnknown;
		}

		public static string Base64UrlEncodeBytes(byte[] Value)
		{
			return SBEncoding.__Global.Base64ToBase64Url(SBEncoding.__Global.Base64EncodeArray(Value ?? new byte[0], false));
		}

		public static string Base64UrlEncode(string Value)
		{
			return Base64UrlEncodeBytes(SBStrUtils.__Global.StrToUTF8(Value));
		}

		public static byte[] Base64UrlDecodeBytes(string Value)
		{
			return SBEncoding.__Global.Base64DecodeArray(SBEncoding.__Global.Base64UrlToBase64(Value));
		}

		public static string Base64UrlDecode(string Value)
		{
			return SBStrUtils.__Global.UTF8ToStr(Base64UrlDecodeBytes(Value));
		}

		/// <summary>The entity as an object; anything else raises, freeing the entity first when FreeOnError is set.</summary>
		public static TElJsonObject GetJSONObject(TElJsonEntity Value, bool FreeOnError)
		{
			TElJsonObject Result = Value as TElJsonObject;
			if (Result == null)
			{
				if (FreeOnError && Value != null)
					Value.Free();
				throw new EElJWCryptoError("JSON object expected");
			}
			return Result;
		}

		public static string GetJSONValueIfExists(TElJsonObject Source, string Name, string DefValue)
		{
			// Any scalar gives its text (JAdES reads the NumericDate "iat" through here); objects and arrays raise.
			return Source.ValueExists(Name) ? Source.GetScalar(Name).AsString : DefValue;
		}

		/// <summary>A base64url member decoded; an absent one raises when MustExist, else gives an empty array.</summary>
		public static byte[] GetJSONByteArrayUrl(TElJsonObject Source, string Name, bool MustExist)
		{
			if (!Source.ValueExists(Name))
			{
				if (MustExist)
					throw new EElJWCryptoError("Required JSON value \"" + Name + "\" not found");
				return SBUtils.__Global.EmptyArray();
			}
			return Base64UrlDecodeBytes(Source.GetStringValue(Name));
		}

		// Used by the PDF build-properties export (Core's PDF option helper).
		public static void SaveStringToJSON(TElJsonObject Json, string Name, string Value)
		{
			// An empty value is not written (the JAdES header writer relies on it for optional members such as "cty", "x5u").
			if (!string.IsNullOrEmpty(Value))
				Json.SetStringValue(Name, Value);
		}

		public static void SaveStringListToJSON(TElJsonObject Json, string Name, SBStringList.TElStringList Value)
		{
			TElJsonArray a = new TElJsonArray();
			for (int i = 0; i < Value.Count; i++)
				a.Append(Value[i]);
			Json.SetArray(Name, a);
		}
	}
}
