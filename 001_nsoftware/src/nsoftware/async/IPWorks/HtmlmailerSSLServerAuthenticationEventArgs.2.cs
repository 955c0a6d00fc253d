using System;

namespace nsoftware.@async.IPWorks {
    /// <summary>
    /// Event data for checking the server certificate; the handler reads the certificate fields and
    /// sets Accept to decide whether the connection goes on.
    /// </summary>
    public class HtmlmailerSSLServerAuthenticationEventArgs : EventArgs {
        /// <summary>
        ///   The server certificate encoded in Base64.
        /// </summary>
        public byte[] CertEncodedB { get { return _CertEncodedB; } }
        /// <summary>
        /// Raw certificate bytes; CertEncoded builds its string from this array on every read, so
        /// both views always match.
        /// </summary>
        internal byte[] _CertEncodedB = null;

        /// <summary>
        ///   The server certificate encoded in Base64.
        /// </summary>
        public string CertEncoded { get { return norviNor.XQG.E(CertEncodedB, Charset); } }

        /// <summary>
        ///   The subject of the certificate.
        /// </summary>
        public string CertSubject { get { return _CertSubject; } }
        internal string _CertSubject = null;

        /// <summary>
        ///   The name of the certificate issuer.
        /// </summary>
        public string CertIssuer { get { return _CertIssuer; } }
        internal string _CertIssuer = null;

        /// <summary>
        ///   The status of the certificate.
        /// </summary>
        public string Status { get { return _Status; } }
        internal string _Status = null;

        /// <summary>
        ///   Set this parameter to true to proceed with the connection or false if you don't
        ///   want to accept the certificate.
        /// </summary>
        public bool Accept { get { return _Accept; } set { _Accept = value; } }
        /// <summary>
        /// Defaults to false, so a handler that leaves Accept unset rejects the certificate.
        /// </summary>
        internal bool _Accept = false;

        /// <summary>
        /// Charset used to turn CertEncodedB into the CertEncoded string; set alongside the byte
        /// field.
        /// </summary>
        internal string Charset = null;

        /// <summary>
        /// Creates a new HtmlmailerSSLServerAuthenticationEventArgs.
        /// </summary>
        public HtmlmailerSSLServerAuthenticationEventArgs() {}
    }
    
}
