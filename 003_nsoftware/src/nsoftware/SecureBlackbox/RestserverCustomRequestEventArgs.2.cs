/*
 * Gives handlers a custom request's connection ID, URI and HTTP method as read-only values; only
 * Handled can be set.
 */
namespace nsoftware.SecureBlackbox {

public class RestserverCustomRequestEventArgs : System.EventArgs {
  internal long _ConnectionID = 0;
  public long ConnectionID { get { return _ConnectionID; } }
  internal string _URI = null;
  public string URI { get { return _URI; } }
  internal string _HTTPMethod = null;
  public string HTTPMethod { get { return _HTTPMethod; } }
  internal bool _Handled = false;
  public bool Handled { get { return _Handled; } set { _Handled = value; } }
  /// <summary>
  /// Internal only, with no public property, so handlers cannot read it.
  /// </summary>
  internal string Charset = null;
}

}
