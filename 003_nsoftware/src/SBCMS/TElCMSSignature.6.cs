using SBArray;
using SBSharedResource;
using SBStreams;
using SBStrUtils;
using SBUtils;
using SBX509Asn;
using SBX509Utils;
using SBSMIMEStructures;
using SBConstants;
using SBTypes;
using SBASN1Tree;
using SBSUtils;
using SBBufferUtils;
using SBCryptoProv;
using SBPKCS7;
using SBWinCOMUtils;
using SBPKCS7Utils;
using SBCustomCertStorage;
using SBMessageDigest;
using SBMessages;
using SBCMSUtils;
using SBTimestampCommon;
using SBHTTPConnector;
using SBHTTPSResolver;
using SBLDAPResolver;
using SBMessageFilterConstants;
using SBRDN;
using SBOCSPClient;
using SBOCSPCommon;
using SBCRL;
using SBLists;
using SBPKICommon;
using SBTSPClient;
using SBASN1;
using SBHashFunction;
using SBConstantsEx;
using SBPDFCore;
using SBPublicKeyCrypto;
using SBSignedMessage;
using SBRandom;
using SBMIME;
using SBSHA2;
using SBMessageStatements;
using SBX509;
using SBDateUtils;
using SBSHA;
using SBBlockCipher;
using SBRijndael;
using SBSymmetricCrypto;

namespace SBCMS
{
public partial class TElCMSSignature
{
}
}
