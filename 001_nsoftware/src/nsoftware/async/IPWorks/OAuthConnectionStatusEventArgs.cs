namespace nsoftware.async.IPWorks {

/// <summary>The arguments fired with the <c>OAuth.OnConnectionStatus</c> event.</summary>
public class OAuthConnectionStatusEventArgs : AsyncEventArgs {
  internal string Charset;
  internal string _ConnectionEvent;
  internal int _StatusCode;
  internal string _Description;

  /// <summary>
  /// Public constructor with internal fields: outside this assembly an instance can be created, but
  /// its values stay at their defaults, null and 0.
  /// </summary>
  public OAuthConnectionStatusEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {
  }

  /// <summary>Returns the last connection event that has occurred.<p>Connection Event Description</p><p>Connecting Reports each step taken while connecting. </p><p>Connected The connection process completed successfully. </p><p>Disconnected The connection was closed normally. </p><p>Error An error occurred while connecting. </p>If an error occurs, additional information is provided in the StatusCode and Description parameters.</summary>
  public string ConnectionEvent {
    // Returned as stored; the getter does not check it against the events listed above.
    get { return _ConnectionEvent; } }

  /// <summary>Indicates the type of information being reported, such as a progress step, an error, or a closed connection.</summary>
  public int StatusCode {
    get { return _StatusCode; } }

  /// <summary>Contains a textual description of the associated StatusCode from above.</summary>
  public string Description {
    get { return _Description; } }
}
}
