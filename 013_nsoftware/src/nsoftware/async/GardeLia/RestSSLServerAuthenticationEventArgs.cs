using System;
using FtpClient;

namespace nsoftware.@async.GardeLia {
	/// <summary>
	///   The arguments to the SSLServerAuthentication event.
	/// </summary>
	public class RestSSLServerAuthenticationEventArgs : EventArgs {
		
		/// <summary>
		///   The certificate received from the server.
		/// </summary>
		public byte[] CertEncodedB { 
			get {
					return _CertEncodedB; }
		}
		/// <summary>
		///   The certificate received from the server.
		/// </summary>
		public string CertEncoded {
			get {
					// Decodes the raw certificate bytes with the event's Charset on every read;
					// both this and CertEncodedB reflect the same _CertEncodedB.
					return TextCodec.i(CertEncodedB, Charset); }
		}
		
		/// <summary>
		///   The subject of the received certificate.
		/// </summary>
		public string CertSubject { 
			get {
					return _CertSubject; }
		}
		
		/// <summary>
		///   The issuer of the received certificate.
		/// </summary>
		public string CertIssuer { 
			get {
					return _CertIssuer; }
		}
		
		/// <summary>
		///   The status of the certificate validation.
		/// </summary>
		public string Status { 
			get {
					return _Status; }
		}
		
		/// <summary>
		///   Causes the component to accept the secure connection.
		/// </summary>
		public bool Accept { 
			get {
					return _Accept; }
			// The handler's decision is read back once the event returns and decides whether the
			// handshake continues.
			set {
					_Accept = value; }
		}
		
		#region Internal Implementation
		
		/// <summary>
		/// Unlike most argument types, Charset is read here, by CertEncoded, to turn the
		/// certificate bytes into text.
		/// </summary>
		internal string Charset = null;
		internal byte[] _CertEncodedB = null;
		internal string _CertSubject = null;
		internal string _CertIssuer = null;
		internal string _Status = null;
		/// <summary>
		/// Defaults to false, so the connection is refused unless a handler sets Accept.
		/// </summary>
		internal bool _Accept = false;
		public RestSSLServerAuthenticationEventArgs() {  }
		#endregion
	}
}
