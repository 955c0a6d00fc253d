using System.Threading;
using nsoftware.@async.IPWorks;

namespace nsoftware.@async.IPWorks {
 /// <summary>
 ///   The event arguments carry the information about the SSLServerAuthentication event of GRPC.
 /// </summary>
 /// <remarks>
 ///   This event is fired during the SSL negotiation for authenticating the server. Information 
 /// about the server is passed to the application so that it may be evaluated by the end user.
 /// </remarks>
 public class GRPCSSLServerAuthenticationEventArgs : AsyncEventArgs {
 internal string Charset;
 /// <summary>
 /// Holds the raw certificate bytes, and CertEncoded turns them into text using Charset.
 /// </summary>
 internal byte[] _CertEncodedB;
 /// <summary>
 /// The subject should match the location of the connection; for example, an FTP connection needs
 /// an FTP subject.
 /// </summary>
 internal string _CertSubject;
 /// <summary>
 /// Identifies who issued the certificate.
 /// </summary>
 internal string _CertIssuer;
 /// <summary>
 /// Names any problems found with the certificate, so handlers check it before setting Accept.
 /// </summary>
 internal string _Status;
 /// <summary>
 /// This is the handler's answer; set it to true to accept the server even when Status reports a
 /// problem with the certificate.
 /// </summary>
 internal bool _Accept;

        /// <summary>
        ///   Constructs an object of GRPCSSLServerAuthenticationEventArgs type.
        /// </summary>
        public GRPCSSLServerAuthenticationEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {

        }

 /// <summary>
 ///   The Base64 encoded string representation of the public certificate sent by the
 /// server.
 /// </summary>
 /// <remarks>
 ///   This parameter contains the hex encoded string representation of the public certificate
 /// sent by the server. This certificate is encoded as per RFC1421.
 /// </remarks>
 public byte[] CertEncodedB { get {return _CertEncodedB;} }///<summary>A string representation of CertEncodedB</summary>
 /// <summary>
 /// This decodes CertEncodedB with Charset on every read instead of storing the result.
 /// </summary>
 public string CertEncoded { get { return Common.TextCodec.DecodeText(CertEncodedB, Charset); }}

 /// <summary>
 ///   A string containing the subject of the server's certificate.
 /// </summary>
 /// <remarks>
 ///   The subject is a string that identifies the entity associated with the public key.
 /// The subject must match the location of the connection (for example, an FTP connection
 /// must have an FTP Subject.
 /// </remarks>
 public string CertSubject { get {return _CertSubject;} }

 /// <summary>
 ///   Information about the issuer of the certificate.
 /// </summary>
 /// <remarks>
 ///   This is the specification of the issuer of the certificate.
 /// </remarks>
 public string CertIssuer { get {return _CertIssuer;} }

 /// <summary>
 ///   The certificate status.
 /// </summary>
 /// <remarks>
 ///   The parameter indicates problems with the certificate, if any.
 /// </remarks>
 public string Status { get {return _Status;} }

 /// <summary>
 ///   Instructs the control to accept or reject the server.
 /// </summary>
 /// <remarks>
 ///   If an invalid certificate is supplied, the connecting party may choose to accept anyway.
 /// In such a case, the control must receive notification that the connection should be accepted.
 /// If Accept is set to True, the control will accept the certificate.
 /// </remarks>
 public bool Accept { get {return _Accept;} set {_Accept = value;} }
 
 }
}
