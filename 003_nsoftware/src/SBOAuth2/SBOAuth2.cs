/*
 * Enumerates OAuth 2.0 grant flows, including three OpenID Connect hybrid variants, and PKCE
 * modes, where pkceNone = 0 is the default.
 */
using SBOAuth2;
using SBJSON;
using SBSHA;
using SBStringList;
using SBUtils;

namespace SBOAuth2
{
    public enum TSBOAuth2GrantType : int
    {
        oauthAuthorizationCode,
        oauthImplicit,
        oauthResourceOwnerPassword,
        oauthClientCredentials,
        oidcHybridToken,
        oidcHybridIdToken,
        oidcHybridAll,
    }

    
    public enum TSBOAuth2PKCEMode : int
    {
        pkceNone,
        pkcePlain,
        pkceS256,
    }

}
