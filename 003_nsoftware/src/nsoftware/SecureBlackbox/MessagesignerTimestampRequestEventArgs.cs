/*
 * Gives handlers the TSA and the timestamp request as read-only strings, plus two writable
 * members: TimestampResponse for a reply and the SuppressDefault flag.
 */
using System;

namespace nsoftware.SecureBlackbox {
public class MessagesignerTimestampRequestEventArgs : System.EventArgs {

  
  
  public string TSA { get { return _TSA; } }
  public string TimestampRequest { get { return _TimestampRequest; } }
  /// <summary>
  /// Null by default; a handler can assign a response string here.
  /// </summary>
  public string TimestampResponse { get { return _TimestampResponse; } set { _TimestampResponse = value; } }
  public bool SuppressDefault { get { return _SuppressDefault; } set { _SuppressDefault = value; } }
  internal string Charset = null;
  internal string _TSA = null;
  internal string _TimestampRequest = null;
  internal string _TimestampResponse = null;
  /// <summary>
  /// False until a handler sets SuppressDefault to true.
  /// </summary>
  internal bool _SuppressDefault = false;
  public MessagesignerTimestampRequestEventArgs() {}
}

}
