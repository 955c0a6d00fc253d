/*
 * Declares managed mirrors of Windows CryptoAPI, CNG and CryptUI structures, callback types and
 * function signatures for platform interop. C# structs default to sequential layout, so fields sit
 * in declared order, and the IntPtr fields point at native memory that the caller allocates, keeps
 * alive and frees; the garbage collector does not manage it. The public delegates are callbacks
 * that native store enumeration calls into. The internal TSB delegates give the shape of NCrypt
 * and CryptUI exports, so a loaded function pointer can be invoked with matching arguments. CNG
 * entries return a UInt32 status code.
 */
using System;
using System.Runtime.InteropServices;
namespace SBWinCrypt
{
    /// <summary>
    /// pszAlgId points to a wide string naming the OAEP hash algorithm. pbLabel and cbLabel give an
    /// optional label, with IntPtr.Zero and 0 meaning none.
    /// </summary>
    public struct BCRYPT_OAEP_PADDING_INFO
    {
        public IntPtr pszAlgId;
        public IntPtr pbLabel;
        public UInt32 cbLabel;
    }
    /// <summary>
    /// For PKCS #1 v1.5 signing, pszAlgId names the hash whose identifier is encoded into the
    /// signature.
    /// </summary>
    public struct BCRYPT_PKCS1_PADDING_INFO
    {
        public IntPtr pszAlgId;
    }
    /// <summary>
    /// cbSalt is the PSS salt length in bytes, for example 32 to match SHA-256 output.
    /// </summary>
    public struct BCRYPT_PSS_PADDING_INFO
    {
        public IntPtr pszAlgId;
        public UInt32 cbSalt;
    }
    /// <summary>
    /// fCritical holds a Windows BOOL in a UInt32, so any nonzero value marks the extension
    /// critical. pszObjId is marshalled as an ANSI dotted OID string.
    /// </summary>
    public struct CERT_EXTENSION
    {
        [MarshalAs(UnmanagedType.LPStr)]
        public String pszObjId;
        public UInt32 fCritical;
        public CRYPTOAPI_BLOB Value;
    }
    public struct CERT_INFO
    {
        public UInt32 dwVersion;
        public CRYPTOAPI_BLOB SerialNumber;
        public CRYPT_ALGORITHM_IDENTIFIER SignatureAlgorithm;
        public CRYPTOAPI_BLOB Issuer;
        public _FILETIME NotBefore;
        public _FILETIME NotAfter;
        public CRYPTOAPI_BLOB Subject;
        public CERT_PUBLIC_KEY_INFO SubjectPublicKeyInfo;
        public CRYPT_BIT_BLOB IssuerUniqueId;
        public CRYPT_BIT_BLOB SubjectUniqueId;
        public UInt32 cExtension;
    }
    public struct CERT_PUBLIC_KEY_INFO
    {
        public CRYPT_ALGORITHM_IDENTIFIER Algorithm;
        public CRYPT_BIT_BLOB PublicKey;
    }
    /// <summary>
    /// The caller must set cbSize to the marshalled size of the struct before passing it, because
    /// CryptoAPI uses that field to recognise the layout.
    /// </summary>
    public struct CERT_STORE_PROV_FIND_INFO
    {
        public UInt32 cbSize;
        public UInt32 dwMsgAndCertEncodingType;
        public UInt32 dwFindFlags;
        public UInt32 dwFindType;
        public IntPtr pvFindPara;
    }
    public struct CRL_CONTEXT
    {
        public UInt32 dwCertEncodingType;
        public IntPtr pbCrlEncoded;
        public UInt32 cbCrlEncoded;
        public CRL_INFO pCrlInfo;
        public IntPtr hCertStore;
    }
    public struct CRL_ENTRY
    {
        public CRYPTOAPI_BLOB SerialNumber;
        public _FILETIME RevocationDate;
        public UInt32 cExtension;
        public CERT_EXTENSION rgExtension;
    }
    public struct CRL_INFO
    {
        public UInt32 dwVersion;
        public CRYPT_ALGORITHM_IDENTIFIER SignatureAlgorithm;
        public CRYPTOAPI_BLOB Issuer;
        public _FILETIME ThisUpdate;
        public _FILETIME NextUpdate;
        public UInt32 cCRLEntry;
        public CRL_ENTRY rgCRLEntry;
        public UInt32 cExtension;
        public CERT_EXTENSION rgExtension;
    }
    public struct CRYPT_ALGORITHM_IDENTIFIER
    {
        [MarshalAs(UnmanagedType.LPStr)]
        public String pszObjId;
        public CRYPTOAPI_BLOB Parameters;
    }
    /// <summary>
    /// cUnusedBits counts the trailing bits of the last byte that are not part of the value. A
    /// 2048-bit key gives 0, while a 7-bit value stored in one byte gives 1.
    /// </summary>
    public struct CRYPT_BIT_BLOB
    {
        public UInt32 cbData;
        public IntPtr pbData;
        public UInt32 cUnusedBits;
    }
    public struct CTL_CONTEXT
    {
        public UInt32 dwMsgAndCertEncodingType;
        public IntPtr pbCtlEncoded;
        public UInt32 cbCtlEncoded;
        public CTL_INFO pCtlInfo;
        public IntPtr hCertStore;
        public IntPtr hCryptMsg;
        public IntPtr pbCtlContent;
        public UInt32 cbCtlContent;
    }
    public struct CTL_ENTRY
    {
        public CRYPTOAPI_BLOB SubjectIdentifier;
        public UInt32 cAttribute;
        public _CRYPT_ATTRIBUTE rgAttribute;
    }
    public struct CTL_INFO
    {
        public UInt32 dwVersion;
        public CTL_USAGE SubjectUsage;
        public CRYPTOAPI_BLOB ListIdentifier;
        public CRYPTOAPI_BLOB SequenceNumber;
        public _FILETIME ThisUpdate;
        public _FILETIME NextUpdate;
        public CRYPT_ALGORITHM_IDENTIFIER SubjectAlgorithm;
        public UInt32 cCTLEntry;
        public CTL_ENTRY rgCTLEntry;
        public UInt32 cExtension;
        public CERT_EXTENSION rgExtension;
    }
    /// <summary>
    /// rgpszUsageIdentifier points to an array of cUsageIdentifier pointers, each to an ANSI OID
    /// string.
    /// </summary>
    public struct CTL_USAGE
    {
        public UInt32 cUsageIdentifier;
        public IntPtr rgpszUsageIdentifier;
    }
    /// <summary>
    /// HashAlgid is the CryptoAPI ALG_ID of the underlying hash. Leaving an inner or outer string
    /// pointer at zero with length 0 selects the standard HMAC pad.
    /// </summary>
    public struct HMAC_INFO
    {
        public UInt32 HashAlgid;
        public IntPtr pbInnerString;
        public UInt32 cbInnerString;
        public IntPtr pbOuterString;
        public UInt32 cbOuterString;
    }
    /// <summary>
    /// Entries of this type, NCryptKeyName and NCryptProviderName come back from NCrypt enumeration
    /// calls in memory that the caller releases with NCryptFreeBuffer, not Marshal.FreeHGlobal.
    /// </summary>
    public struct NCryptAlgorithmName
    {
        public IntPtr pszName;
        public UInt32 dwClass;
        public UInt32 dwAlgOperations;
        public UInt32 dwFlags;
    }
    /// <summary>
    /// BufferType tags which parameter pvBuffer carries, and cbBuffer gives its length in bytes.
    /// </summary>
    public struct NCryptBuffer
    {
        public UInt32 cbBuffer;
        public UInt32 BufferType;
        public IntPtr pvBuffer;
    }
    /// <summary>
    /// pBuffers points to cBuffers contiguous NCryptBuffer entries, for example 2 entries taking 32
    /// bytes on a 64-bit process.
    /// </summary>
    public struct NCryptBufferDesc
    {
        public UInt32 ulVersion;
        public UInt32 cBuffers;
        public IntPtr pBuffers;
    }
    public struct NCryptKeyName
    {
        public IntPtr pszName;
        public IntPtr pszAlgid;
        public UInt32 dwLegacyKeySpec;
        public UInt32 dwFlags;
    }
    public struct NCryptProviderName
    {
        public IntPtr pszName;
        public IntPtr pszComment;
    }
    /// <summary>
    /// Native store enumeration calls these once per store, passing pvArg through unchanged.
    /// Returning nonzero continues the enumeration and zero stops it.
    /// </summary>
    public delegate UInt32 PFN_CERT_ENUM_PHYSICAL_STORE(IntPtr pvSystemStore, UInt32 dwFlags, IntPtr pwszStoreName, IntPtr pStoreInfo, IntPtr pvReserved, IntPtr pvArg);
    public delegate UInt32 PFN_CERT_ENUM_SYSTEM_STORE(IntPtr pvSystemStore, UInt32 dwFlags, IntPtr pStoreInfo, IntPtr pvReserved, IntPtr pvArg);
    delegate IntPtr TSBCryptUIDlgSelectCertificate(IntPtr pcsc);
    delegate IntPtr TSBCryptUIDlgSelectCertificateFromStore(IntPtr hCertStore, IntPtr hWnd, IntPtr pwszTitle, IntPtr pwszDisplayString, UInt32 dwDontUseColumn, UInt32 dwFlags, IntPtr pvReserved);
    delegate UInt32 TSBCryptUIDlgViewCertificate(IntPtr pCertViewInfo, ref UInt32 pfPropertiesChanged);
    delegate UInt32 TSBCryptUIWizImport(UInt32 dwFlags, IntPtr hwndParent, IntPtr pwszWizardTitle, IntPtr pImportSrc, IntPtr hDestCertStore);
    delegate UInt32 TSBNCryptCreatePersistedKey(IntPtr hProvider, ref IntPtr phKey, [MarshalAs(UnmanagedType.LPWStr)] String pszAlgId, [MarshalAs(UnmanagedType.LPWStr)] String pszKeyName, UInt32 dwLegacyKeySpec, UInt32 dwFlags);
    /// <summary>
    /// Encrypt, decrypt, export, derive and get-property follow the CNG two-call size rule. Passing
    /// IntPtr.Zero for the output buffer returns the needed length in pcbResult, and the second
    /// call passes that length as cbOutput.
    /// </summary>
    delegate UInt32 TSBNCryptDecrypt(IntPtr hKey, IntPtr pbInput, UInt32 cbInput, IntPtr pPaddingInfo, IntPtr pbOutput, UInt32 cbOutput, ref UInt32 pcbResult, UInt32 dwFlags);
    delegate UInt32 TSBNCryptDeleteKey(IntPtr hKey, UInt32 dwFlags);
    delegate UInt32 TSBNCryptDeriveKey(IntPtr hSharedSecret, [MarshalAs(UnmanagedType.LPWStr)] String pwszKDF, IntPtr pParameterList, IntPtr pbDerivedKey, UInt32 cbDerivedKey, ref UInt32 pcbResult, UInt32 dwFlags);
    delegate UInt32 TSBNCryptEncrypt(IntPtr hKey, IntPtr pbInput, UInt32 cbInput, IntPtr pPaddingInfo, IntPtr pbOutput, UInt32 cbOutput, ref UInt32 pcbResult, UInt32 dwFlags);
    delegate UInt32 TSBNCryptEnumAlgorithms(IntPtr hProvider, UInt32 dwAlgOperations, ref UInt32 pdwAlgCount, IntPtr ppAlgList, UInt32 dwFlags);
    delegate UInt32 TSBNCryptEnumKeys(IntPtr hProvider, [MarshalAs(UnmanagedType.LPWStr)] String pszScope, IntPtr ppKeyName, IntPtr ppEnumState, UInt32 dwFlags);
    delegate UInt32 TSBNCryptEnumStorageProviders(ref UInt32 pdwProviderCount, IntPtr ppProviderList, UInt32 dwFlags);
    delegate UInt32 TSBNCryptExportKey(IntPtr hKey, IntPtr hExportKey, [MarshalAs(UnmanagedType.LPWStr)] String pszBlobType, IntPtr pParameterList, IntPtr pbOutput, UInt32 cbOutput, ref UInt32 pcbResult, UInt32 dwFlags);
    delegate UInt32 TSBNCryptFinalizeKey(IntPtr hKey, UInt32 dwFlags);
    delegate UInt32 TSBNCryptFreeBuffer(IntPtr pvInput);
    delegate UInt32 TSBNCryptFreeObject(IntPtr hObject);
    delegate UInt32 TSBNCryptGetProperty(IntPtr hObject, [MarshalAs(UnmanagedType.LPWStr)] String pszProperty, IntPtr pbOutput, UInt32 cbOutput, ref UInt32 pcbResult, UInt32 dwFlags);
    delegate UInt32 TSBNCryptImportKey(IntPtr hProvider, IntPtr hImportKey, [MarshalAs(UnmanagedType.LPWStr)] String pszBlobType, IntPtr pParameterList, ref IntPtr phKey, IntPtr pbData, UInt32 cbData, UInt32 dwFlags);
    delegate UInt32 TSBNCryptIsAlgSupported(IntPtr hProvider, [MarshalAs(UnmanagedType.LPWStr)] String pszAlgId, UInt32 dwFlags);
    delegate UInt32 TSBNCryptIsKeyHandle(IntPtr hKey);
    delegate UInt32 TSBNCryptKeyDerivation(IntPtr hProvider, IntPtr hKey, [MarshalAs(UnmanagedType.LPWStr)] String pswzDerivedKeyAlg, UInt32 cbDerivedKeyLength, IntPtr pParameterList, ref IntPtr phDerivedKey, UInt32 dwFlags);
    delegate UInt32 TSBNCryptNotifyChangeKey(IntPtr hProvider, IntPtr phEvent, UInt32 dwFlags);
    delegate UInt32 TSBNCryptOpenKey(IntPtr hProvider, ref IntPtr phKey, [MarshalAs(UnmanagedType.LPWStr)] String pszKeyName, UInt32 dwLegacyKeySpec, UInt32 dwFlags);
    /// <summary>
    /// This variant and OpenStorageProvider2 take the name as a raw pointer, so the caller owns
    /// allocating and freeing that native wide string.
    /// </summary>
    delegate UInt32 TSBNCryptOpenKey2(IntPtr hProvider, ref IntPtr phKey, IntPtr pszKeyName, UInt32 dwLegacyKeySpec, UInt32 dwFlags);
    delegate UInt32 TSBNCryptOpenStorageProvider(ref IntPtr phProvider, [MarshalAs(UnmanagedType.LPWStr)] String pszProviderName, UInt32 dwFlags);
    delegate UInt32 TSBNCryptOpenStorageProvider2(ref IntPtr phProvider, IntPtr pszProviderName, UInt32 dwFlags);
    delegate UInt32 TSBNCryptSecretAgreement(IntPtr hPrivKey, IntPtr hPubKey, ref IntPtr phSecret, UInt32 dwFlags);
    delegate UInt32 TSBNCryptSetProperty(IntPtr hObject, [MarshalAs(UnmanagedType.LPWStr)] String pszProperty, IntPtr pbInput, UInt32 cbInput, UInt32 dwFlags);
    /// <summary>
    /// Unlike the other size outputs, pcbResult here is a plain IntPtr, so the caller passes the
    /// address of a UInt32 it has allocated or pinned.
    /// </summary>
    delegate UInt32 TSBNCryptSignHash(IntPtr hKey, IntPtr pPaddingInfo, IntPtr pbHashValue, UInt32 cbHashValue, IntPtr pbSignature, UInt32 cbSignature, IntPtr pcbResult, UInt32 dwFlags);
    delegate UInt32 TSBNCryptTranslateHandle(ref IntPtr phProvider, ref IntPtr phKey, IntPtr hLegacyProv, IntPtr hLegacyKey, UInt32 dwLegacyKeySpec, UInt32 dwFlags);
    delegate UInt32 TSBNCryptVerifySignature(IntPtr hKey, IntPtr pPaddingInfo, IntPtr pbHashValue, UInt32 cbHashValue, IntPtr pbSignature, UInt32 cbSignature, UInt32 dwFlags);
    /// <summary>
    /// cbSize must be filled with the struct size before the structure is handed to native code.
    /// </summary>
    public struct _CERT_SYSTEM_STORE_INFO
    {
        public UInt32 cbSize;
    }
    /// <summary>
    /// The two halves form one 64-bit count of 100-nanosecond intervals since 1601 UTC:
    /// ((ulong)dwHighDateTime &lt;&lt; 32) | dwLowDateTime. For example, high 1 and low 0 give
    /// 4294967296 intervals, about 429.5 seconds.
    /// </summary>
    public struct _FILETIME
    {
        public UInt32 dwLowDateTime;
        public UInt32 dwHighDateTime;
    }
    public struct _GUID
    {
        public UInt32 Data1;
        public UInt16 Data2;
        public UInt16 Data3;
        public byte[] Data4;
    }
}
