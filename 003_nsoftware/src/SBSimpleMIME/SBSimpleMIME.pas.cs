using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices.ComTypes;
using System.Security.Cryptography;
using SBCustomCertStorage;
using SBConstants;
using SBUtils;
using SBArrayBuilder;
using SBMIME;
using SBX509;
using SBPKCS7;
using SBConverter;
using SBMessages;
using SBSPKINames;
using SBCRL;
using SBCRLCommon;
using SBCertValidation;
using SBUtilityTypes;
using SBHTTPConnector;
using SBOCSPCommon;
using SBOCSPClient;
using SBTrustedList;
using SBTrustedListValidator;
using SBPDF;
using SBMemoryCertStorage;
using SBTimestamp;
using SBTimestampValidator;
using SBPolicy;
using SBCMS;
using SBCAdES;
using SBAdESValidator;
using SBXMLSig;
using SBXAdES;
using SBXAdESValidator;
using SBStringUtils;
using SBVCard;
using SBSearch;
using SBCodec;
using SBDataCoding;
using SBSocket;
using SBPOP3;
using SBSMTP;
using SBProviderProxies;
using SBPublicKeyCrypto;
using SBPKCS10;
using System.Net.Sockets;
using SBSockets;
using SBKeyStorage;
using SBSimpleDNSClient;
using SBDNSCommon;
#if MSCRYPTO_ENCRYPTION
using System.Security.Cryptography.X509Certificates;
#endif
#if INTLBLACKBOX
using SBPGP;
using SBPGPSubpackets;
using SBPGPKeys;
using SBPGPKeyRing;
using SBLDAPProto;
using SBLDAP;
using SBHS;
#endif
#if SBS_DEFLATE
using SBZlib;
#endif
#if SBS_USEREGEX
#endif
using SBStringList;
using SBDateTime;
#if INTLBLACKBOX
using SBLDAPStorage;
#endif

namespace SBSimpleMIME
{
	public static class __Global
	{
	//const
		public const string SDomainKeysSigningFailed = "DomainKeys signing failed due to error %d";
		public const string SMessageAssemblyFailed = "Message could not be assembled due to error %d";
		public const string SMandatoryFieldEmpty = "Mandatory field %s is empty";
	//end
	}
} // namespace SBSimpleMIME
