/*
 * Holds an error code and description for handlers, exposed through read-only properties whose
 * backing fields can be assigned only from within the same assembly.
 */
using System;

namespace nsoftware.SecureBlackbox {
  /// <summary>
  ///   The event arguments class for SecureBlackboxImapClient's event ImapclientAsyncCompleted.
  /// </summary>
  public class ImapclientAsyncCompletedEventArgs : System.EventArgs {
    public ImapclientAsyncCompletedEventArgs() {}
      internal int _ErrorCode;
      public int ErrorCode {
        get {
          return _ErrorCode;
        }
      }
      /// <summary>
      /// Unset, this stays null.
      /// </summary>
      internal string _Description;
      public string Description {
        get {
          return _Description;
        }
      }
  }
}
