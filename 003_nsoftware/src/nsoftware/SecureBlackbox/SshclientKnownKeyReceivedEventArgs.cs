/*
 * Event data carrying a received key's algorithm, bit count and SHA-256 fingerprint. Handlers can
 * only read these; code inside the assembly fills the internal fields.
 */
using System;

namespace nsoftware.SecureBlackbox
{
  public class SshclientKnownKeyReceivedEventArgs: EventArgs
  {
  
    internal string Charset = null;

    internal string _Algorithm = null;
    /// <summary>
    /// Stays 0 until that internal code assigns it.
    /// </summary>
    internal int _Bits = 0;
    internal string _FingerprintSHA256 = null;
    public SshclientKnownKeyReceivedEventArgs() { }
    public string Algorithm {
      get { return _Algorithm; }
    }
    public int Bits {
      get { return _Bits; }
    }
    public string FingerprintSHA256 {
      get { return _FingerprintSHA256; }
    }
  }
}
