/*
 * How Telnet starts SSL: automatic, implicit or explicit, numbered zero to two.
 */
namespace nsoftware.@async.GardeLia {
  public enum TelnetSSLStartModes
  {
    sslAutomatic = 0,
    sslImplicit = 1,
    sslExplicit = 2,
  }

}
