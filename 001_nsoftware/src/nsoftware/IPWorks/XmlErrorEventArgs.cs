/*
 * Event data pairing a numeric ErrorCode with a Description, both read-only to handlers and set
 * internally.
 */
namespace nsoftware.IPWorks {
using System;

public class XmlErrorEventArgs : EventArgs {

  internal string Charset = null;

  public int ErrorCode {
    get {
      return _ErrorCode;
    }
  }
  /// <summary>
  /// Stays 0 unless set internally.
  /// </summary>
  internal int _ErrorCode = 0;

  public string Description {
    get {
      return _Description;
    }
  }
  internal string _Description = null;


  public XmlErrorEventArgs() { }
}
}
