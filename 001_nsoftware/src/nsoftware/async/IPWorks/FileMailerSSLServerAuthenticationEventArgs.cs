using System.Threading;
using Common;

namespace nsoftware.async.IPWorks {
  /// <summary>
  /// Accept is the only writable value. A handler sets it to true to accept the certificate, and it
  /// is false if never assigned.
  /// </summary>
  public class FileMailerSSLServerAuthenticationEventArgs : AsyncEventArgs {
internal string Charset;
    internal byte[] _CertEncodedB;
    internal string _CertSubject;
    internal string _CertIssuer;
    internal string _Status;
    internal bool _Accept;

    public FileMailerSSLServerAuthenticationEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {}

    /// <summary>
		///   The server's certificate (PEM/Base64 encoded).
		/// </summary>
    public byte[] CertEncodedB {
      get { return _CertEncodedB; }
    }

    /// <summary>
		///   The server's certificate (PEM/Base64 encoded).
		/// </summary>
    public string CertEncoded {
      // Decoded from CertEncodedB with Charset on each read. Use CertEncodedB for the raw bytes.
      get { return TextCodec.DecodeText(_CertEncodedB, Charset); }
    }

    /// <summary>
		///   The subject of the certificate used for client authentication.
		/// </summary>
    public string CertSubject {
      get { return _CertSubject; }
    }

    /// <summary>
		///   The issuer of the certificate.
		/// </summary>
    public string CertIssuer {
      get { return _CertIssuer; }
    }

    /// <summary>
		///   The status of the certificate. This contains the reason why a certificate could not be verified.
		/// </summary>
    public string Status {
      get { return _Status; }
    }

    /// <summary>
		///   This parameter should be set to true to accept the certificate.
		/// </summary>
    public bool Accept {
      get { return _Accept; }
      set { _Accept = value; }
    }

  }

}
