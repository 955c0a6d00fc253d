/*
 * Carries a connection's identifier, status code and description as event data; each public
 * property only reads an internal field set from within this assembly.
 */
using System;
using System.ComponentModel;


namespace nsoftware.IPWorks {
public class TftpserverDisconnectedEventArgs : EventArgs {
  internal String Charset = null;
  
  
  internal String _ConnectionId = null;

  public string ConnectionId {
    get { return _ConnectionId; }
  }
  
  /// <summary>
  /// Stays 0, and the string fields stay null, until assembly code assigns them.
  /// </summary>
  internal int    _StatusCode = 0;

  public int StatusCode {
    get { return _StatusCode; }
  }
  
  internal String _Description = null;

  public string Description {
    get { return _Description; }
  }
  

#region Constructors

  public TftpserverDisconnectedEventArgs() {}
#endregion
}

}
