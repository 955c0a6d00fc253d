/*
 * Declares message-layer callbacks and three signing enums.
 */
using System.Collections;
using SBCRL;
using SBConstants;
using SBCustomCertStorage;
using SBEncoding;
using SBLists;
using SBMessages;
using SBPKCS7;
using SBStringList;
using SBUtils;
using SBX509;

namespace SBMessages
{
    public delegate void TSBCertIDsEvent(object Sender, SBLists.ArrayList CertIDs);
    /// <summary>
    /// DecryptedKey is ref, so the handler returns the key bytes through it.
    /// </summary>
    public delegate void TSBMessageDecryptorRemoteDecryptEvent(object Sender, SBPKCS7.TElPKCS7Recipient Recipient, SBX509.TElX509Certificate Certificate, ref byte[] DecryptedKey);

    public enum TSBMessageSignatureType : int
    {
        mstPublicKey,
        mstMAC,
    }

    
    public enum TSBMessageTimestamperTimestampType : int
    {
        mttRFC5544,
        mttCMS,
        mttTSPReply,
    }

    
    /// <summary>
    /// sotGeneric = 0 is the default, and the two async members follow as 1 and 2.
    /// </summary>
    public enum TSBSignOperationType : int
    {
        sotGeneric,
        sotAsyncPrepare,
        sotAsyncComplete,
    }

}
