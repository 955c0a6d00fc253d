using System;

namespace nsoftware.async.IPWorksEncrypt {
  /// <summary>
  /// The input object given with the Error event  when an error occurs.
  /// </summary>
public class TwofishErrorEventArgs : System.EventArgs {

  /// <summary>
  /// Set internally and not exposed through a public member.
  /// </summary>
  internal string Charset = null;

  /// <summary>
  /// The error code associated with the error.
  /// </summary>
  public int ErrorCode {
    get {
      return _ErrorCode;
    }
  }
  /// <summary>
  /// Stays 0 until set internally, so 0 means no code was assigned.
  /// </summary>
  internal int _ErrorCode = 0;

  /// <summary>
  /// A description of the error.
  /// </summary>
  public string Description {
    get {
      return _Description;
    }
  }
  internal string _Description = null;

}
}
