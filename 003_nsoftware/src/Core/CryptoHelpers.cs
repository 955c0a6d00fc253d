/*
 * Converts between configuration strings and the values used by the signing and revocation code.
 * It parses and formats revocation cache policies, turns names into public-key, ML-DSA and ML-KEM
 * identifiers, and serializes certificates, CRLs and OCSP responses for configuration output. It
 * also builds asynchronous signing requests and reads their responses. BuildAsyncSignRequest and
 * ProcessAsyncSignResponse must be called with the same Settings.Version and Settings.Priority,
 * because both methods use those fields to pick the encoding and the request kind.
 * ParseRevocationCachePolicy and FormatRevocationCachePolicy read and write the same policy
 * strings, so a formatted value can be parsed back into the same six numbers.
 */
using System;
using System.IO;
using SBStrUtils;
using SBConstants;
using SBUtils;
using SBX509;
using SBX509Ext;
using SBRDN;
using SBCertValidator;
using SBCustomCertStorage;
using SBCRLStorage;
using SBOCSPStorage;
using SBCMS;
using SBPublicKeyCrypto;
using SBSymmetricCrypto;
using SBPKCS10;
using SBAlgorithmIdentifier;
using SBCRL;
using SBOCSPClient;
using SBStreams;
using SBBufferUtils;
using SBPunycode;
using SBLists;
using SBDCDef;
using SBDCSec;
using SBDCJSONEnc;
using SBDCXMLEnc;

namespace Core
{
	public partial class CryptoHelpers
	{
		#region Unsorted

		/// <summary>
		/// Reads a ';'-separated list of Name=Value pairs into X509Pars. Recognised names are
		/// Scheme, SaltSize, TrailerField, MGFAlgorithm and MGFHashAlgorithm, and other names are
		/// skipped. A pair that does not split on '=' is reported through ThrowWithCode.
		/// GetPSSSchemeParamsFromCert writes its output with the same keys.
		/// </summary>
		internal static void ExtractDCX509ParamsFromCryptoParams(SBDCDef.TElDCX509SignParameters X509Pars, string Pars)
		{
			string[] SchemeParams;
			string PName, PVal;
			string MGFAlg = "";
			int i;

			// 32767 is the "not set" value. It is kept when no MGFHashAlgorithm pair appears, and
			// GetMgfAlgorithmId's result is checked against the same value.
			int MGFDigest = 32767;
			SchemeParams = SBStrUtils.__Global.StringSplit(Pars, ';', true);
			if (SchemeParams != null)
				for (i = 0; i < SchemeParams.Length; i++)
				{
					if (!SBStrUtils.__Global.StringSplitPV(SchemeParams[i], out PName, out PVal, '='))
						ValueUtilities.ThrowWithCode(0x00100002, "Invalid scheme params value");

					if (SBStrUtils.__Global.StringEquals(PName, "Scheme", true))
					{
						// Only the value PSS changes the flags. Any other Scheme value leaves
						// UsePSS and FixedPSSParams as they were.
						if (SBStrUtils.__Global.StringEquals(PVal, "PSS", true))
						{
							X509Pars.UsePSS = true;
							X509Pars.FixedPSSParams = true;
						}
					}
					else if (SBStrUtils.__Global.StringEquals(PName, "SaltSize", true))
					{
						// A non-numeric value falls back to 0, so "SaltSize=abc" sets SaltSize to
						// 0, while "SaltSize=32" sets it to 32.
						X509Pars.SaltSize = SBStrUtils.__Global.StrToIntDef(PVal, 0);
					}
					else if (SBStrUtils.__Global.StringEquals(PName, "TrailerField", true))
					{
						X509Pars.TrailerField = SBStrUtils.__Global.StrToIntDef(PVal, 0);
					}
					else if (SBStrUtils.__Global.StringEquals(PName, "MGFAlgorithm", true))
					{
						// The MGF name is only stored here. It is resolved after the loop, so the
						// MGFAlgorithm and MGFHashAlgorithm pairs may come in either order.
						MGFAlg = PVal;
					}
					else if (SBStrUtils.__Global.StringEquals(PName, "MGFHashAlgorithm", true))
					{
						MGFDigest = GetHashAlgorithmId(PVal);
					}
				}
			// With no MGFAlgorithm pair, X509Pars.MGFAlgorithm is left untouched. It is also left
			// untouched when the lookup returns 32767.
			if (!ValueUtilities.IsNullOrEmptyString(MGFAlg))
			{
				i = (int)GetMgfAlgorithmId(MGFAlg, MGFDigest);
				if (i != 32767)
					X509Pars.MGFAlgorithm = (int)i;
			}
		}

