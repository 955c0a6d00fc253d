namespace nsoftware.SecureBlackbox {
  using System;

  /// <summary>
  /// Both properties are read-only, so handlers only observe the notification. The internal fields
  /// are filled in before the event is raised.
  /// </summary>
  public class DcauthNotificationEventArgs : EventArgs {
    #region Properties
    
    // <summary>
    /// <para>Notification event ID.</para>
    /// <para></para>
    /// <para>This string value specifies the name of the received event. It corresponds to the name of the Verbose command received from the server.</para>
    /// </summary>
    public string EventID {
      get {
        return _EventID;
      }
    }

    internal string _EventID = null;

    // <summary>
    /// <para>Notification body.</para>
    /// <para></para>
    /// <para>This string property specifies the body of the message passed by the server with the notification.</para>
    /// </summary>
    public string EventParam {
      get {
        return _EventParam;
      }
    }

    /// <summary>
    /// Stays null when nothing is assigned, so handlers should allow for a missing body.
    /// </summary>
    internal string _EventParam = null;

    
    internal string Charset = null;

    #endregion
  }
}
