/*
 * Event data carrying an error code and a description, filled through internal fields and exposed
 * to handlers through read-only properties.
 */
namespace nsoftware.SecureBlackbox {

  public class MessagetimestampverifierErrorEventArgs : System.EventArgs {
    internal string Charset = null;

    internal int _ErrorCode = 0;
    public int ErrorCode { get { return _ErrorCode; } }

    internal string _Description = null;
    public string Description { get { return _Description; } }

  } // class MessagetimestampverifierErrorEventArgs

} // namespace nsoftware.SecureBlackbox
