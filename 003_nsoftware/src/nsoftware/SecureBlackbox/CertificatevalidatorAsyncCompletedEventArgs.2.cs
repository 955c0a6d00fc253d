/*
 * Event data exposing a read-only error code and description, whose backing fields only code
 * inside this assembly can assign.
 */
namespace nsoftware.SecureBlackbox {
  using System;
  public class CertificatevalidatorAsyncCompletedEventArgs : EventArgs {
    internal int _ErrorCode;
    public int ErrorCode {
      get {
        return _ErrorCode;
      }
    }
    
    internal string _Description;
    public string Description {
      get {
        return _Description;
      }
    }
    
    /// <summary>
    /// Leaves ErrorCode at 0 and Description null until those internal fields are set.
    /// </summary>
    public CertificatevalidatorAsyncCompletedEventArgs() {
    }
    
  }
}
