/*
 * Declares JPe, a public class that carries only the SecureBlackboxEnum attribute with the name
 * KMIPObjectType and an empty constructor.
 */
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using velsaNo;
using aN;
using velsaNo.SBX509Ext;
using velsaNo.SBSocket;
using velsaNo.SBAsn1;
using velsaNo.SBAttrCert;
using velsaNo.SBCustomCrypto;
using velsaNo.SBOCSP;
using velsaNo.SBOfficeSecurity;
using velsaNo.SBCRLCommon;
using velsaNo.SBTSP;
using velsaNo.SBSignedBlobCommon;
using velsaNo.SBZip;
using velsaNo.SBOffice;
using velsaNo.SBLDAPUtils;
using velsaNo.SBTNEFStream;
using velsaNo.SBTNEF;
using velsaNo.SBSharedResource;
using velsaNo.SBSymmetricCrypto;
using velsaNo.SBX509;
using velsaNo.SBHTTP;
using velsaNo.SBMSTSP;
using velsaNo.SBOfficeCrypto;
using velsaNo.SBPDFDSSUtils;
using velsaNo.SBPort;
using velsaNo.SBTLS;
using velsaNo.SBDNSClient;
using velsaNo.SBHTTPCli;
using velsaNo.SBLDAPClient;
using velsaNo.SBPDFDSSCommon;
using velsaNo.SBPDFWSign;
using velsaNo.SBSASLCommon;
using velsaNo.SBXAdES;
using velsaNo.SBXKBAdES;
using velsaNo.SBXMLEncUtils;
using velsaNo.SBXMLSignUtils;
using velsaNo.SBCustomCertStorage;
using velsaNo.SBXMLEvents;
using velsaNo.SBXMLKeyInfoUtils;
using velsaNo.SBRandom;
using velsaNo.SBAdES;
using velsaNo.SBCMS;
using velsaNo.SBHTTPProxyClient;
using velsaNo.SBPGP;
using velsaNo.SBPadESCommon;
using velsaNo.SBPublicKeyCrypto;
using velsaNo.SBASN1Tree;
using velsaNo.SBBlackbox;
using velsaNo.SBDefaultCryptoProvider;
using velsaNo.SBCertValidation;
using velsaNo.SBWebSocket;
using velsaNo.SBEncryption;
using velsaNo.SBUtils;
using velsaNo.SBPDFDSSReader;
using velsaNo.SBPDFSecurity;
using velsaNo.SBPDFWriter;
using velsaNo.SBPDFSignatureAwareApp;
using velsaNo.SBUtilityStreams;
using velsaNo.SBWebSocketUtils;
using System.Windows.Forms;
using System.Security.AccessControl;
using velsaNo.SBMime;
using System.Security.Permissions;

#pragma warning disable 219, 649, 1574

namespace velsaNo
{
    /// <summary>
    /// The type holds no data beyond this attribute string: no constants, fields or methods, and a
    /// public parameterless constructor that does nothing. JPr's ag_ property uses the same name,
    /// KMIPObjectType, in its SecureBlackboxProperty attribute, but it stores a plain int and no
    /// code refers to JPe as a type.
    /// </summary>
    [SecureBlackboxEnum("KMIPObjectType")]
    
    public class JPe    {

        //Constructors & destructors

        public
        JPe()
        {
        }
    }
}
