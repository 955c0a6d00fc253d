/*
 * Shared definitions for PDF security handling: signature-type aliases, message texts, an
 * initializer and a comparison of relative distinguished names. Initialize makes sure the static
 * constructors of the password and public-key security handler classes have run. CompareRDNARBug
 * checks whether the leading attributes of one name all occur somewhere in another.
 */
using System;

using SBUtils;
using SBConstants;
using SBRDN;

namespace SBPDFSecurity
{
    public class __Global
    {
        public const TSBPDFPublicKeySignatureType pstX509RSASHA1 = TSBPDFPublicKeySignatureType.pstX509RSASHA1;
    
        public const TSBPDFPublicKeySignatureType pstPKCS7SHA1 = TSBPDFPublicKeySignatureType.pstPKCS7SHA1;
    
        public static readonly TByteArrayConst SB_OID_ADBE_REVOCATION_INFO_ARCHIVAL = "";
    
        public const string SPDFNoSigningCertificate = "No signing certificate found";
    
        public const string SPDFInvalidPKCS7Data = "Invalid PKCS#7 data";
    
        public const string SPDFTSPClientNotFound = "TSP client component not found";
    
        public const string SPDFNoCertificateForEncryptionFound = "No proper certificate for encryption found";
    
        public const string SPDFSignerCertificateNotFound = "Signer certificate not found";
    
        public const string SPDFFailedToGenerateEncryptionKey = "Failed to generate encryption key";
    
        public const string SPDFNotBoundToDocument = "Security handler is not bound to PDF document";
    
        public const string SPDFUnexpectedCipherInfo = "Unexpected cipher info";
    
        public const string SPDFUnsupportedFeature = "Unsupported feature";
    
        public const string SPDFInvalidSigningCertificateChain = "Invalid signing certificate chain";
    
        public const string SPDFUnsupportedHashAlgorithm = "Hash algorithm not supported";
    
        public const string SPDFFailedToVerifyPermissions = "Failed to verify permissions";
    
        public const string SPDFInvalidPasswordInfo = "Invalid password info";
    
        public const string SPDFUnsupportedSignatureType = "Unsupported signature type";
    
        /// <summary>
        /// Texts containing {0} or {1} are composite format templates whose arguments are filled in
        /// by position.
        /// </summary>
        public const string SFPDFUnsupportedRevision = "Unsupported revision: {0}";
    
        public const string SFPDFUnsupportedAlgorithm = "Unsupported algorithm: {0}";
    
        public const string SFPDFUnsupportedKeyEncryptionAlgorithm = "Unsupported key encryption algorithm: {0}";
    
        public const string SFPDFEncryptionFailed = "Encryption failed (error {0})";
    
        public const string SFPDFSigningFailedCodeInfo = "Signing failed (error {0} {1})";
    
        public const string SFPDFInvalidPKCS7Data = "Invalid PKCS#7 data (error {0})";

        public static void Initialize()
        {
            InternalInitialize();
        }

        /// <summary>
        /// Returns true when each of the first min(Name1.Count, Name2.Count) attributes of Name1
        /// has a match anywhere in Name2. A match needs equal OID bytes, equal value bytes and an
        /// equal tag, or any tag when IgnoreTagsWhenComparingRDNs is set. Order in Name2 does not
        /// matter, and extra attributes go unchecked. With Name1 holding 3 attributes and Name2
        /// holding 2, only Name1's first 2 are looked up, so swapping the arguments can change the
        /// result.
        /// </summary>
        internal static bool CompareRDNARBug(TElRelativeDistinguishedName Name1, TElRelativeDistinguishedName Name2)
        {
            byte[] rdn1OID = SBUtils.__Global.EmptyArray();
            byte[] rdn1Value = SBUtils.__Global.EmptyArray();
            int I;
            int J;
            int minCount;
            bool rdn2Found;
            byte rdn1Tag;
            bool result = false;
            minCount = System.Convert.ToInt32(SBUtils.__Global.Min(Name1.Count, Name2.Count));
            // Either name being empty gives false.
            if (minCount == 0)
            {
                return result;
            }
            for (I = 0; I <= minCount - 1; I++)
            {
                rdn1OID = Name1.get_OIDs(I);
                rdn1Value = Name1[I];
                rdn1Tag = Name1.get_Tags(I);
                rdn2Found = false;
                for (J = 0; J <= Name2.Count - 1; J++)
                {
                    if (SBBufferUtils.__Global.CompareContent(Name2.get_OIDs(J), rdn1OID) && SBBufferUtils.__Global.CompareContent(Name2[J], rdn1Value) && (Name2.get_Tags(J) == rdn1Tag || SBRDN.__Global.IgnoreTagsWhenComparingRDNs))
                    {
                        rdn2Found = true;
                        break;
                    }
                }
                // A single unmatched attribute ends the comparison with false.
                if (!rdn2Found)
                {
                    return result;
                }
            }
            result = true;
            return result;
        }

        internal static void InternalInitialize()
        {
            // RunClassConstructor runs a type's static constructor only if it has not already run,
            // so both handlers finish their static setup here.
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TElPDFPasswordSecurityHandler).TypeHandle);
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TElPDFPublicKeySecurityHandler).TypeHandle);
        }

        internal static void InternalFinalize()
        {
        }
    }
}
