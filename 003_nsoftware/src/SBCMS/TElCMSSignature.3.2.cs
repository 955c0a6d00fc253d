using SBSharedResource;
using SBStreams;
using SBStrUtils;
using SBUtils;
using SBConstants;
using SBTypes;
using SBASN1Tree;
using SBBufferUtils;
using SBCryptoProv;
using SBPKCS7;
using SBPKCS7Utils;
using SBCustomCertStorage;
using SBMessages;
using SBCMSUtils;
using SBRDN;
using SBOCSPClient;
using SBOCSPCommon;
using SBCRL;
using SBLists;
using SBPKICommon;
using SBTSPClient;
using SBASN1;
using SBHashFunction;
using SBPDFCore;
using SBPublicKeyCrypto;
using SBRandom;
using SBMIME;
using SBSHA2;
using SBX509;
using SBDateUtils;
using SBSHA;
using SBSymmetricCrypto;

namespace SBCMS
{
public partial class TElCMSSignature
{
} // TElCMSSignature
} // SBCMS
