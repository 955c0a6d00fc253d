using System;
namespace nsoftware.GardeLia {
  /// <summary>
  /// Raised so a handler can decide whether to trust the server certificate.
  /// </summary>
  public class SslclientSSLServerAuthenticationEventArgs : EventArgs {
    internal string Charset = null;
    public SslclientSSLServerAuthenticationEventArgs() {}

    /// <summary>Contains the server's certificate, which can be examined for authentication.</summary>
    public byte[] CertEncodedB { 
      get { return _CertEncodedB; } 
    }
    internal byte[] _CertEncodedB = null;
            /// <summary>Contains the server's certificate, which can be examined for authentication.</summary>
    public string CertEncoded { 
      // Converted on each read using Charset, so callers needing the raw encoding should use
      // CertEncodedB.
      get { return FtpClient.StringConverter.F(CertEncodedB, Charset); } 
    }

    /// <summary>Contains the subject of the certificate, generally subject containing information about the certificate owner.</summary>
    public string CertSubject { 
      get { return _CertSubject; } 
    }
    internal string _CertSubject = null;

    /// <summary>Contains the issuer of the certificate.</summary>
    public string CertIssuer { 
      get { return _CertIssuer; } 
    }
    internal string _CertIssuer = null;

    /// <summary>Status message from the SSL provider.</summary>
    public string Status { 
      get { return _Status; } 
    }
    internal string _Status = null;

    /// <summary>Whether or not to accept the connection.</summary>
    public bool Accept  { 
      get { return _Accept; } 
      set { _Accept = value; } 
    }
    /// <summary>
    /// Defaults to false, so the connection is refused unless a handler accepts it.
    /// </summary>
    internal bool _Accept = false;

  }
}
