/*
 * Groups a string, a DateTime, a byte array and an array of X509 certificates.
 */
namespace velsaNo {
  internal struct Jco {
    internal string f;
    internal System.DateTime J;
    internal byte[] p;
    internal SBX509.TElX509Certificate[] U;
  }
}
