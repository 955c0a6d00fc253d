using System;

namespace nsoftware.SecureBlackbox
{
/// <summary>
/// Event data raised when a server asks for a client certificate. Both members are read-only.
/// </summary>
public class JAdESVerifierTLSCertNeededEventArgs : EventArgs
{
  internal String Charset;
  internal String _Host;
  /// <summary>
  /// A single string rather than a list, so callers must split it themselves.
  /// </summary>
  internal String _CANames;

  /// <summary>
  /// The name of the host that the client is connecting to.
  /// </summary>
  public String Host
  {
    get {
      return _Host;
    }
  }

  /// <summary>
  /// List of the distinguished names of acceptable CAs.
  /// </summary>
  public String CANames
  {
    get {
      return _CANames;
    }
  }

}

}
