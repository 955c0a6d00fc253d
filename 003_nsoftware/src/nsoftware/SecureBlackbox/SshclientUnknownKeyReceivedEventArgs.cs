/*
 * Carries the same key details as the known-key event data. It also has Action, the only property
 * a handler can set, so a handler can store its own value there.
 */
using System;

namespace nsoftware.SecureBlackbox
{
  public class SshclientUnknownKeyReceivedEventArgs: EventArgs
  {
  
    internal string Charset = null;

    internal string _Algorithm = null;
    internal int _Bits = 0;
    internal string _FingerprintSHA256 = null;
    /// <summary>
    /// Holds 0 unless a handler assigns Action.
    /// </summary>
    internal int _Action = 0;
    public SshclientUnknownKeyReceivedEventArgs() { }
    public string Algorithm {
      get { return _Algorithm; }
    }
    public int Bits {
      get { return _Bits; }
    }
    public string FingerprintSHA256 {
      get { return _FingerprintSHA256; }
    }
    public int Action {
      get { return _Action; }
      set { _Action = value; }
    }
  }
}
