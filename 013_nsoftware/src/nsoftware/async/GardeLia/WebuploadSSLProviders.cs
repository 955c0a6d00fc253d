/*
 * SSL provider choices for web uploads, zero being the automatic default.
 */
namespace nsoftware.@async.GardeLia {
  public enum WebuploadSSLProviders
  {
    sslpAutomatic = 0,
    sslpPlatform = 1,
    sslpInternal = 2,
  }

}
