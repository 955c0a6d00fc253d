/*
 * Authentication schemes for web uploads, numbered the same as HttpAuthSchemes.
 */
namespace nsoftware.@async.GardeLia {
  public enum WebuploadAuthSchemes
  {
    authBasic = 0,
    authDigest = 1,
    authProprietary = 2,
    authNone = 3,
    authNtlm = 4,
    authNegotiate = 5,
    authOAuth = 6,
  }

}
