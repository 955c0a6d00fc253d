/*
 * Shows the server host and IP to a handler, which answers through Accept, the only settable
 * property; Accept starts false after construction.
 */
namespace nsoftware.SecureBlackbox
{
using System;

public class JAdESSignerTLSCertValidateEventArgs: EventArgs
{
  internal string Charset;
  
  internal String _ServerHost; // readonly
  internal String _ServerIP; // readonly
  internal bool _Accept;
  public String ServerHost
  {
    get { return _ServerHost; }
  }
  public String ServerIP
  {
    get { return _ServerIP; }
  }
  public bool Accept
  {
    get { return _Accept; }
    set { _Accept = value; }
  }

  public JAdESSignerTLSCertValidateEventArgs()
  {
  }

}
}
