using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices.ComTypes;
using System.Security.Cryptography;
using SBCustomCertStorage;
using SBConstants;
using SBUtils;
using SBMIME;
using SBX509;
using SBPKCS7;
using SBMessages;
using SBCRL;
using SBOCSPCommon;
using SBOCSPClient;
using SBTrustedList;
using SBPDF;
using SBCMS;
using SBCAdES;
using SBXMLSig;
using SBVCard;
using SBSocket;
using SBPublicKeyCrypto;
using SBPKCS10;
using System.Net.Sockets;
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