		/// <summary>
		/// Uses the same Name=Value syntax as the X509 variant, but acts only on Scheme=PSS. Other
		/// names and values are accepted and skipped, although each pair must still contain '='.
		/// </summary>
		internal static void ExtractDCPKCS7ParamsFromCryptoParams(SBDCDef.TElDCPKCS7SignParameters P7Pars, string Pars)
		{
			string[] SchemeParams = SBStrUtils.__Global.StringSplit(Pars, ';', true);
			if (SchemeParams != null)
				for (int i = 0; i < SchemeParams.Length; i++)
				{
					string PName;
					string PVal;
					if (!SBStrUtils.__Global.StringSplitPV(SchemeParams[i], out PName, out PVal, '='))
						ValueUtilities.ThrowWithCode(0x00100002, "Invalid scheme params value");

					if (SBStrUtils.__Global.StringEquals(PName, "Scheme", true) && SBStrUtils.__Global.StringEquals(PVal, "PSS", true))
						P7Pars.UsePSS = true;
				}
		}


		// ConvertCertificateValidity (both forms) and PassThroughInt moved unchanged to CryptoHelpers.Declarations.cs.


		// ConvertSignatureValidity, MapShortToCode, MapCodeToShort, CompactFlagBit, ExpandFlagBit and CompactFlags moved to
		// CryptoHelpers.OCSP.cs.


		// KeyUsageCounter, AccumulateMatchingBit and CountMatchingBits moved unchanged to CryptoHelpers.Declarations.cs.

		// ConvertCrossCertificationValidationStrategy(Back) and ConvertWeakAlgorithmHandlingMode(Back) moved unchanged to CryptoHelpers.CertificateValidator.cs.

		public static int ConvertTimestampType(SBCMS.TSBCMSTimestampType Tt)
		{
			// Maps each listed CMS timestamp type to a fixed integer code. Any type not listed
			// here yields 0.
			int result;
			switch (Tt)
			{
				case SBCMS.TSBCMSTimestampType.ttSignatureTimestamp:
					result = 3;
					break;
				case SBCMS.TSBCMSTimestampType.ttCompleteCertRefs:
					result = 4;
					break;
				case SBCMS.TSBCMSTimestampType.ttCertificateValues:
					result = 6;
					break;
				case SBCMS.TSBCMSTimestampType.ttRevocationValues:
					result = 7;
					break;
				case SBCMS.TSBCMSTimestampType.ttArchiveTimestamp:
					result = 8;
					break;
				case SBCMS.TSBCMSTimestampType.ttArchiveTimestampV2:
					result = 9;
					break;
				case SBCMS.TSBCMSTimestampType.ttRefs:
					result = 5;
					break;
				default:
					result = 0;
					break;
			}
			return result;
		}

		// ConvertPublicKeyVerificationResult moved unchanged to CryptoHelpers.SAML.cs.

		// ConvertPublicKeyVerificationResultBack moved unchanged to CryptoHelpers.SAML.cs.

		internal struct RevocationCachePolicy
		{
			/// <summary>
			/// Set by ParseRevocationCacheEntry once a crl: entry has been read. It is used to
			/// reject a second crl: entry and to require that one was given.
			/// </summary>
			public bool CrlSpecified;

			/// <summary>
			/// Values parsed from an entry start as -1 when the text is not numeric, and the range
			/// check in ParseRevocationCachePolicy then rejects them.
			/// </summary>
			public int CrlValidity;

			public int CrlGracePeriod;

			public int CrlNextUpdate;

			public bool OcspSpecified;

			public int OcspValidity;

			public int OcspGracePeriod;

			public int OcspNextUpdate;
		}

