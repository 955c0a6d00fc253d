using System;

namespace nsoftware.ZenviRio {
  #pragma warning disable 1591
  /// <summary>The event arguments for SSLServerAuthentication.</summary>
  public class BillpaymentSSLServerAuthenticationEventArgs : EventArgs {
  #pragma warning restore 1591

    internal string Charset = null;

    /// <summary>The server certificate in PEM format.</summary>
    public byte[] CertEncodedB {
      get {
        return _CertEncodedB;
      }
    }
    internal byte[] _CertEncodedB = null;

    /// <summary>The server certificate in PEM format.</summary>
    public string CertEncoded {
      get {
        // Decoded from the stored bytes with Charset on every read; nothing is cached.
        return App.Transactions.CertificateTextEncoder.G(CertEncodedB, Charset);
      }
    }

    /// <summary>The full subject of the Server's certificate.</summary>
    public string CertSubject {
      get {
        return _CertSubject;
      }
    }
    internal string _CertSubject = null;

    /// <summary>The full issuer of the Server's certificate.</summary>
    public string CertIssuer {
      get {
        return _CertIssuer;
      }
    }
    internal string _CertIssuer = null;

    /// <summary>The status message of the certification validation.</summary>
    public string Status {
      get {
        return _Status;
      }
    }
    internal string _Status = null;

    /// <summary>Indicates whether to accept the certificate.</summary>
    public bool Accept {
      get {
        return _Accept;
      }
      // The only writable member, letting a handler's decision reach the component.
      set {
        _Accept = value;
      }
    }
    /// <summary>
    /// Starts false, so the certificate counts as accepted only when a handler sets this to true.
    /// </summary>
    internal bool _Accept = false;
  }

}
