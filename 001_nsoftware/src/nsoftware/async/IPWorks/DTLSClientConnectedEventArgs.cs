using System.ComponentModel;
using System.Threading;

namespace nsoftware.@async.IPWorks {
/// <summary>
///   The arguments for the Connected event of DTLSClient.
/// </summary>
  public class DTLSClientConnectedEventArgs : AsyncEventArgs {
    #region Constructor
	  /// <summary>
	  /// Handlers can only read these arguments: the backing fields are internal and every property
	  /// has only a getter.
	  /// </summary>
	  public DTLSClientConnectedEventArgs(CancellationToken cancellationToken) : base (cancellationToken) {
    }
    #endregion
    
    #region Properties

    internal string Charset;
    

    /// <summary>
    /// Address and Port are passed through as given; this class neither resolves nor validates
    /// them.
    /// </summary>
    internal string _Address;
    /// <summary>
    ///   The IP Address of the remote host.
    /// </summary>
    /// <remarks>
    /// This contains the IP address of the remote host.
    /// </remarks>
    public string Address {
      get { return this._Address; }
    }

    internal int _Port;
    /// <summary>
    ///   The port on the remote host.
    /// </summary>
    /// <remarks>
    /// This contains the port on the remote host.
    /// </remarks>
    public int Port {
      get { return this._Port; }
    }

    /// <summary>
    /// Read StatusCode together with Description, which holds the text for this same code.
    /// </summary>
    internal int _StatusCode;
    /// <summary>
    ///   The status code returned in the connection response.
    /// </summary>
    /// <remarks>
    /// This parameter contains the status code returned by the remote host.
    /// </remarks>
    public int StatusCode {
      get { return this._StatusCode; }
    }

    internal string _Description;
    /// <summary>
    ///   A text description of the status code returned by the remote host.
    /// </summary>
    /// <remarks>
    /// This parameter contains a text description of the StatusCode return
    /// value.
    /// </remarks>
    public string Description {
      get { return this._Description; }
    }

    #endregion
  }
}
