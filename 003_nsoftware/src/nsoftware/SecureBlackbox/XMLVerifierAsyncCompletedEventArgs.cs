namespace nsoftware.SecureBlackbox {
  using System;

  /// The event arguments class of the AsyncCompleted event.
  public class XMLVerifierAsyncCompletedEventArgs : EventArgs {
    /// <summary>
    /// Error details for the finished async operation; both values are read-only to handlers.
    /// </summary>
    internal int _ErrorCode;
    public int ErrorCode{
      get { return _ErrorCode; }
    }
   
    internal string _Description;
    public string Description{
      get { return _Description; }
    }

    public XMLVerifierAsyncCompletedEventArgs() {}
  }
}
