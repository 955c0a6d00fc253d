using System;

namespace nsoftware.SecureBlackbox
{
/// <summary>
/// Event data raised when a secure connection closes; it carries only the host.
/// </summary>
public class JAdESVerifierTLSShutdownEventArgs : EventArgs
{
  internal String Charset;
  internal String _Host;

  /// <summary>
  /// The name of the server that the client is connecting to.
  /// </summary>
  public String Host
  {
    get {
      return _Host;
    }
  }

}

}