		/// <summary>
		/// Accepts Disabled, Default, Short, Long, a single non-negative integer K, or an explicit
		/// "crl:v;g;n,ocsp:v;g;n" pair. The result is built in a local struct and copied to the ref
		/// outputs only at the end, so if an error is raised first, the caller's variables keep
		/// their earlier values.
		/// </summary>
		public static void ParseRevocationCachePolicy(string Value, int DefCrlValidity, int DefCrlGracePeriod, int DefCrlNextUpdate, int DefOcspValidity, int DefOcspGracePeriod, int DefOcspNextUpdate, ref int CrlValidity, ref int CrlGracePeriod, ref int CrlNextUpdate, ref int OcspValidity, ref int OcspGracePeriod, ref int OcspNextUpdate)
		{
			CryptoHelpers.RevocationCachePolicy T = default(CryptoHelpers.RevocationCachePolicy);
			// Keyword matching runs on the trimmed text, so " short " selects the Short preset.
			string S = ValueUtilities.TrimOrEmpty(Value);
			if (ValueUtilities.EqualsIgnoreCase(S, "Disabled"))
			{
				// Disable everything.
				T.CrlValidity = 0;
				T.CrlGracePeriod = 0;
				T.CrlNextUpdate = 0;
				T.OcspValidity = 0;
				T.OcspGracePeriod = 0;
				T.OcspNextUpdate = 0;
			}
			else if (ValueUtilities.EqualsIgnoreCase(S, "Default"))
			{
				T.CrlValidity = DefCrlValidity;
				T.CrlGracePeriod = DefCrlGracePeriod;
				T.CrlNextUpdate = DefCrlNextUpdate;
				T.OcspValidity = DefOcspValidity;
				T.OcspGracePeriod = DefOcspGracePeriod;
				T.OcspNextUpdate = DefOcspNextUpdate;
			}
			else if (ValueUtilities.EqualsIgnoreCase(S, "Short"))
			{
				T.CrlValidity = 43200;
				T.CrlGracePeriod = 50;
				T.CrlNextUpdate = 300;
				T.OcspValidity = 1800;
				T.OcspGracePeriod = 50;
				T.OcspNextUpdate = 300;
			}
			else if (ValueUtilities.EqualsIgnoreCase(S, "Long"))
			{
				T.CrlValidity = 518400;
				T.CrlGracePeriod = 50;
				T.CrlNextUpdate = 3600;
				T.OcspValidity = 21600;
				T.OcspGracePeriod = 50;
				T.OcspNextUpdate = 3600;
			}
			else
			{
				// A value that is not an integer yields -1 and falls through to the explicit form.
				// So does a negative integer such as "-5", which then fails there because it has
				// no comma.
				int K = SBStrUtils.__Global.StrToIntDef(S, -1);
				if (K >= 0)
				{
					// The limit keeps K * 144 within int range: 14913080 * 144 = 2147483520, which
					// fits, while 14913081 * 144 would exceed 2147483647.
					if (K > 14913080)
						ValueUtilities.ThrowWithCode(0x00100004, "Invalid value");
					// Every value is scaled from K. For example, K = 300 gives CrlValidity 43200,
					// OcspValidity 1800 and both NextUpdate values 300, which is exactly the Short
					// preset, and FormatRevocationCachePolicy will print it as "Short".
					T.CrlValidity = K * 144;
					T.CrlGracePeriod = 50;
					T.CrlNextUpdate = K;
					T.OcspValidity = K * 6;
					T.OcspGracePeriod = 50;
					T.OcspNextUpdate = K;
				}
				else
				{
					T.CrlSpecified = false;
					T.OcspSpecified = false;
					// The explicit form needs exactly two comma-separated entries, one crl: and
					// one ocsp:, in either order. For example, "crl:1000;20;60,ocsp:500;10;30"
					// passes.
					string[] Params = SBStrUtils.__Global.StringSplit(S, ',', true);
					if (((Params == null) ? 0 : Params.Length) != 2)
						ValueUtilities.ThrowWithCode(0x00100004, "Invalid value");
					if (Params != null)
						for (int I = 0; I < Params.Length; I++)
							ParseRevocationCacheEntry(ref T, Params[I]);
					// Two crl: entries are already rejected inside ParseRevocationCacheEntry. This
					// check covers any remaining case where one of the two kinds was not set.
					if (!(T.CrlSpecified && T.OcspSpecified))
						ValueUtilities.ThrowWithCode(0x00100004, "Invalid value");
					// All counts must be non-negative and both grace periods must lie in 0..100. A
					// non-numeric part parsed as -1 fails here.
					if (!(T.CrlValidity >= 0 && T.CrlNextUpdate >= 0 && T.CrlGracePeriod >= 0 && T.CrlGracePeriod <= 100 && T.OcspValidity >= 0 && T.OcspNextUpdate >= 0 && T.OcspGracePeriod >= 0
							&& T.OcspGracePeriod <= 100))
						ValueUtilities.ThrowWithCode(0x00100004, "Invalid value");
				}
			}
			CrlValidity = T.CrlValidity;
			CrlGracePeriod = T.CrlGracePeriod;
			CrlNextUpdate = T.CrlNextUpdate;
			OcspValidity = T.OcspValidity;
			OcspGracePeriod = T.OcspGracePeriod;
			OcspNextUpdate = T.OcspNextUpdate;
		}

