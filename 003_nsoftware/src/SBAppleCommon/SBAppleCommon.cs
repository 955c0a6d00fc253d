/*
 * Mirrors native string-encoding and security-item constants as C# enums with fixed numbers, and
 * declares sequentially laid out structs whose fields line up with native records, so values and
 * blocks of memory can cross the interop boundary unchanged. None of the code holds logic: callers
 * cast between these enums and raw integers and fill the structs with pointers they allocate and
 * release themselves. Each member carries an explicit number, so reordering members is harmless,
 * but changing a number alters what every native call using it receives.
 */
namespace SBAppleCommon
{
	using System;
	using System.Runtime.InteropServices;

	using SBStrUtils;
	using SBCustomCertStorage;
	using SBPKCS8;
	using SBUtils;
	using SBPEM;
	using SBRDN;
	using SBX509;
	using SBConstants;
	using SBTypes;
	using SBRandom;
	
	/// <summary>
	/// The numbers go straight to native code and must stay exactly as written; a number with no
	/// named member still casts into this type but prints as a bare number.
	/// </summary>
	public enum SB_CFStringEncoding
	{
		SB_kCFStringEncodingMacRoman = 0,
		SB_kCFStringEncodingWindowsLatin1 = 0x0500,
		SB_kCFStringEncodingISOLatin1 = 0x0201,
		SB_kCFStringEncodingNextStepLatin = 0x0B01,
		SB_kCFStringEncodingASCII = 0x0600,				
        /// <summary>
        /// Unicode and UTF16 share the value 0x100, so turning that number back into a name cannot
        /// tell them apart and Enum.ToString may return either one.
        /// </summary>
        SB_kCFStringEncodingUnicode = 0x100,
    	SB_kCFStringEncodingUTF8 = 0x8000100,
		SB_kCFStringEncodingNonLossyASCII = 0xBFF,
		SB_kCFStringEncodingUTF16 = 0x0100,
		SB_kCFStringEncodingUTF16BE = 0x10000100,
		SB_kCFStringEncodingUTF16LE = 0x14000100,
		SB_kCFStringEncodingUTF32 = 0x0c000100,
		SB_kCFStringEncodingUTF32BE = 0x18000100,
		SB_kCFStringEncodingUTF32LE = 0x1c000100,
	}

	public enum SB_SecExternalFormat
	{
		SB_kSecFormatUnknown = 0,
		SB_kSecFormatOpenSSL = 1,
		SB_kSecFormatSSH = 2,
		SB_kSecFormatBSAFE = 3,
		SB_kSecFormatRawKey = 4,
		SB_kSecFormatWrappedPKCS8 = 5,
		SB_kSecFormatWrappedOpenSSL = 6,
		SB_kSecFormatWrappedSSH = 7,
		SB_kSecFormatWrappedLSH = 8,
		SB_kSecFormatX509Cert = 9,
		SB_kSecFormatPEMSequence = 10,
		SB_kSecFormatPKCS7 = 11,
		SB_kSecFormatPKCS12 = 12,
		SB_kSecFormatNetscapeCertSequence = 13,
		SB_kSecFormatSSHv2 = 14,
	}

	public enum SB_SecExternalItemType
	{
		SB_kSecItemTypeUnknown = 0,
		SB_kSecItemTypePrivateKey = 1,
		SB_kSecItemTypePublicKey = 2,
		SB_kSecItemTypeSessionKey = 3,
		SB_kSecItemTypeCertificate = 4,
		SB_kSecItemTypeAggregate = 5,
	}


	public enum SB_SecItemAttr
	{
		SB_kSecCreationDateItemAttr = 0x63646174, /* 'cdat' */
		SB_kSecModDateItemAttr = 0x6D646174, /* 'mdat' */
		SB_kSecDescriptionItemAttr = 0x64657363, /* 'desc' */
		SB_kSecCommentItemAttr = 0x69636D74, /* 'icmt' */
		SB_kSecCreatorItemAttr = 0x63727472, /* 'crtr' */
		SB_kSecTypeItemAttr = 0x74797065, /* 'type' */
		SB_kSecScriptCodeItemAttr = 0x73637270, /* 'scrp' */
		SB_kSecLabelItemAttr = 0x6C61626C, /* 'labl' */
		SB_kSecInvisibleItemAttr = 0x696E7669, /* 'invi' */
		SB_kSecNegativeItemAttr = 0x6E656761, /* 'nega' */
		SB_kSecCustomIconItemAttr = 0x63757369, /* 'cusi' */
		SB_kSecAccountItemAttr = 0x61636374, /* 'acct' */
		SB_kSecServiceItemAttr = 0x73766365, /* 'svce' */
		SB_kSecGenericItemAttr = 0x67656E61, /* 'gena' */
		SB_kSecSecurityDomainItemAttr = 0x73646D6E, /* 'sdmn' */
		SB_kSecServerItemAttr = 0x73727672, /* 'srvr' */
		SB_kSecAuthenticationTypeItemAttr = 0x61747970, /* 'atyp' */
		SB_kSecPortItemAttr = 0x706F7274, /* 'port' */
		SB_kSecPathItemAttr = 0x70617468, /* 'path' */
		SB_kSecVolumeItemAttr = 0x766C6D65, /* 'vlme' */
		SB_kSecAddressItemAttr = 0x61646472, /* 'addr' */
		SB_kSecSignatureItemAttr = 0x73736967, /* 'ssig' */
		SB_kSecProtocolItemAttr = 0x7074636C, /* 'ptcl' */
		SB_kSecCertificateType = 0x63747970, /* 'ctyp' */
		SB_kSecCertificateEncoding = 0x63656E63, /* 'cenc' */
		SB_kSecCrlType = 0x63727470, /* 'crtp' */
		SB_kSecCrlEncoding = 0x63726E63, /* 'crnc' */
		SB_kSecAlias = 0x616C6973 /* 'alis' */
	}

