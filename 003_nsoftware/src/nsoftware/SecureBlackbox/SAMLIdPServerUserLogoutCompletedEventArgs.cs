namespace nsoftware.SecureBlackbox {
using System;

#region SAMLIdPServerUserLogoutCompletedEventArgs
/// <summary>
/// Fields are internal and properties are read-only, so a handler can only read this data; the
/// component fills it in before raising the event.
/// </summary>
public class SAMLIdPServerUserLogoutCompletedEventArgs : EventArgs {

  internal String Charset; // For internal use only.

  internal long _ConnectionID; /// <summary>A unique ID for the connection.</summary>
  internal String _SessionID; /// <summary>The ID of the newly established session.</summary>
  internal String _SP; /// <summary>The identifier of the SP from whom this response is received.</summary>
  internal String _Username; /// <summary>The name of the local account, the user is logging out from.</summary>
  internal String _NameID; /// <summary>The user's name ID.</summary>
  internal String _SessionIndex; /// <summary>The user's session index.</summary>
  internal bool _Partial; /// <summary>Whether the IdP ended the user session completely, or the user remains logged in on other SPs.</summary>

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

  /// <summary>
  /// True means the user is still logged in on other SPs; false means the IdP ended the whole
  /// session.
  /// </summary>
  public bool Partial { get {   
        return _Partial; } }
}
#endregion
}
