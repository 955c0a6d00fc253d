using System.Collections;
using SBCAdES;
using SBCRL;
using SBCertificateManagement;
using SBConstants;
using SBCustomCertStorage;
using SBCustomStreamsOverCalls;
using SBEncoding;
using SBHybridDecrypt;
using SBLists;
using SBMathUtils;
using SBMessages;
using SBOCSP;
using SBPKCS7;
using SBRCPTH;
using SBRndGen;
using SBStringList;
using SBUtils;
using SBUtils_10;
using SBX509;
using SBXMLBase;
using SBXMLDefs;
using SBXMLSec;

namespace SBMessages
{
    public delegate void TSBCertIDsEvent(object Sender, SBLists.ArrayList CertIDs);
    /// <summary>
    /// A handler decrypts the content key outside the library and returns it through DecryptedKey.
    /// </summary>
    public delegate void TSBMessageDecryptorRemoteDecryptEvent(object Sender, SBPKCS7.TElPKCS7Recipient Recipient, SBX509.TElX509Certificate Certificate, ref byte[] DecryptedKey);

    public enum TSBMessageSignatureType : int
    {
        mstPublicKey,
        mstMAC,
    }

    
    /// <summary>
    /// Chooses the form the timestamp takes in its output.
    /// </summary>
    public enum TSBMessageTimestamperTimestampType : int
    {
        mttRFC5544,
        mttCMS,
        mttTSPReply,
    }

    
    /// <summary>
    /// Asynchronous signing is split into a prepare step and a completion step.
    /// </summary>
    public enum TSBSignOperationType : int
    {
        sotGeneric,
        sotAsyncPrepare,
        sotAsyncComplete,
    }

}
