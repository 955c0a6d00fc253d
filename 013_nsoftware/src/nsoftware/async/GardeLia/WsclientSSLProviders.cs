/*
 * SSL provider choices for Wsclient, zero being the automatic default.
 */
namespace nsoftware.@async.GardeLia {
  public enum WsclientSSLProviders
  {
    sslpAutomatic = 0,
    sslpPlatform = 1,
    sslpInternal = 2,
  }

}
