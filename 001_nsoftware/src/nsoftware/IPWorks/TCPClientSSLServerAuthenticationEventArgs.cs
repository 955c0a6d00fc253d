namespace nsoftware.IPWorks {
  /// <summary>The event data for the SSLServerAuthentication event.</summary>
  public class TCPClientSSLServerAuthenticationEventArgs : System.EventArgs {
    internal string Charset;
    
    internal byte[] _CertEncodedB;

    /// <summary>The server's certificate(s) in Base64 encoded PEM format.</summary>
    /// <remarks>
    /// This is the entire certificate chain in PEM format.
    /// </remarks>    	
    public byte[] CertEncodedB {
		get {			return _CertEncodedB;		}
	}
    
	/// <summary>The server's certificate(s) in Base64 encoded PEM format.</summary>
    /// <remarks>
    /// This is the entire certificate chain in PEM format.
    /// </remarks>    	
    public string CertEncoded {
		// Decoded from CertEncodedB with Charset on each access, so the raw bytes stay the
		// authoritative copy.
		get {			return Asn1Support.EncodingHelper.ToText(CertEncodedB, Charset);		}
	}
    
    internal string _CertSubject;

    /// <summary>The subject of the server's certificate.</summary>
    /// <remarks>
    /// This value contains the subject of the server's certificate.
    /// </remarks>    	
    public string CertSubject {
		get {			return _CertSubject;		}
	}
    
    internal string _CertIssuer;

    /// <summary>The issuer of the certificate.</summary>
    /// <remarks>
    /// This value contains the issuer of the server's certificate.
    /// </remarks>    	
    public string CertIssuer {
		get {			return _CertIssuer;		}
	}
    
    internal string _Status;

    /// <summary>The status of the certificate.</summary>
    /// <remarks>
    /// This value contains the status of the server's certificate.
    /// </remarks>    	
    public string Status {
		get {			return _Status;		}
	}
    
    /// <summary>
    /// Accept is the only member with a setter, so it is the one value a handler can hand back to
    /// the component.
    /// </summary>
    internal bool _Accept;

    /// <summary>The acceptance of the server certificate.</summary>
    /// <remarks>
    /// This value indicates whether the server certificate is accepted.
    /// </remarks>    	
    public bool Accept {
		get {			return _Accept;		}
		// No validation is applied: any value the handler assigns replaces the current one.
		set {			_Accept = value;		}
	}
  }

}
