using System;

namespace nsoftware.SecureBlackbox {
  /// <summary>
  /// Miscellaneous notifications about the key/keyring processing.
  /// </summary>
  public class PGPKeyManagerNotificationEventArgs : EventArgs {
    /// <summary>
    /// Internal encoding of the string values passed with this event.
    /// </summary>
    internal String Charset;
    
    /// <summary>
    /// The source message ID.
    /// </summary>
    public String EventID { get { return _EventID; } }
    /// <summary>
    /// Notification values are read-only; EventParam is interpreted according to EventID.
    /// </summary>
    internal String _EventID;
    
    /// <summary>
    /// The parameter for the notification.
    /// </summary>
    public String EventParam { get { return _EventParam; } }
    internal String _EventParam;
    
  }
}
