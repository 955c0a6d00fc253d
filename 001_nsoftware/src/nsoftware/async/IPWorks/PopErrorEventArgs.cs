/*
 * Error event data: an integer error code and a description, both settable only from inside this
 * assembly.
 */
using System;

namespace nsoftware.@async.IPWorks {
#region PopErrorEventArgs
public class PopErrorEventArgs : EventArgs {
  
  #region Properties
  internal int _ErrorCode = 0;
  public int ErrorCode {
    get { return _ErrorCode; }
  }
  internal string _Description = null;
  public string Description {
    get { return _Description; }
  }
  /// <summary>
  /// No public property exposes this to handlers.
  /// </summary>
  internal string Charset = null;
  #endregion

  #region Constructor
  public PopErrorEventArgs() {}
  #endregion

}
#endregion

}
