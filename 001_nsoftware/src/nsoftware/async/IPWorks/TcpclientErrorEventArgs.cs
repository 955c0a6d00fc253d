namespace nsoftware.@async.IPWorks {
    using System;

    /// <summary>The EventArgs class for Tcpclient.OnError. </summary>
    public class TcpclientErrorEventArgs : EventArgs {


  /// <summary>
  /// Charset is internal only; no public member of this class exposes it.
  /// </summary>
  internal string Charset = null;

    /// <summary>Error code returned by the component.</summary>
    public int ErrorCode {
      get {
        return _ErrorCode;
      }
    }
    /// <summary>
    /// Defaults to 0 and is read-only outside the assembly, so handlers cannot change it.
    /// </summary>
    internal int _ErrorCode = 0;

    /// <summary>Description of error encountered.</summary>
    public string Description {
      get {
        return _Description;
      }
    }
    /// <summary>
    /// Null until the component assigns the error text; handlers should allow for null.
    /// </summary>
    internal string _Description = null;

  /// <summary>
  /// Tcpclient.OnError event constructor. 
  /// </summary>
  public TcpclientErrorEventArgs() {
  }
 
 }
}
