/*
 * Event data for SSLClientAuthentication: describes the certificate a client presented, including
 * its encoded bytes, subject, issuer and a status string. Accept is writable, so a handler can
 * decide whether the certificate is taken.
 */
using System.Threading;
using Common;

namespace nsoftware.async.IPWorks {
    /// <summary>
    ///   The argument of the SSLClientAuthentication event.
    /// </summary>
    public class WSServerSSLClientAuthenticationEventArgs : AsyncEventArgs {
        public WSServerSSLClientAuthenticationEventArgs(CancellationToken cancellationToken):base(cancellationToken) {}

        internal string Charset;

        internal string _ConnectionId;
        public string ConnectionId { get { return _ConnectionId; } }

        internal byte[] _CertEncodedB;
        public byte[] CertEncodedB { get { return _CertEncodedB; } }
        /// <summary>
        /// Converts CertEncodedB to a string with Charset on each access; the byte array itself is
        /// returned unchanged by CertEncodedB.
        /// </summary>
        public string CertEncoded { get { return TextCodec.DecodeText(CertEncodedB, Charset); } }

        internal string _CertSubject;
        public string CertSubject { get { return _CertSubject; } }

        internal string _CertIssuer;
        public string CertIssuer { get { return _CertIssuer; } }

        internal string _Status;
        public string Status { get { return _Status; } }
    
        internal bool _Accept;
        /// <summary>
        /// Unlike the certificate details, Accept can be set by a handler, and the new value stays
        /// in _Accept.
        /// </summary>
        public bool Accept { get { return _Accept; } set { _Accept = value; } }
    }

}
