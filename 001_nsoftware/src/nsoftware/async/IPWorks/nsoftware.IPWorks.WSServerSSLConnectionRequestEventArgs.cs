/*
 * Event data for SSLConnectionRequest: reports the connection and the cipher suites and signature
 * algorithms offered for it. The certificate store type, store, password and subject are writable,
 * so a handler can supply certificate settings for that connection.
 */
using System.Threading;

namespace nsoftware.async.IPWorks {
    /// <summary>
    ///   The argument of the SSLConnectionRequest event.
    /// </summary>
    public class WSServerSSLConnectionRequestEventArgs : AsyncEventArgs {
        public WSServerSSLConnectionRequestEventArgs(CancellationToken cancellationToken):base(cancellationToken) {}

        internal string Charset;
        /// <summary>
        /// Each public property is declared before or after its backing field, but always reads
        /// that field directly.
        /// </summary>
        public string ConnectionId { get { return _ConnectionId; } }

        internal string _ConnectionId;
        public string SupportedCipherSuites { get { return _SupportedCipherSuites; } }
        internal string _SupportedCipherSuites;

        public string SupportedSignatureAlgs { get { return _SupportedSignatureAlgs; } }
        internal string _SupportedSignatureAlgs;

        /// <summary>
        /// From here on, each property has a setter; a handler's assignments stay in the internal
        /// fields for code inside the assembly to read.
        /// </summary>
        internal int _CertStoreType;
        public int CertStoreType { get { return _CertStoreType; } set { _CertStoreType = value; } }

        internal string _CertStore;
        public string CertStore { get { return _CertStore; } set { _CertStore = value; } }

        internal string _CertPassword;
        public string CertPassword { get { return _CertPassword; } set { _CertPassword = value; } }
        
        internal string _CertSubject;
        public string CertSubject { get { return _CertSubject; } set { _CertSubject = value; } }

    }

}
