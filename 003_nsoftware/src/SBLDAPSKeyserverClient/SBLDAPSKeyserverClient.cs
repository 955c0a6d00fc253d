/*
 * Enumerates keyserver attributes and search request kinds, both counted from zero.
 */
using SBASN1Tree;
using SBLDAPSKeyserverClient;
using SBUtils;

namespace SBLDAPSKeyserverClient
{
    /// <summary>
    /// There are twelve attributes, from lkaCertID = 0 to lkaKeyExpireTime = 11, and lkaSubKeyID32
    /// = 9 directly follows lkaSubKeyID = 8.
    /// </summary>
    public enum TSBLDAPSKeyserverAttribute : int
    {
        lkaCertID,
        lkaDisabled,
        lkaKeyID,
        lkaKeyType,
        lkaUserID,
        lkaKeyCreateTime,
        lkaSignerID,
        lkaRevoked,
        lkaSubKeyID,
        lkaSubKeyID32,
        lkaKeySize,
        lkaKeyExpireTime,
    }

    
    public enum TSBSearchRequestType : int
    {
        srtEmail,
        srtShortID,
        srtLongID,
    }

}
