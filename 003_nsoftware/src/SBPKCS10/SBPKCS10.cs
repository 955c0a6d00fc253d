/*
 * Holds constants for request formats, option flags and error messages, plus a helper that chooses
 * a signature algorithm code from a DSA key size; Unit inherits all of them unchanged.
 */
using SBTypes;
using SBASN1Tree;
using SBPublicKeyCrypto;
using SBRSA;
using SBDSA;
using SBEdDSA;
using SBMLDSA;
using SBAlgorithmIdentifier;
using SBX509;
using SBUtils;
using SBConstants;
using SBCustomCertStorage;
using SBPKCS12;

namespace SBPKCS10
{
	public class __Global
	{
		public const int crfUnknown = 0;
		public const int crfDER = 1;
		public const int crfPEM = 2;
		/// <summary>
		/// The option values are distinct powers of two, so they can be combined with bitwise OR.
		/// </summary>
		public const short croGenerateKeyIdentifier = 1;
		public const short croUseMSExtensionIdentifier = 2;
		public const short croAutoAdjustTagTypes = 4;
		public const string SExceptionInvalidFormat = "Invalid PKCS10 data";
		public const string SExceptionInvalidAlgorithm = "Invalid public key algorithm";
		public const string SExceptionInvalidSignatureAlgorithm = "Invalid signature algorithm";
		public const string SExceptionInvalidPEMData = "Invalid PEM data";
		public const string SExceptionPrivateKeyNotAvailable = "Private key is not available";
		public const string SRemoteSigningFailed = "Remote signing failed";

		public __Global() { }

		/// <summary>
		/// A size of 0 keeps the given algorithm; up to 1024 bits gives 5; 1025 to 3072 gives 35
		/// (2048 yields 35).
		/// </summary>
		internal static int AdjustDSASignatureAlgorithm(int Bits, int SignatureAlgorithm)
		{
			if (Bits == 0)
			{
				return SignatureAlgorithm;
			}
			else if (Bits <= 1024)
			{
				return 5;
			}
			else if (Bits <= 2048)
			{
				return 35;
			}
			else if (Bits <= 3072)
			{
				return 35;
			}
			// Sizes above 3072 bits keep the given algorithm.
			return SignatureAlgorithm;
		}
	}

	public class Unit : __Global
	{
		public Unit() : base() { }
	}
}
