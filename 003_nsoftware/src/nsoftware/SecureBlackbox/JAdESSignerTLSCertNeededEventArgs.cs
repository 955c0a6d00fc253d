/*
 * Passes a host and a CANames string to handlers; both are read-only, and the class has no
 * settable property.
 */
namespace nsoftware.SecureBlackbox
{
using System;

public class JAdESSignerTLSCertNeededEventArgs: EventArgs
{
  internal string Charset;
  
  internal String _Host; // readonly
  internal String _CANames; // readonly
  public String Host
  {
    get { return _Host; }
  }
  public String CANames
  {
    get { return _CANames; }
  }

  public JAdESSignerTLSCertNeededEventArgs()
  {
  }

}
}