		/// <summary>
		/// Fills either the CRL or the OCSP half of Policy from one trimmed entry. The prefix, 4 or
		/// 5 characters, is removed before the body is split into exactly three ';'-separated
		/// numbers: validity, grace period and next update. Range checks are left to the caller.
		/// </summary>
		internal static void ParseRevocationCacheEntry(ref CryptoHelpers.RevocationCachePolicy Policy, string Entry)
		{
			string S = ValueUtilities.TrimOrEmpty(Entry);
			string Body;
			string[] Parts;
			if (SBStrUtils.__Global.StringStartsWith(S, "crl:", true))
			{
				// A repeated crl: entry is an error rather than an overwrite.
				if (Policy.CrlSpecified)
					ValueUtilities.ThrowWithCode(0x00100004, "Invalid value");
				Body = ValueUtilities.TrimOrEmpty(SBStrUtils.__Global.StringRemove(S, 0, 4));
				Parts = SBStrUtils.__Global.StringSplit(Body, ';', true);
				if (((Parts == null) ? 0 : Parts.Length) != 3)
					ValueUtilities.ThrowWithCode(0x00100004, "Invalid value");
				// Each part is trimmed before conversion, so "crl: 1000 ; 20 ; 60" parses the same
				// as "crl:1000;20;60".
				Policy.CrlValidity = SBStrUtils.__Global.StrToIntDef(ValueUtilities.TrimOrEmpty(Parts[0]), -1);
				Policy.CrlGracePeriod = SBStrUtils.__Global.StrToIntDef(ValueUtilities.TrimOrEmpty(Parts[1]), -1);
				Policy.CrlNextUpdate = SBStrUtils.__Global.StrToIntDef(ValueUtilities.TrimOrEmpty(Parts[2]), -1);
				Policy.CrlSpecified = true;
			}
			else if (SBStrUtils.__Global.StringStartsWith(S, "ocsp:", true))
			{
				// A repeated ocsp: entry is rejected in the same way as a repeated crl: entry.
				if (Policy.OcspSpecified)
					ValueUtilities.ThrowWithCode(0x00100004, "Invalid value");
				Body = ValueUtilities.TrimOrEmpty(SBStrUtils.__Global.StringRemove(S, 0, 5));
				Parts = SBStrUtils.__Global.StringSplit(Body, ';', true);
				if (((Parts == null) ? 0 : Parts.Length) != 3)
					ValueUtilities.ThrowWithCode(0x00100004, "Invalid value");
				Policy.OcspValidity = SBStrUtils.__Global.StrToIntDef(ValueUtilities.TrimOrEmpty(Parts[0]), -1);
				Policy.OcspGracePeriod = SBStrUtils.__Global.StrToIntDef(ValueUtilities.TrimOrEmpty(Parts[1]), -1);
				Policy.OcspNextUpdate = SBStrUtils.__Global.StrToIntDef(ValueUtilities.TrimOrEmpty(Parts[2]), -1);
				Policy.OcspSpecified = true;
			}
			else
				ValueUtilities.ThrowWithCode(0x00100004, "Invalid value");
		}

		/// <summary>
		/// Produces the inverse of ParseRevocationCachePolicy. The checks run in the order
		/// Disabled, Default, Short, Long, so when the defaults are all zero or equal a preset, the
		/// earlier name wins. The single-integer form is never produced: K = 100 comes out as
		/// "crl:14400;50;100,ocsp:600;50;100".
		/// </summary>
		public static string FormatRevocationCachePolicy(int DefCrlValidity, int DefCrlGracePeriod, int DefCrlNextUpdate, int DefOcspValidity, int DefOcspGracePeriod, int DefOcspNextUpdate, int CrlValidity, int CrlGracePeriod, int CrlNextUpdate, int OcspValidity, int OcspGracePeriod, int OcspNextUpdate)
		{
			string R;
			if (AllPolicyFieldsEqual(CrlValidity, CrlGracePeriod, CrlNextUpdate, OcspValidity, OcspGracePeriod, OcspNextUpdate, 0, 0, 0, 0, 0, 0))
				R = "Disabled";
			else if (AllPolicyFieldsEqual(CrlValidity, CrlGracePeriod, CrlNextUpdate, OcspValidity, OcspGracePeriod, OcspNextUpdate, DefCrlValidity, DefCrlGracePeriod, DefCrlNextUpdate, DefOcspValidity, DefOcspGracePeriod, DefOcspNextUpdate))
				R = "Default";
			else if (AllPolicyFieldsEqual(CrlValidity, CrlGracePeriod, CrlNextUpdate, OcspValidity, OcspGracePeriod, OcspNextUpdate, 43200, 50, 300, 1800, 50, 300))
				R = "Short";
			else if (AllPolicyFieldsEqual(CrlValidity, CrlGracePeriod, CrlNextUpdate, OcspValidity, OcspGracePeriod, OcspNextUpdate, 518400, 50, 3600, 21600, 50, 3600))
				R = "Long";
			else
				R = "crl:" + ValueUtilities.IntToString(CrlValidity) + ";" + ValueUtilities.IntToString(CrlGracePeriod) + ";" + ValueUtilities.IntToString(CrlNextUpdate) + ",ocsp:" + ValueUtilities.IntToString(OcspValidity)
						+ ";" + ValueUtilities.IntToString(OcspGracePeriod) + ";" + ValueUtilities.IntToString(OcspNextUpdate);
			return R;
		}

		/// <summary>
		/// Compares two six-value policies field by field, with the first six arguments pairing
		/// with the last six in order.
		/// </summary>
		internal static bool AllPolicyFieldsEqual(int a1, int b1, int c1, int d1, int e1, int f1, int a2, int b2, int c2, int d2, int e2, int f2)
		{
			bool R = a1 == a2 && b1 == b2 && c1 == c2 && d1 == d2 && e1 == e2 && f1 == f2;
			return R;
		}


