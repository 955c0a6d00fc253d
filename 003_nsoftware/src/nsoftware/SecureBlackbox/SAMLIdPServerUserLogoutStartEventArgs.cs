namespace nsoftware.SecureBlackbox {
using System;

#region SAMLIdPServerUserLogoutStartEventArgs
/// <summary>
/// Raised before logout runs; of all its values, a handler can only change Action, and the
/// component reads it back after the handler returns.
/// </summary>
public class SAMLIdPServerUserLogoutStartEventArgs : EventArgs {

  internal String Charset; // For internal use only.

  internal long _ConnectionID; /// <summary>A unique ID for the connection.</summary>
  internal String _SessionID; /// <summary>The ID of the session being closed.</summary>
  internal String _SP; /// <summary>The identifier of the SP from whom this response is received.</summary>
  internal String _Username; /// <summary>The name of the local account, the user is logging out from.</summary>
  internal String _NameID; /// <summary>User's SAML name ID.</summary>
  internal String _SessionIndex; /// <summary>User's session index.</summary>
  /// <summary>
  /// True when the logout request came from another IdP rather than from this user's SP.
  /// </summary>
  internal bool _Secondary; /// <summary>Whether this logout request is received from another IdP.</summary>
  internal int _Action; /// <summary>Specifies the context in which the internal logout routine must be performed.</summary>

  public long ConnectionID { get {   
        return _ConnectionID; } }

  public String SessionID { get {   
        return _SessionID; } }

  public String SP { get {   
        return _SP; } }

  public String Username { get {   
        return _Username; } }

  public String NameID { get {   
        return _NameID; } }

  public String SessionIndex { get {   
        return _SessionIndex; } }

  public bool Secondary { get {   
        return _Secondary; } }

  
  /// <summary>
  /// The only settable member, so this is the handler's one way to steer how the internal logout
  /// routine is performed.
  /// </summary>
  public int Action { get {   
        return _Action;  }
    set {      _Action = value;    } }
}
#endregion
}
