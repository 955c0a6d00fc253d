using System;
using SBDebug;
using SBConstants;
using SBUtils;
using SBASN1;
using SBASN1Tree;
using SBTypes;
using SBAES;
using SBBlowfish;
using SBCast128;
using SBDES;
using SBHMAC;
using SBDSA;
using SBSHA;
using SBMD5;
using SBMD2;
using SBMD4;
using SBDH;
using SBRC;
using SBRIPEMD;
using SBTiger;
using SBMath;
using SBPEM;
using SBSimpleNetUtils;
using SBX509;
using SBWinCrypt;
using SBStrUtils;
using SBStringList;
using SBX509Ext;
using SBBufferUtils;
using SBRSABlinding;
using SBPublicKeyCrypto;
using SBHashFunction;
using SBRandom;
using SBRDN;
using SBCMSCommon;
using SBCMSMessage;
using SBCMSEnvelopedData;
using SBCMSUtils;
using SBConstantDef;
using SBCryptoProvProgress;
using SBHTTP;
using SBHTTPClient;
using SBPluginManager;
using SBXMLCommon;
using SBXMLDefs;
using SBXMLParser;
using SBSymmetricCrypto;
using SBDSAConsts;
using SBNameSpaceManager;
using SBXMLEC;
using SBECMDomains;
using SBPublicKeyConsts;
using SBPublicKeyAlgorithms;
using SBXMLReferences;
using SBXMLTransforms;
using SBXMLTransformChain;
using SBXMLKeyInfo;
using SBXMLKeyInfoData;
using SBXMLSigAlgorithms;
using SBXMLSignatureOut;
using SBXMLSecurityOut;
using SBXMLDigSig;
using SBXMLEncryptedKey;
using SBXMLEnvMan;
using SBXMLDecryptionTemplate;
using SBXMLSecurityIn;
using SBCustomCertStorage;
using SBCustomCertStorageUtils;
using SBStringBuilder;
using SBHTTPSUtils;
using SBKeyStorage;
using SBPKCS11Defs;
using SBPKCS11;
using SBXMLDSigBase;
using SBEncStream;
using SBCAdES;
using SBCAdESTypes;
using SBPAdESTypes;
using SBPAdESCommon;
using SBPDFCore;
using SBCAdESCommon;
using SBCAdESUtils;
using SBLDAPUtils;
using SBLDAPClient;
using SBLDAPProto;
using SBAlgorithmConversion;
using SBCustomCrypto;
using SBPGPKey;
using SBPGPKeyCommon;
using SBPGPKeyUtils;
using SBOpenPGPKey;
using SBOpenPGPKeyCommon;
using SBOpenPGPKeyUtils;
using SBPGPKeyring;
using SBAESCM;
using SBOpenPGPKeysUtils;
using SBPGPMessage;
using SBPGPMessageUtils;
using SBCProvUtils;
using SBCryptoProvCert;
using SBCryptoProvCertStorage;
using SBCryptoProvCMP;
using SBCMPCommon;
using SBCMPUtils;
using SBCryptoProvCertRequest;
using SBCryptoProvCertValidator;
using SBCryptoProvCRL;
using SBCryptoProvHelpers;
using SBCryptoProvOCSPClient;
using SBCryptoProvPublicKey;
using SBCryptoProvPDF;
using SBReadLine;
using SBCryptoProvSMIMEUtils;
using SBCryptoProvVersion;
using SBAttrCert;
using SBCryptoProvZIPCertStorage;

namespace SBCryptoProv
{
/// <summary>
/// Error type for the crypto provider manager. Each constructor passes its arguments unchanged to
/// EElCryptoProviderError, so code that catches the base type also catches this one.
/// </summary>
public class EElCryptoProviderManagerError : SBCryptoProv.EElCryptoProviderError
{
    public EElCryptoProviderManagerError(string AMessage) : base(AMessage)
    {
    }
    
    /// <summary>
    /// The error code is passed along with the message.
    /// </summary>
    public EElCryptoProviderManagerError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
    {
    }
    
    /// <summary>
    /// ASupplErrorCode carries a second code next to AErrorCode.
    /// </summary>
    public EElCryptoProviderManagerError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
    {
    }
    
    /// <summary>
    /// InnerException keeps the exception that led to this error.
    /// </summary>
    public EElCryptoProviderManagerError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
    {
    }
    
    public EElCryptoProviderManagerError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
    {
    }
    
    /// <summary>
    /// These overloads take a message format and fill it from Param1 onwards. How it is formatted
    /// is left to the base class.
    /// </summary>
    public EElCryptoProviderManagerError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
    {
    }
    
    public EElCryptoProviderManagerError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
    {
    }
    
    public EElCryptoProviderManagerError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }
    
    public EElCryptoProviderManagerError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }
    
    public EElCryptoProviderManagerError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }
    
    public EElCryptoProviderManagerError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }
    
    public EElCryptoProviderManagerError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
    {
    }
    
    public EElCryptoProviderManagerError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
    {
    }
    
    public EElCryptoProviderManagerError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
    {
    }
    
    public EElCryptoProviderManagerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
    {
    }
    
    public EElCryptoProviderManagerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
    {
    }
    
    public EElCryptoProviderManagerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }
    
    public EElCryptoProviderManagerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }
    
    public EElCryptoProviderManagerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }
    
}
public class Unit : __Global
{
    public Unit()
    {
    }
}
/// <summary>
/// Base error type for crypto provider failures. It derives from ESecureBlackboxError, and every
/// overload forwards its arguments unchanged.
/// </summary>
public class EElCryptoProviderError : SBBaseClasses.ESecureBlackboxError
{
    public EElCryptoProviderError(string AMessage) : base(AMessage)
    {
    }
    
    public EElCryptoProviderError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
    {
    }
    
    public EElCryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
    {
    }
    
    public EElCryptoProviderError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
    {
    }
    
    /// <summary>
    /// AInsertErrorCodeToMessage is forwarded as-is; what it does to the text is decided by the
    /// base class.
    /// </summary>
    public EElCryptoProviderError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
    {
    }
    
    public EElCryptoProviderError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
    {
    }
    
    public EElCryptoProviderError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
    {
    }
    
    public EElCryptoProviderError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }
    
    public EElCryptoProviderError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }
    
    public EElCryptoProviderError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }
    
    public EElCryptoProviderError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }
    
    public EElCryptoProviderError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
    {
    }
    
    public EElCryptoProviderError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
    {
    }
    
    public EElCryptoProviderError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
    {
    }
    
    /// <summary>
    /// Overloads with ASupplErrorCode combine the second code with a formatted message.
    /// </summary>
    public EElCryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
    {
    }
    
    public EElCryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
    {
    }
    
    public EElCryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }
    
    public EElCryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }
    
    public EElCryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }
    
}
}
