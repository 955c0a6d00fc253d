namespace nsoftware.async.IPWorks {

/// <summary>The arguments fired with the <c>OAuth.OnDisconnected</c> event.</summary>
public class OAuthDisconnectedEventArgs : AsyncEventArgs {
  internal string Charset;
  internal int _StatusCode;
  internal string _Description;

  /// <summary>
  /// The constructor is public but the fields are internal, so an instance built outside this
  /// assembly keeps null and 0.
  /// </summary>
  public OAuthDisconnectedEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {
  }

  /// <summary>Indicates a numeric code corresponding to the transition state of the connection.<p>Connection State Value Description</p><p>0 Connection closed. </p><p>1 Looking up host. </p><p>2 Connecting to host. </p><p>3 Connected to host. </p><p>4 Secure connection initiated. </p><p>5 Secure connection completed successfully. </p><p>If there is a warning or error, the StatusCode will be set accordingly and sent with the Description parameter in the OnConnectionStatus event.</p></summary>
  public int StatusCode {
    // Returned as stored; values outside 0 to 5 are not rejected.
    get { return _StatusCode; } }

  /// <summary>Contains the description of the associated StatusCode from above.</summary>
  public string Description {
    get { return _Description; } }
}
}