	public enum SB_SecItemClass
	{
		SB_kSecPublicKeyItemClass = 0x0000000f, /* 15 */
		SB_kSecPrivateKeyItemClass = 0x00000010, /* 16 */
		SB_kSecSymmetricKeyItemClass = 0x00000011, /* 17 */
		SB_kSecInternetPasswordItemClass = 0x696E6574, /* 'inet' */
		SB_kSecGenericPasswordItemClass = 0x67656E70, /* 'genp' */
		/// <summary>
		/// The constant exceeds Int32.MaxValue, so unchecked reinterprets its bits as a negative
		/// int: 0x80001000 becomes -2147479552, with the same bit pattern the native side reads.
		/// </summary>
		SB_kSecCertificateItemClass = unchecked((int)0x80001000)  /* 0x80001000 */
	}
	
	public enum SB_SecItemImportExportFlags
	{
		SB_kSecItemPemArmour = 0x00000001
	}

	/// <summary>
	/// Sequential layout keeps declaration order when marshalling: two 4-byte fields come first,
	/// then six pointer-sized ones, so in a 64-bit process the pointers start at offset 8 with no
	/// padding.
	/// </summary>
	[StructLayoutAttribute(LayoutKind.Sequential)]
	public struct SB_SecItemImportExportKeyParameters
	{
	    public UInt32 version;
	    public UInt32 flags;
	    /// <summary>
	    /// These fields are raw IntPtr values, so the marshaller neither allocates nor frees what
	    /// they point to, and the code that fills them owns that memory.
	    /// </summary>
	    public System.IntPtr passphrase;
	    public System.IntPtr alertTitle;
	    public System.IntPtr alertPrompt;
	    public System.IntPtr accessRef;
	    public System.IntPtr keyUsage;
	    public System.IntPtr keyAttrs;
	}


	/// <summary>
	/// The values are distinct powers of two, so they can be combined with bitwise OR into a single
	/// mask.
	/// </summary>
	public enum SB_SecKeyImportExportFlags
	{
	    SB_kSecKeyImportOnlyOne = 0x00000001,
	    SB_kSecKeySecurePassphrase = 0x00000002,
	    SB_kSecKeyNoAccessControl = 0x00000004
	}

	public enum SB_SecKeyOperationType
	{
	    kSecKeyOperationTypeSign = 0,
	    kSecKeyOperationTypeVerify = 1,
	    kSecKeyOperationTypeEncrypt = 2,
	    kSecKeyOperationTypeDecrypt = 3,
	    kSecKeyOperationTypeKeyExchange = 4
	}

	/// <summary>
	/// tag is an int-sized enum, so the record is laid out as a 4-byte tag, a 4-byte length and a
	/// pointer.
	/// </summary>
	[StructLayoutAttribute(LayoutKind.Sequential)]
	public struct SB_SecKeychainAttribute
	{
		public SB_SecItemAttr tag;
		public UInt32 length;
        public IntPtr data;
	}


	[StructLayoutAttribute(LayoutKind.Sequential)]
	public struct SB_SecKeychainAttributeList
	{
        public UInt32 count;
        public IntPtr attrs;
	}
	
    /// <summary>
    /// A native integer with no matching member, such as 2, still casts into this type but matches
    /// no name.
    /// </summary>
    public enum SB_SecTrustResultType
    {
       SB_kSecTrustResultInvalid = 0,
       SB_kSecTrustResultProceed = 1,
       SB_kSecTrustResultDeny = 3,
       SB_kSecTrustResultUnspecified = 4,
       SB_kSecTrustResultRecoverableTrustFailure = 5,
       SB_kSecTrustResultFatalTrustFailure = 6,
       SB_kSecTrustResultOtherError = 7
    }
    
    public enum SB_SecTrustSettingsDomain 
	{
	    SB_kSecTrustSettingsDomainUser = 0,
	    SB_kSecTrustSettingsDomainAdmin = 1,
	    SB_kSecTrustSettingsDomainSystem = 2
	}
}
