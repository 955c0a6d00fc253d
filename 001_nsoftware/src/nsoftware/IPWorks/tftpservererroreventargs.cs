/*
 * Carries an error's numeric code and description as event data; the public properties only read
 * internal fields that code in this assembly sets.
 */
using System;
using System.ComponentModel;


namespace nsoftware.IPWorks {
public class TftpserverErrorEventArgs : EventArgs {
  internal String Charset = null;
  
  
  /// <summary>
  /// Reads as 0 until assembly code assigns it.
  /// </summary>
  internal int    _ErrorCode = 0;

  public int ErrorCode {
    get { return _ErrorCode; }
  }
  
  internal String _Description = null;

  public string Description {
    get { return _Description; }
  }
  

#region Constructors

  public TftpserverErrorEventArgs() {}
#endregion
}

}
