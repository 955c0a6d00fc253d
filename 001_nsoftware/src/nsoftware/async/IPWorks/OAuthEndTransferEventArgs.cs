namespace nsoftware.async.IPWorks {

/// <summary>The arguments fired with the <c>OAuth.OnEndTransfer</c> event.</summary>
public class OAuthEndTransferEventArgs : AsyncEventArgs {
  internal string Charset;
  internal int _Direction;

  public OAuthEndTransferEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {
  }

  /// <summary>Indicates the direction of the data transfer.<p>Value Description</p><p>0 Transfer In (download). The data is being downloaded from the server. </p><p>1 Transfer Out (upload). The data is being uploaded to the server.</p></summary>
  public int Direction {
    // Returned unchecked; only 0 and 1 are documented.
    get { return _Direction; } }
}
}
