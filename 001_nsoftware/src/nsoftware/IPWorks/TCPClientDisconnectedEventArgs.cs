namespace nsoftware.IPWorks {
  /// <summary>The event data for the Disconnected event.</summary>
  public class TCPClientDisconnectedEventArgs : System.EventArgs {
    internal string Charset;
    
    /// <summary>
    /// Both fields are filled internally and exposed through getters only, so handlers can read the
    /// disconnection details but never change them.
    /// </summary>
    internal int _StatusCode;

    /// <summary>The status code of the disconnection.</summary>
    /// <remarks>
    /// This parameter indicates the status of the disconnection event.
    /// </remarks>    	
    public int StatusCode {
		get {			return _StatusCode;		}
	}
    
    internal string _Description;

    /// <summary>A description of the disconnection.</summary>
    /// <remarks>
    /// This parameter is used to describe the disconnect event.
    /// </remarks>    	
    public string Description {
		get {			return _Description;		}
	}
  }

}
