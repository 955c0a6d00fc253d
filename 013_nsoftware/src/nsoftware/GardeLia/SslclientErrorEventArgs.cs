/*
 * Carries an error code and its text description to handlers of the SSL client's error event;
 * handlers can only read both values.
 */
using System;
namespace nsoftware.GardeLia {
  public class SslclientErrorEventArgs : EventArgs {
    internal string Charset = null;
    public SslclientErrorEventArgs() {}

    /// <summary>The error code.</summary>
    public int ErrorCode { 
      get { return _ErrorCode; } 
    }
    internal int _ErrorCode = 0;

    /// <summary>A text description of the error.</summary>
    public string Description { 
      get { return _Description; } 
    }
    internal string _Description = null;

  }
}
