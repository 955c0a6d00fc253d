namespace nsoftware.IPWorks {
  /// <summary>The event data for the SSLStatus event.</summary>
  public class TCPClientSSLStatusEventArgs : System.EventArgs {
    internal string Charset;
    
    /// <summary>
    /// Stored as a string already, so Charset plays no part in reading Message.
    /// </summary>
    internal string _Message;

    /// <summary>The status information passed by the SSL provider.</summary>
    /// <remarks>
    /// This value contains status information from the SSL provider in the form of a message.
    /// </remarks>    	
    public string Message {
		get {			return _Message;		}
	}
  }

}
