/*
 * Gathers PAdES module-level values: aliases for the signature type, size-estimation and
 * extension-identifier enumerations, bit flags for processing options, and message texts. It also
 * derives a key for a signature by hashing its bytes and turning the digest into uppercase hex
 * text. Initialize makes the static constructor of TElPDFAdvancedPublicKeySecurityHandler run at
 * that moment, rather than at the handler's first use.
 */
using System;

using SBUtils;
using SBHashFunction;
using SBStrUtils;
using SBBufferUtils;
using SBCryptoProv;

namespace PAdES
{
	public class __Global
	{
	    public const TSBPAdESSignatureType pastBasic = TSBPAdESSignatureType.pastBasic;
		public const TSBPAdESSignatureType pastEnhanced = TSBPAdESSignatureType.pastEnhanced;
		public const TSBPAdESSignatureType pastDocumentTimestamp = TSBPAdESSignatureType.pastDocumentTimestamp;
		public const TSBPAdESSignatureSizeEstimationStrategy psesBasic = TSBPAdESSignatureSizeEstimationStrategy.psesBasic;
		public const TSBPAdESSignatureSizeEstimationStrategy psesSmart = TSBPAdESSignatureSizeEstimationStrategy.psesSmart;
		public const TSBPAdESSignatureSizeEstimationStrategy psesSmartAndTrialTimestamp = TSBPAdESSignatureSizeEstimationStrategy.psesSmartAndTrialTimestamp;
		public const TSBPAdESSignatureSizeEstimationStrategy psesPredefinedSize = TSBPAdESSignatureSizeEstimationStrategy.psesPredefinedSize;
		public const TSBPAdESExtensionIdentifierMode peimNoExtensionIdentifier = TSBPAdESExtensionIdentifierMode.peimNoExtensionIdentifier;
		public const TSBPAdESExtensionIdentifierMode peimESIC = TSBPAdESExtensionIdentifierMode.peimESIC;
		public const TSBPAdESExtensionIdentifierMode peimADBE = TSBPAdESExtensionIdentifierMode.peimADBE;
		public const TSBPAdESExtensionIdentifierMode peimADBEIfNotPresent = TSBPAdESExtensionIdentifierMode.peimADBEIfNotPresent;
		public const TSBPAdESExtensionIdentifierMode peimBoth = TSBPAdESExtensionIdentifierMode.peimBoth;
	    
	    // TSBPAdESProcessingOptions:
		public const int poUseSigningCertificateV2 = 1;
		public const int poIncludeAllRevInfoToDSS = 2;
		public const int poCreateVRIDictionaries = 4;
		public const int poUseUndefBEREncoding = 8;
		public const int poTolerateMissingSigningCertificate = 16;
		public const int poCompressDSS = 32;
		public const int poCreatePBADCompatibleSignature = 64;
		public const int poEnforcePDFACompliance = 128;
		public const string SPDFExactlyOneSignatureIsAllowed = "Exactly one signature is allowed";
		public const string SPDFInvalidCMSData = "Invalid CMS data";
		public const string SPDFSignatureNotFound = "Signature not found";
		public const string SPDFBadSigningCertificateAttribute = "Bad signing certificate attribute";
		public const string SPDFChainValidationFailed = "Chain validation failed";
		public const string SPDFBadSignatureType = "Bad signature type (only PKCS#7/CMS signatures are supported by this handler)";
		public const string SPDFInvalidTSPData = "Invalid TSP data";
		public const string SPDFBadPresignature = "Pre-signature is bad";
		public const string SPDFUnsupportedHashAlgorithm = "Hash algorithm not supported";
		public const string SChainTooLargeForPDFA = "The signing chain is too large to preserve the PDF/A property.";
		
		public const string SRemoteSigningFailed = "Remote signing failed";
		/// <summary>
		/// The {0} placeholder is filled in by string formatting with the failure info value.
		/// </summary>
		public const string SFPDFTimestampingFailedCode = "Timestamping failed (failure info is {0})";
		
		/// <summary>
		/// Hashes the whole signature with the algorithm selected by 28929 and returns the digest
		/// as uppercase hex text; a null signature is hashed as zero bytes rather than throwing
		/// here.
		/// </summary>
		internal static string GetSignatureVRIKey(byte[] ASignature)
		{
			var hasher = new TElHashFunction(28929, (TElCustomCryptoProvider)null);
			byte[] hash = null;
			try
			{
				hasher.Update(ASignature, 0, ASignature == null ? 0 : ASignature.Length);
				hash = hasher.Finish();
				// The hex string is built before the finally block releases hash, so releasing the
				// buffer does not change the returned key.
				return SBBufferUtils.__Global.BinaryToString(hash).ToUpperInvariant();
			}
			finally
			{
				// FreeAndNil takes a ref object, so the hasher goes through an object temporary
				// and the result is cast back into hasher.
				object hasherObj = hasher;
				SBUtils.__Global.FreeAndNil(ref hasherObj);
				hasher = (TElHashFunction)hasherObj;
				SBUtils.__Global.ReleaseArray(ref hash);
			}
		}
		public static void Initialize()
		{
			InternalInitialize();
		}
		
		internal static void InternalInitialize()
		{
			// A type's static constructor runs at most once per application domain, so repeated
			// Initialize calls have no further effect.
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TElPDFAdvancedPublicKeySecurityHandler).TypeHandle);
		}
		internal static void InternalFinalize()
		{
			
		}
	}
}
