using System;

using Asn1Support;

namespace nsoftware.IPWorks {
  /// <summary>
  /// Data for checking the server certificate. A handler reads the certificate details and its
  /// status, then sets Accept.
  /// </summary>
  public class GRPCSSLServerAuthenticationEventArgs : EventArgs
  {
    
    internal string Charset;

    internal byte[] _CertEncodedB;
    
    internal string _CertSubject;
    
    internal string _CertIssuer;
    
    internal string _Status;
    
    internal bool _Accept;
    
    /// <summary>
    /// Certificate (PEM/Base64 encoded).
    /// </summary>
    /// 
    public byte[] CertEncodedB {
      get {
        // Returns the stored array itself, not a copy, so a handler's changes show in later reads.
        return _CertEncodedB;
      }
    }

    /// <summary>
    /// Certificate (PEM/Base64 encoded).
    /// </summary>
    /// 
    public string CertEncoded {
      get {
        // Decodes the bytes with Charset on every read. Cache the result if it is needed often.
        return Asn1Support.EncodingHelper.ToText(CertEncodedB, Charset);
      }
    }

    /// <summary>
    /// The subject of the server certificate.
    /// </summary>
    /// 
    public string CertSubject {
      get {
        return _CertSubject;
      }
    }

    /// <summary>
    /// The issuer of the server certificate.
    /// </summary>
    /// 
    public string CertIssuer {
      get {
        return _CertIssuer;
      }
    }

    /// <summary>
    /// The status of this certificate.
    /// </summary>
    /// 
    public string Status {
      get {
        return _Status;
      }
    }

    /// <summary>
    /// Whether the server certificate is accepted.
    /// </summary>
    /// 
    public bool Accept {
      get {
        return _Accept;
      }
      // This is how the handler accepts or rejects the certificate.
      set {
        _Accept = value;
      }
    }

  }
}
