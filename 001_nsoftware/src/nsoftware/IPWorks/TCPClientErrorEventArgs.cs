namespace nsoftware.IPWorks {
  /// <summary>The event data for the Error event.</summary>
  public class TCPClientErrorEventArgs : System.EventArgs {
    internal string Charset;
    
    /// <summary>
    /// Filled internally and exposed read-only, so a handler cannot alter the error code or its
    /// description.
    /// </summary>
    internal int _ErrorCode;

    /// <summary>The error code associated with the error.</summary>
    /// <remarks>
    /// An error code indicating the cause of the error.
    /// </remarks>    	
    public int ErrorCode {
		get {			return _ErrorCode;		}
	}
    
    internal string _Description;

    /// <summary>A description of the error.</summary>
    /// <remarks>
    /// A description corresponding to the error code.
    /// </remarks>    	
    public string Description {
		get {			return _Description;		}
	}
  }

}
