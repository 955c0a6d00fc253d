/*
 * Gives handlers the read-only host of a TLS handshake and an Abort flag they may set, which
 * starts false.
 */
namespace nsoftware.SecureBlackbox
{
using System;

public class JAdESSignerTLSHandshakeEventArgs: EventArgs
{
  internal string Charset;
  
  internal String _Host; // readonly
  internal bool _Abort;
  public String Host
  {
    get { return _Host; }
  }
  public bool Abort
  {
    get { return _Abort; }
    set { _Abort = value; }
  }

  public JAdESSignerTLSHandshakeEventArgs()
  {
  }

}
}