		/// <summary>
		/// Accepts either the decimal form of an identifier or its name. For example, "29697" and
		/// "RSA" both give 29697. An empty or null name returns 32767 straight away, and so does a
		/// name that matches nothing.
		/// </summary>
		public static int GetPublicKeyAlgorithmId(string Name)
		{
			int result = 32767;
			string c = Name;
			if (((c == null) ? 0 : c.Length) == 0)
				return result;
			if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(29697), true) || SBStrUtils.__Global.StringEquals(Name, "RSA", true))
				result = 29697;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(29698), true)
					|| SBStrUtils.__Global.StringEquals(Name, "DSA", true))
				result = 29698;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(29699), true)
					|| SBStrUtils.__Global.StringEquals(Name, "ELGAMAL", true))
				result = 29699;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(29701), true)
					|| SBStrUtils.__Global.StringEquals(Name, "EC", true))
				result = 29701;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(29702), true)
					|| SBStrUtils.__Global.StringEquals(Name, "ECDSA", true))
				result = 29702;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(29703), true)
					|| SBStrUtils.__Global.StringEquals(Name, "DH", true))
				result = 29703;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(29704), true)
					|| SBStrUtils.__Global.StringEquals(Name, "SRP", true))
				result = 29704;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(29705), true)
					|| SBStrUtils.__Global.StringEquals(Name, "ECDH", true))
				result = 29705;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(29707), true) || SBStrUtils.__Global.StringEquals(Name, "EDDSA", true))
				result = 29707;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(29708), true) || SBStrUtils.__Global.StringEquals(Name, "MLDSA", true)
					|| SBStrUtils.__Global.StringEquals(Name, "ML-DSA", true))
				result = 29708;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(29709), true) || SBStrUtils.__Global.StringEquals(Name, "MLKEM", true)
					|| SBStrUtils.__Global.StringEquals(Name, "ML-KEM", true) || GetMlKemParameterId(Name) != 32767)
				result = 29709;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(29700), true) || SBStrUtils.__Global.StringEquals(Name, "GOST_R3410_1994", true))
				result = 29700;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(29706), true) || SBStrUtils.__Global.StringEquals(Name, "GOST_R3410_2001", true))
				result = 29706;
			// The ML-KEM branch also accepts any parameter-set name that GetMlKemParameterId
			// recognises, so "ml-kem-768" yields 29709 here.
			return result;
		}

		/// <summary>
		/// Maps each key derivation algorithm listed here to its display name. Any other value
		/// gives "Unknown".
		/// </summary>
		public static string GetDerivationAlgorithmStr(SBSymmetricCrypto.TSBKeyDerivationAlgorithm Value)
		{
			string result;
			switch (Value)
			{
				case SBSymmetricCrypto.TSBKeyDerivationAlgorithm.kdaPKCS5:
					result = "PKCS5";
					break;
				case SBSymmetricCrypto.TSBKeyDerivationAlgorithm.kdaBCrypt:
					result = "BCrypt";
					break;
				case SBSymmetricCrypto.TSBKeyDerivationAlgorithm.kdaBCrypt2a:
					result = "BCrypt2a";
					break;
				case SBSymmetricCrypto.TSBKeyDerivationAlgorithm.kdaSCrypt:
					result = "SCrypt";
					break;
				case SBSymmetricCrypto.TSBKeyDerivationAlgorithm.kdaArgon2d:
					result = "Argon2d";
					break;
				case SBSymmetricCrypto.TSBKeyDerivationAlgorithm.kdaArgon2i:
					result = "Argon2i";
					break;
				case SBSymmetricCrypto.TSBKeyDerivationAlgorithm.kdaArgon2id:
					result = "Argon2id";
					break;
				default:
					result = "Unknown";
					break;
			}
			return result;
		}

		/// <summary>
		/// Matches each ML-DSA parameter-set name with or without the "id-" prefix, so "ml-dsa-65"
		/// and "id-ml-dsa-65" both yield 97. Names that do not match give 32767.
		/// </summary>
		public static int GetMlDsaParameterId(string Name)
		{
			int result;
			if (SBStrUtils.__Global.StringEquals(Name, "ml-dsa-44", true) || SBStrUtils.__Global.StringEquals(Name, "id-ml-dsa-44", true))
				result = 96;
			else if (SBStrUtils.__Global.StringEquals(Name, "ml-dsa-65", true) || SBStrUtils.__Global.StringEquals(Name, "id-ml-dsa-65", true))
				result = 97;
			else if (SBStrUtils.__Global.StringEquals(Name, "ml-dsa-87", true) || SBStrUtils.__Global.StringEquals(Name, "id-ml-dsa-87", true))
				result = 98;
			else if (SBStrUtils.__Global.StringEquals(Name, "hash-ml-dsa-44-with-sha512", true) || SBStrUtils.__Global.StringEquals(Name, "id-hash-ml-dsa-44-with-sha512", true))
				result = 99;
			else if (SBStrUtils.__Global.StringEquals(Name, "hash-ml-dsa-65-with-sha512", true) || SBStrUtils.__Global.StringEquals(Name, "id-hash-ml-dsa-65-with-sha512", true))
				result = 100;
			else if (SBStrUtils.__Global.StringEquals(Name, "hash-ml-dsa-87-with-sha512", true) || SBStrUtils.__Global.StringEquals(Name, "id-hash-ml-dsa-87-with-sha512", true))
				result = 101;
			else
				result = 32767;
			return result;
		}

		/// <summary>
		/// Matches ML-KEM parameter-set names in the same way, with or without the "id-" prefix.
		/// Unmatched names give 32767, which GetPublicKeyAlgorithmId relies on.
		/// </summary>
		public static int GetMlKemParameterId(string Name)
		{
			int result;
			if (SBStrUtils.__Global.StringEquals(Name, "ml-kem-512", true) || SBStrUtils.__Global.StringEquals(Name, "id-ml-kem-512", true))
				result = 102;
			else if (SBStrUtils.__Global.StringEquals(Name, "ml-kem-768", true) || SBStrUtils.__Global.StringEquals(Name, "id-ml-kem-768", true))
				result = 103;
			else if (SBStrUtils.__Global.StringEquals(Name, "ml-kem-1024", true) || SBStrUtils.__Global.StringEquals(Name, "id-ml-kem-1024", true))
				result = 104;
			else
				result = 32767;
			return result;
		}
		#endregion

		/// <summary>
		/// Builds a serialized asynchronous signing request for HashValue. Priority 1 selects a
		/// PKCS7 request, 0 selects PKCS1, and any other value is reported before any object is
		/// created. Settings.Title and Settings.Url supply the handler's key ID and secret, and
		/// Settings.Version picks JSON (4) or XML encoding for the text returned.
		/// </summary>
		public static string BuildAsyncSignRequest(ExternalCryptoSettings Settings, string Reserved1, string Reserved2, string SchemeParams, string HashValue)
		{
			SBDCSec.TElDCParameters Pars;
			SBDCSec.TElDCClientPSKRequestSignatureHandler Handler;
			Messaging.TSBDCAsyncSignMethod Method;
			Messaging.TElDCAsyncState State = null;
			byte[] Data;
			string OperationId = null;

			// HashValue is turned into bytes by _VLB, and those bytes are what the request factory
			// receives as the data to sign.
			Data = ValueUtilities._VLB(HashValue);
			Method = Messaging.TSBDCAsyncSignMethod.asmPKCS1;
			if (Settings.Priority == 1)
				Method = Messaging.TSBDCAsyncSignMethod.asmPKCS7;
			else if (Settings.Priority == 0)
				Method = Messaging.TSBDCAsyncSignMethod.asmPKCS1;
			else
				ValueUtilities.ThrowWithCode(0x00100002, "Unsupported async sign method");
			// Handler and Pars are created just before the try block, so the finally below can
			// dispose of them however the method exits.
			Handler = new SBDCSec.TElDCClientPSKRequestSignatureHandler();
			Pars = new SBDCSec.TElDCParameters();
			try
			{
				Handler.KeyID = Settings.Title;
				Handler.KeySecret = Settings.Url;
				// The "neocps" parameter is added only when Tag is non-empty, and both its name
				// and its value are stored as UTF-8.
				if (((Settings.Tag == null) ? 0 : Settings.Tag.Length) > 0)
					Pars.Parameters.Add(SBStrUtils.__Global.StrToUTF8("neocps"), SBStrUtils.__Global.StrToUTF8(Settings.Tag), 0);

				Pars.AsyncSignMethod = Method;
				Pars.RequestedCertificates = Messaging.TSBDCRequestedCertificatesOption.rcoChain;
				Pars.SecurityParameters.SignatureHandler = Handler;
				Pars.SecurityParameters.UseAuthenticatedRequests = true;
				// Settings.CodePage is used both as the security hash algorithm and as the hash
				// argument passed to the request factory below.
				Pars.SecurityParameters.HashAlgorithm = Settings.CodePage;
				Pars.PublicKeyAlgorithm = Settings.Code;

				if (Settings.Priority == 1)
				{
					// The PKCS7 parameters only need to live until the request is created, so they
					// are disposed in the inner finally, before the state is encoded.
					SBDCDef.TElDCPKCS7SignParameters P7Pars = new SBDCDef.TElDCPKCS7SignParameters();
					try
					{
						// SchemeParams uses the Name=Value syntax, and only Scheme=PSS has an
						// effect on a PKCS7 request.
						CryptoHelpers.ExtractDCPKCS7ParamsFromCryptoParams(P7Pars, SchemeParams);
						State = SBDCDef.__Global.DefaultDCRequestFactory().CreatePKCS7SignRequest("MainOperation", Data, Settings.CodePage, P7Pars, SBUtils.__Global.EmptyArray(), Pars, ref OperationId);
					}
					finally
					{
						object tmpP7Pars = P7Pars;
						ValueUtilities.DisposeAndNull(ref tmpP7Pars);
						P7Pars = (SBDCDef.TElDCPKCS7SignParameters)tmpP7Pars;
					}
				}
				else if (Settings.Priority == 0)
				{
					// The X509 parameters are filled from SchemeParams, which may contain PSS,
					// salt, trailer and MGF settings, and are disposed once the PKCS1 request
					// exists.
					SBDCDef.TElDCX509SignParameters X509Pars = new SBDCDef.TElDCX509SignParameters();
					try
					{
						CryptoHelpers.ExtractDCX509ParamsFromCryptoParams(X509Pars, SchemeParams);
						State = SBDCDef.__Global.DefaultDCRequestFactory().CreatePKCS1SignRequest("MainOperation", Data, Settings.CodePage, X509Pars, false, SBUtils.__Global.EmptyArray(), Pars, ref OperationId);
					}
					finally
					{
						object tmpX509Pars = X509Pars;
						ValueUtilities.DisposeAndNull(ref tmpX509Pars);
						X509Pars = (SBDCDef.TElDCX509SignParameters)tmpX509Pars;
					}
				}

				System.IO.MemoryStream Stream = new System.IO.MemoryStream();
				try
				{
					// The encoding chosen here must match the one ProcessAsyncSignResponse uses
					// for the same Settings.Version, or the response will not load.
					if (Settings.Version == 4)
						State.SaveToStream(Stream, SBDCJSONEnc.__Global.DCJSONEncoding());
					else
						State.SaveToStream(Stream, SBDCXMLEnc.__Global.DCXMLEncoding());
					return SBStrUtils.__Global.UTF8ToStr(SBStreams.__Global.StreamReadAll(Stream));
				}
				finally
				{
					object tmpStream = Stream;
					ValueUtilities.DisposeAndNull(ref tmpStream);
					Stream = (System.IO.MemoryStream)tmpStream;
				}
			}
			finally
			{
				// State, Pars and Handler are disposed on every exit, including when request
				// creation or encoding fails.
				object tmpState = State;
				ValueUtilities.DisposeAndNull(ref tmpState);
				State = (Messaging.TElDCAsyncState)tmpState;
				object tmpPars = Pars;
				ValueUtilities.DisposeAndNull(ref tmpPars);
				Pars = (SBDCSec.TElDCParameters)tmpPars;
				object tmpHandler = Handler;
				ValueUtilities.DisposeAndNull(ref tmpHandler);
				Handler = (SBDCSec.TElDCClientPSKRequestSignatureHandler)tmpHandler;
			}
		}

		/// <summary>
		/// Decodes a response in the encoding chosen by Settings.Version, then hands it to the
		/// PKCS7 or PKCS1 processor according to Settings.Priority. The result is the signature
		/// encoded by _k8b. If Priority is neither 0 nor 1, no processor runs, Signature stays null
		/// and the length passed to _k8b is 0.
		/// </summary>
		public static string ProcessAsyncSignResponse(ExternalCryptoSettings Settings, string Response)
		{
			SBLists.TElByteArrayList Certificates, Crls;
			byte[] Data = null;
			byte[] Signature = null;
			byte[] Extra = null;
			int DataLen = 0;
			Messaging.TElDCAsyncState State = new Messaging.TElDCAsyncState();
			Certificates = new SBLists.TElByteArrayList();
			Crls = new SBLists.TElByteArrayList();

			System.IO.MemoryStream Stream = new System.IO.MemoryStream();
			try
			{
				// The response text is written to the stream as UTF-8, which is the same form
				// BuildAsyncSignRequest reads its output from.
				byte[] ResponseBytes = SBStrUtils.__Global.StrToUTF8(Response);
				SBStreams.__Global.StreamWrite(Stream, ResponseBytes);
				// The stream is rewound to position 0 so that LoadFromStream reads from the first
				// byte written, not from the end.
				SBStreams.__Global.StreamSetPosition(Stream, 0L);

				if (Settings.Version == 4)
					State.LoadFromStream(Stream, SBDCJSONEnc.__Global.DCJSONEncoding());
				else
					State.LoadFromStream(Stream, SBDCXMLEnc.__Global.DCXMLEncoding());

				// Data, Extra, Certificates and Crls are filled by the factory call, but only
				// Signature is used to build the returned string.
				if (Settings.Priority == 1)
					SBDCDef.__Global.DefaultDCRequestFactory().ProcessPKCS7SignResponse(State, ref Data, ref DataLen, ref Signature, ref Extra, Certificates, Crls);
				else if (Settings.Priority == 0)
					SBDCDef.__Global.DefaultDCRequestFactory().ProcessPKCS1SignResponse(State, ref Data, ref DataLen, ref Signature, ref Extra, Certificates, Crls);

				byte[] tmpSignature = Signature;
				int tmpStart = 0, tmpLength;
				if (Signature != null)
					tmpLength = ((System.Array)Signature).Length;
				else
					tmpLength = 0;
				return ValueUtilities._k8b(tmpSignature, tmpStart, tmpLength);
			}
			finally
			{
				// The lists, the state and the stream are disposed in finally, so they are
				// released even when loading or processing fails.
				object tmpCertificates = Certificates;
				ValueUtilities.DisposeAndNull(ref tmpCertificates);
				Certificates = (SBLists.TElByteArrayList)tmpCertificates;
				object tmpCrls = Crls;
				ValueUtilities.DisposeAndNull(ref tmpCrls);
				Crls = (SBLists.TElByteArrayList)tmpCrls;
				object tmpState = State;
				ValueUtilities.DisposeAndNull(ref tmpState);
				State = (Messaging.TElDCAsyncState)tmpState;
				object tmpStream = Stream;
				ValueUtilities.DisposeAndNull(ref tmpStream);
				Stream = (System.IO.MemoryStream)tmpStream;
			}
		}

		/// <summary>
		/// Returns "" for a null certificate. Otherwise it encodes the whole buffer from
		/// SaveToBuffer with _k8b, and a null buffer is treated as length 0.
		/// </summary>
		public static string EncodeConfigCert(SBX509.TElX509Certificate Cert)
		{
			byte[] Content;
			string Result = "";
			if (Cert == null)
			{
				return Result;
			}

			Content = Cert.SaveToBuffer("", 1);
			byte[] tmpContent = Content;
			int tmpStart = 0, tmpLength;
			if (Content != null)
				tmpLength = ((System.Array)Content).Length;
			else
				tmpLength = 0;
			Result = ValueUtilities._k8b(tmpContent, tmpStart, tmpLength);
			return Result;
		}

		/// <summary>
		/// Follows the same pattern as EncodeConfigCert for a CRL: "" for null, otherwise the saved
		/// buffer encoded with _k8b.
		/// </summary>
		public static string EncodeConfigCRL(SBCRL.TElAbstractCRL Crl)
		{
			byte[] Content;
			string Result = "";
			if (Crl == null)
			{
				return Result;
			}

			Content = Crl.SaveToBuffer();
			byte[] tmpContent = Content;
			int tmpStart = 0, tmpLength;
			if (Content != null)
				tmpLength = ((System.Array)Content).Length;
			else
				tmpLength = 0;
			Result = ValueUtilities._k8b(tmpContent, tmpStart, tmpLength);
			return Result;
		}

		/// <summary>
		/// Returns "" for a null response. Otherwise it calls Save twice: the first call, made with
		/// an empty buffer and Len 0, provides the Len used to size Content, and the second call
		/// fills it. Only Len bytes are encoded.
		/// </summary>
		public static string EncodeConfigOCSP(SBOCSPClient.TElOCSPResponse Ocsp)
		{
			byte[] Content = null;
			int Len;
			string Result = "";
			if (Ocsp == null)
			{
				return Result;
			}

			Len = 0;
			Ocsp.Save(ref Content, 0, ref Len);
			SBUtils.__Global.SetLength(ref Content, Len);
			Ocsp.Save(ref Content, 0, ref Len);
			Result = ValueUtilities._k8b(Content, 0, Len);
			return Result;
		}

		// GetSchemeFromParams moved unchanged to CryptoHelpers.DC.cs.


		public static string GetPSSSchemeParamsFromCert(SBX509.TElX509Certificate Cert)
		{
			// Builds a string of the form ";SaltSize=..;TrailerField=..;MGFAlgorithm=..", using
			// the keys that ExtractDCX509ParamsFromCryptoParams reads. It returns "" for a null
			// certificate or one whose key material is not RSA.
			string Result = "";
			if ((StreamUtils.IsNotNull(Cert))
					&& (Cert.KeyMaterial is SBPublicKeyCrypto.TElRSAKeyMaterial))
			{
				SBPublicKeyCrypto.TElRSAKeyMaterial KM = Cert.KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial;
				int MGF, TF;
				// PSS-format keys supply their own MGF algorithm and trailer field. Other RSA keys
				// use the fixed values 513 and 1, while SaltSize is always read from the key
				// material.
				if (KM.KeyFormat == SBPublicKeyCrypto.TSBRSAKeyFormat.rsaPSS)
				{
					MGF = KM.MGFAlgorithm;
					TF = KM.TrailerField;
				}
				else
				{
					MGF = 513;
					TF = 1;
				}
				Result = Result + ";SaltSize=" + ValueUtilities.IntToString(KM.SaltSize) + ";TrailerField=" + ValueUtilities.IntToString(TF) + ";MGFAlgorithm=" + ValueUtilities.IntToString(MGF);
			}
			return Result;
		}


	}
}
