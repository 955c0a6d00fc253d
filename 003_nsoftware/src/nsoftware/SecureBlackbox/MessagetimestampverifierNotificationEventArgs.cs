/*
 * Event data carrying a notification's event ID and parameter, filled through internal fields and
 * exposed to handlers through read-only properties.
 */
namespace nsoftware.SecureBlackbox {

  public class MessagetimestampverifierNotificationEventArgs : System.EventArgs {
    internal string Charset = null;

    internal string _EventID = null;
    public string EventID { get { return _EventID; } }

    internal string _EventParam = null;
    public string EventParam { get { return _EventParam; } }

  } // class MessagetimestampverifierNotificationEventArgs

} // namespace nsoftware.SecureBlackbox
