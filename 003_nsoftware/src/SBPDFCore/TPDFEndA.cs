#if HAS_INLINE
using System.Runtime.CompilerServices;
#endif
using System.Net.NetworkInformation;
using System.Net.Sockets;
using SBConstants;
using SBTypes;
using SBArrayUtils;
using SBBinaryTreesCLR;
using SBBufferUtils;
using SBCharMaps;
using SBClientServer;
using SBCRLCommon;
using SBDateTime;
using SBDistinguishedNames;
using SBEncoding;
using SBHashTable;
using SBHTTP;
using SBHTTPSConnection;
using SBLDAP;
using SBLDAPUtils;
using SBOCSP;
using Pdf;
using SBPDFConst;
using SBPDFImages;
using SBPDFUtils;
using SBPEMKeyStorage;
using SBPSTKeyStorage;
using SBPublicKeyCrypto;
using SBRandom;
using SBReedSolomon;
using SBSocket;
using SBX509Extensions;
using SBRegExp;
using SBRegExpCPP;
using SBRSA;
using SBRSAPublicKeyCrypto;
using SBStrUtils;
using SBStringList;
using SBTSPClient;
using SBUtils;
using SBZLibDecompressor;
using SBDeflate;
using SBZLibCommon;
using SBLZWCommon;
using SBLZWCompressor;
using SBPDFCore;
using SBPDFEncryptor;
using SBPDFDecryptor;
using SBPDFAnnotations;
using SBPDFAttributes;
using SBMIME;
using SBX509;
using SBASN1;
using SBASN1Tree;
using SBCustomCertStorage;
using SBLogger;
using SBMessages;
using SBMessagesCLR;
using SBMHTML;
using SBPKCS11;
using SBPKCS11Templates;
using SBPKCS10;
using SBPKCS12;
using SBSMIMEMessaging;

namespace SBPDFCore
{
	public class TPDFEndA : TElPDFObject {
		public TPDFEndA(TElPDFFile Owner) : base(Owner) {
		}
	}
} // SBPDFCore
