using System;

namespace nsoftware.SecureBlackbox {
/// <summary>
/// Result of a background operation, reported as a code plus its matching text.
/// </summary>
public class SOAPVerifierAsyncCompletedEventArgs : EventArgs {

  /// <summary>
  /// This is the error code produced by the async operation.
  /// </summary>
  internal int _ErrorCode;
  /// <summary>
  /// Both values are read-only to handlers.
  /// </summary>
  public int ErrorCode { get { return _ErrorCode; } }

  /// <summary>
  /// This is the descriptive message that corresponds to the ErrorCode produced by the async operation.
  /// </summary>
  internal string _Description;
  public string Description { get { return _Description; } }

  public SOAPVerifierAsyncCompletedEventArgs() {
  }
}

}
