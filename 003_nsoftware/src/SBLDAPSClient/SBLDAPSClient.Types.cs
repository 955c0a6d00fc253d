/*
 * Declares the LDAP client's authentication, search-filter comparison and logical-operator enums.
 * It also declares a hook that receives the search message and the ASN.1 filter tag.
 */
using SBASN1Tree;
using SBLDAPSClient;
using SBLDAPSCore;
using SBMath;
using SBStringList;
using SBUtils;
using SBX509;

namespace SBLDAPSClient
{
    public enum TSBLDAPAuthenticationType : int
    {
        autSimple,
        autSASL,
    }

    public delegate void TSBLDAPCustomSearchFilterEvent(object Sender, SBLDAPSCore.TElLDAPSearchMessage Msg, TElASN1ConstrainedTag FilterTag);

    /// <summary>
    /// There are eight comparisons, from leEqual = 0 to leApproximately = 7, and
    /// default(TSBLDAPSEquality) is leEqual.
    /// </summary>
    public enum TSBLDAPSEquality : int
    {
        leEqual,
        leNotEqual,
        leAny,
        leContains,
        leDoesNotContain,
        leLessOrEqual,
        leGreaterOrEqual,
        leApproximately,
    }

    
    public enum TSBLDAPSLogicalOperator : int
    {
        loAnd,
        loOr,
    }

}
