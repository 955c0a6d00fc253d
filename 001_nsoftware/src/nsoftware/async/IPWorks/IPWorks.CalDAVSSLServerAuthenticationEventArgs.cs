namespace nsoftware.@async.IPWorks {
	using System.Threading;

    /// <summary>
    /// Fires after the server sends its certificate to the client for authentication.
    /// </summary>
    /// <remarks>
    /// The CalDAVSSLServerAuthenticationEvent event is fired when an SSL server presents its certificate to the client for authentication. The certificate to be verified is passed in the <i>CertEncoded</i> parameter. Applications can use the fingerprint information in this parameter to validate the server and determine whether or not to continue the request. Set Accept to true to continue, or false to abort the request.
    /// </remarks>
    public class CalDAVSSLServerAuthenticationEventArgs : AsyncEventArgs {
		//strings are byte arrays, so that we can convert to the proper charset in the getter.
		internal string Charset;

		/// <summary>
		/// The certificate is held as raw bytes. CertEncoded decodes them with Charset on every
		/// read, so the string it returns depends on Charset at that moment.
		/// </summary>
		internal byte[] _CertEncodedB;
		internal string _CertSubject;
		internal string _CertIssuer;
		internal string _Status;
		/// <summary>
		/// Handlers set Accept to true to continue the request or to false to abort it. It is the
		/// only writable field here.
		/// </summary>
		internal bool _Accept;

		/// <summary>
		/// Main constructor.
		/// </summary>
		public CalDAVSSLServerAuthenticationEventArgs (CancellationToken cancellationToken) : base (cancellationToken) {}

		/// <summary>
		/// The Base64-encoded certificate in PEM format.
		/// </summary>
		public byte[] CertEncodedB { get { return this._CertEncodedB; } }
		
		/// <summary>
		/// The Base64-encoded certificate in PEM format.
		/// </summary>
		public string CertEncoded { get { return Common.TextCodec.DecodeText(CertEncodedB, Charset); } }
		
		/// <summary>
		/// The subject of the certificate.
		/// </summary>
		public string CertSubject { get { return this._CertSubject; } }
		
		/// <summary>
		/// The issuer of the certificate.
		/// </summary>
		public string CertIssuer { get { return this._CertIssuer; } }
		
		/// <summary>
		/// The validity status of the certificate.
		/// </summary>
		public string Status { get { return this._Status; } }
		
		/// <summary>
		/// Set to true to accept the certificate, or to false to disconnect.
		/// </summary>
		public bool Accept { get { return this._Accept; } set { this._Accept = value; } }
		
	}
}
