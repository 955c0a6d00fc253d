using System;

// SBPGPUtils members the signature and reader units call (absent from the first commit), written from their callers
// (SBPGPKeys.TElPGPSignature, SBPGPEntities' signature packet, Core.PgpSignatureCore, Pgp.TElPGPReader).
namespace SBPGPUtils
{
	/// <summary>Signature subpacket kinds, numbered as TElPGPSignature.AddExtension's cases.</summary>
	public enum TSBPGPSignatureExtension
	{
		seUndefined,
		seCreationTime,
		seExpirationTime,
		seExportable,
		seTrust,
		seRegExp,
		seRevocable,
		seKeyExpirationTime,
		sePreferredSymAlg,
		seRevocationKey,
		seIssuerKeyID,
		seNotationData,
		sePreferredHashAlg,
		sePreferredComprAlg,
		seKeyServerPrefs,
		sePreferredKeyServer,
		sePrimaryUserID,
		sePolicyURL,
		seKeyFlags,
		seSignerUserID,
		seReasonForRevocation,
		seFeatures,
		seSignatureTarget,
		seEmbeddedSignature,
		seX509Certificate,
		seIssuerFingerprint,
		seIntendedRecipient,
		sePreferredAEADCiphersuites
	}

	/// <summary>The signature values (MPIs with their bit counts): one for RSA, two for DSA/ECDSA/EdDSA.</summary>
	public struct TSBPGPSignatureMaterial
	{
		public byte[] Value0;
		public byte[] Value1;
	}

	public partial class __Global
	{
		static readonly byte[] SubpacketTypes = { 0, 2, 3, 4, 5, 6, 7, 9, 11, 12, 16, 20, 21, 22, 23, 24, 25, 26, 27, 28, 29, 30, 31, 32, 100, 33, 35, 39 };

		/// <summary>The wire type of a subpacket kind (0 for seUndefined).</summary>
		public static byte GetSigSubpktTypeByExtension(TSBPGPSignatureExtension Ext)
		{
			int i = (int)Ext;
			return i >= 0 && i < SubpacketTypes.Length ? SubpacketTypes[i] : (byte)0;
		}

		public static uint DateTimeToTimestamp(DateTime Value)
		{
			DateTime utc = Value.Kind == DateTimeKind.Local ? Value.ToUniversalTime() : Value;
			double s = (utc - new DateTime(1970, 1, 1)).TotalSeconds;
			return s <= 0 ? 0u : (s >= uint.MaxValue ? uint.MaxValue : (uint)s);
		}

		public static DateTime TimestampToDateTime(uint Value)
		{
			return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(Value);
		}

		/// <summary>Seconds from ValidFrom to ValidTo (0 when ValidTo is not later).</summary>
		public static int GetExpirationTimeInSeconds(DateTime ValidFrom, DateTime ValidTo)
		{
			double s = (ValidTo - ValidFrom).TotalSeconds;
			return s <= 0 ? 0 : (s >= int.MaxValue ? int.MaxValue : (int)s);
		}

		public static long Min64(long A, long B) { return A < B ? A : B; }

		/// <summary>The trial counter of a time-limited build; SBUtils.GetTimeLen reports none, so nothing counts.</summary>
		public static void TickCounter()
		{
		}

		public static string GetSymmetricKeyAlgorithmName(int Algorithm) { return Core.PgpAlgorithmMapper.GetSymmetricAlgorithmName(Algorithm); }

		public static string ComprAlg2Str(int Algorithm) { return Core.PgpAlgorithmMapper.GetCompressionAlgorithmName(Algorithm); }

		public static string HashAlg2Str(int Algorithm) { return Core.PgpAlgorithmMapper.GetHashAlgorithmName(Algorithm); }

		/// <summary>True for the OpenPGP symmetric algorithm numbers (RFC 4880 9.2, RFC 9580: 1-4, 7-13).</summary>
		public static bool IsCorrectSymmetricAlgorithm(int Algorithm)
		{
			return (Algorithm >= 1 && Algorithm <= 4) || (Algorithm >= 7 && Algorithm <= 13);
		}

		public static int GetSymmetricKeyAlgorithmByName(string Name) { return Core.PgpAlgorithmMapper.GetSymmetricAlgorithmId(Name); }

		public static int Str2HashAlg(string Name) { return Core.PgpAlgorithmMapper.GetHashAlgorithmId(Name); }

		public static int Str2ComprAlg(string Name) { return Core.PgpAlgorithmMapper.GetCompressionAlgorithmId(Name); }

		/// <summary>The AEAD number of a name GetAEADAlgorithmName gives (-1: none).</summary>
		public static int GetAEADAlgorithmByName(string Name)
		{
			for (int i = 1; i <= 3; i++)
				if (string.Equals(GetAEADAlgorithmName(i), (Name ?? "").Trim(), StringComparison.OrdinalIgnoreCase))
					return i;
			return -1;
		}

		/// <summary>Whole days (rounded up) of a period in seconds.</summary>
		public static int ConvertSecondsToDays(int Seconds) { return Seconds <= 0 ? Seconds / 86400 : (int)(((long)Seconds + 86399) / 86400); }

		public static int ConvertDaysToSeconds(int Days) { return (int)Math.Min((long)Days * 86400, int.MaxValue); }

		/// <summary>RFC 9580 AEAD numbers: 1 EAX, 2 OCB, 3 GCM.</summary>
		public static string GetAEADAlgorithmName(int Algorithm)
		{
			switch (Algorithm)
			{
				case 1: return "EAX";
				case 2: return "OCB";
				case 3: return "GCM";
			}
			return "";
		}
	}
}
