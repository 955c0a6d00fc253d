using System;
using TlsHandshake;

namespace nsoftware.@async.IPWorks {
  /// <summary>
  ///   The arguments that are returned by the OnSSLServerAuthentication event.
  ///   Fired after the server presents its certificate to the client.
  /// </summary>
  public class SMPPSSLServerAuthenticationEventArgs : EventArgs {
    /// <summary>
    /// Set by SMPP from the session before handlers run. Assigning null keeps the previous value.
    /// </summary>
    private string charset_;
    /// <summary>
    /// The same array SMPP received, not a copy.
    /// </summary>
    internal byte[] _CertEncodedB;
    internal string _CertSubject;
    internal string _CertIssuer;
    internal string _Status;
    /// <summary>
    /// Seeded from the session's accept flag. SMPP writes it back after all handlers, including
    /// after a handler throws.
    /// </summary>
    internal bool _Accept;
    private System.Threading.CancellationToken cancellationToken;
    
    /// <summary>
    /// Internal, so only SMPP creates these. SMPP fills the underscore fields after construction,
    /// and the getters return those fields.
    /// </summary>
    internal SMPPSSLServerAuthenticationEventArgs(System.Threading.CancellationToken token) {
      CertEncoded = _CertEncodedB;
      CertSubject = _CertSubject;
      CertIssuer = _CertIssuer;
      Status = _Status;
      Accept = _Accept;
      cancellationToken = token;
    }

    /// <summary>
    ///   The character set to be used for event string arguments.
    ///   The character set used to represent strings passed to the class through properties or events.&lt;p&gt;The value of field must &lt;i&gt;exactly&lt;/i&gt; match one of the character set aliases specified by &lt;a href=&quot;#http://www.iana.org/assignments/character-sets&quot;&gt;IANA&lt;/a&gt;.&lt;/p&gt;&lt;p&gt;Instances of charsets like Shift_JIS are platform dependent with the exception of Unicode. Please see your system administrator for a list of valid charsets for your platform.&lt;/p&gt;
    /// </summary>
    public string Charset {
      get { return charset_; }
      set { charset_ = (value == null) ? charset_ : value; }
    }


    /// <summary>
    ///   The CancellationToken provides the ability to cancel the ongoing method.
    /// </summary>
    public System.Threading.CancellationToken CancellationToken { get { return cancellationToken; } }

    /// <summary>
    ///   The certificate presented by the server in binary format.
    /// </summary>
    public byte[] CertEncoded {
      get {return _CertEncodedB;}
      set {}
    }

    /// <summary>
    ///   Contains the entire subject of the certificate presented by the server in the form of distinguished name.
    /// </summary>
    public string CertSubject {
      get {return _CertSubject;}
      set {}
    }

    /// <summary>
    ///   Contains the entire issuer of the certificate presented by the server in the form of distinguished name.
    /// </summary>
    public string CertIssuer {
      get {return _CertIssuer;}
      set {}
    }

    /// <summary>
    ///   Describes the status of the certificate presented by the server.
    ///   If the certificate is trusted, the text "OK" appears. If there is a problem with the certificate, the status parameter contains a description of the issue.
    /// </summary>
    public string Status {
      get {return _Status;}
      // Writes are discarded; only Accept is writable on this type.
      set {}
    }

    /// <summary>
    ///   Indicates whether the server certificate is accepted.
    ///   It is set to <i>True</i> if the component accepted the server certificate; the value set by the handler is passed back to the component.
    /// </summary>
    public bool Accept {
      get { return _Accept; }
      // Each handler sees the previous handler's choice, and the last one to set it decides what
      // the session receives.
      set { _Accept = value; }
    }
  }
  
}
