/*
 * Carries only the read-only Host of a TLS shutdown to handlers.
 */
namespace nsoftware.SecureBlackbox
{
using System;

public class JAdESSignerTLSShutdownEventArgs: EventArgs
{
  internal string Charset;
  
  internal String _Host; // readonly
  public String Host
  {
    get { return _Host; }
  }

  public JAdESSignerTLSShutdownEventArgs()
  {
  }

}
}
