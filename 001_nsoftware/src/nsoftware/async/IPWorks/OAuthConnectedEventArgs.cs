namespace nsoftware.async.IPWorks {

/// <summary>The arguments fired with the <c>OAuth.OnConnected</c> event.</summary>
public class OAuthConnectedEventArgs : AsyncEventArgs {
  /// <summary>
  /// Written only by the code that raises the event; handlers read them through the read-only
  /// properties below.
  /// </summary>
  internal string Charset;
  internal int _StatusCode;
  internal string _Description;

  /// <summary>
  /// The constructor is public, unlike the NetCode event args, but the fields stay internal, so
  /// code outside this assembly can create an instance yet not fill it.
  /// </summary>
  public OAuthConnectedEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {
  }

  /// <summary>Indicates a numeric code corresponding to the transition state of the connection.<p>Connection State Value Description</p><p>0 Connection closed. </p><p>1 Looking up host. </p><p>2 Connecting to host. </p><p>3 Connected to host. </p><p>4 Secure connection initiated. </p><p>5 Secure connection completed successfully. </p><p>If there is a warning or error, the StatusCode will be set accordingly and sent with the Description parameter in the OnConnectionStatus event.</p></summary>
  public int StatusCode {
    get { return _StatusCode; } }

  /// <summary>Contains the description of the associated StatusCode from above.</summary>
  public string Description {
    get { return _Description; } }
}
}
