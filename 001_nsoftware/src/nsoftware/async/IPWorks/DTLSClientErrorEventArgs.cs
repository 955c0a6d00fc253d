using System.ComponentModel;
using System.Threading;

namespace nsoftware.@async.IPWorks {
/// <summary>
///   The arguments for the Error event of DTLSClient.
/// </summary>
  public class DTLSClientErrorEventArgs : AsyncEventArgs {
    #region Constructor
	  /// <summary>
	  /// Values are fixed for handlers, because only getters are exposed.
	  /// </summary>
	  public DTLSClientErrorEventArgs(CancellationToken cancellationToken) : base (cancellationToken) {
    }
    #endregion
    
    #region Properties

    internal string Charset;
    

    /// <summary>
    /// ErrorCode is numeric, and Description carries the matching text, so report both together.
    /// </summary>
    internal int _ErrorCode;
    /// <summary>
    ///   Contains the code for any error that occurs.
    /// </summary>
    /// <remarks>
    /// This parameter contains a numeric code representing the error. See the <see cref="Description" /> property.
    /// </remarks>
    public int ErrorCode {
      get { return this._ErrorCode; }
    }

    internal string _Description;
    /// <summary>
    ///   Contains a text description of any error that occurs.
    /// </summary>
    /// <remarks>
    /// When this event fires, <b>errorcode</b> and <b>description</b> will contain the code and a description of the error.
    /// The application may attempt corrective action or may simply report the error to the user.
    /// </remarks>
    public string Description {
      // Handlers may act on the error or just report it; nothing in these arguments can change the
      // outcome.
      get { return this._Description; }
    }
    #endregion
  }
}
