namespace Secure.Auth.Suite.Mobile.Models
{
    /// <summary>
    /// This is how the user proves identity. UNKNOWN is the default 0.
    /// </summary>
    public enum AuthType   
    {
        UNKNOWN,
        SCA,  // Smartcard authentication
        UPA,  // Username + Password
        OIDC, // OIDC - Auth token
        GSUITE, // GSUITE - Auth Token
        AAD // Azure Active Directory - Auth Token
    }
}
