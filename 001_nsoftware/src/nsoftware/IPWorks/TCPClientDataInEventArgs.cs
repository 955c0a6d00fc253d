namespace nsoftware.IPWorks {
  /// <summary>The event data for the DataIn event.</summary>
  public class TCPClientDataInEventArgs : System.EventArgs {
    internal string Charset;
    
    internal byte[] _TextB;

    /// <summary>The line of text read from the socket.</summary>    	
    public byte[] TextB {
		get {			return _TextB;		}
	}
    
	/// <summary>The line of text read from the socket.</summary>    	
    public string Text {
		// Decoded from TextB with Charset on every read and never cached, so changing Charset
		// changes the returned string.
		get {			return Asn1Support.EncodingHelper.ToText(TextB, Charset);		}
	}
    
    internal bool eol;

    /// <summary>True if a complete line was received, false otherwise.</summary>
    /// <remarks>
    /// This parameter is used to signal whether a complete line was read from the socket.
    /// </remarks>    	
    public bool EOL {
		get {			return eol;		}
	}
  }

}
