using System;
using nsoftware.IPWorks;

namespace nsoftware.IPWorks {
// <summary>
///   The event arguments for the <see cref="WebFormSSLServerAuthentication"/> event of <see cref="WebForm"/>.
// </summary>
// <remarks>
///   The event arguments for the <see cref="WebFormSSLServerAuthentication"/> event of <see cref="WebForm"/>.
// </remarks>
public class WebFormSSLServerAuthenticationEventArgs : System.EventArgs {
/// <summary>
/// Used to decode CertEncodedB into CertEncoded text, so it must be set before that property is
/// read.
/// </summary>
internal string Charset;

  // <summary>
  ///   The Base64 encoded server certificate.
  // </summary>
  // <remarks>
  ///   The Base64 encoded Certificate (PEM/Base64 encoded .CRT file) of the server that is being authenticated.
  ///   This can be used to perform extended validation.
  /// </remarks>
  public string CertEncoded {
	get {
      // Decoded again on every read, with the current Charset. Read CertEncodedB when the raw
      // bytes are needed.
      return Asn1Support.EncodingHelper.ToText(CertEncodedB, Charset);
	}
  }
  public byte[] CertEncodedB {
    get { return _CertEncodedB; }
  }
  /// <summary>
  /// The raw certificate bytes, returned without a copy by CertEncodedB.
  /// </summary>
  internal byte[] _CertEncodedB;

  // <summary>
  ///   The subject of the server certificate.
  // </summary>
  // <remarks>
  ///   The subject of the certificate being presented by the server.
  /// </remarks>
  public string CertSubject {
    get { return _CertSubject; }
  }
  internal string _CertSubject;

  // <summary>
  ///   The issuer of the server certificate.
  // </summary>
  // <remarks>
  ///   The name of the certificate authority that issued the server certificate.
  /// </remarks>
  public string CertIssuer {
    get { return _CertIssuer; }
  }
  internal string _CertIssuer;

  // <summary>
  ///   The status of the certificate validation.
  // </summary>
  // <remarks>
  ///   A message describing the validity of the server certificate.
  /// </remarks>
  public string Status {
    get { return _Status; }
  }
  /// <summary>
  /// A free-text message. The component's first choice for Accept is based on it.
  /// </summary>
  internal string _Status;

  // <summary>
  ///   Whether the server and certificate are to be accepted.
  // </summary>
  // <remarks>
  ///   The component sets Accept to true or false based on the Status. To force
  ///   acceptance (or rejection) of the certificate chain, set this parameter to true (or
  ///   false) regardless of the Status.
  /// </remarks>
  public bool Accept {
    get { return _Accept; }
    // Writable so the handler can override the component's decision. The value left here after the
    // handler returns decides acceptance.
    set {            _Accept = value; }
  }
  internal bool _Accept;

  /// <summary>
  /// Fields keep their defaults until the component fills them.
  /// </summary>
  public WebFormSSLServerAuthenticationEventArgs() { }
} // WebFormSSLServerAuthenticationEventArgs
} // nsoftware.IPWorks
