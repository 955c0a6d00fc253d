using System;


namespace nsoftware.IPWorks {
	/// <summary>
	/// Filled by Telnet.FireSSLServerAuthentication. Accept is the only writable member. The
	/// component reads it back after the handlers have run, even when one threw, and returns it to
	/// the client through the one-element accept array. The certificate array is the same one the
	/// client supplied.
	/// </summary>
	public class TelnetSSLServerAuthenticationEventArgs : EventArgs {

		/// <summary>This is the Base64 (PEM) encoded certificate (as a string).</summary>
		/// <remarks>
		/// CertEncoded is the encoded string for the certificate whose identity is being established before encrypted communications begin. To determine the specific certificate, inspect the value of the CertSubject parameter.
		/// 
		/// </remarks>
		public byte[] @_CertEncodedB;
		public byte[] CertEncodedB {
			get {
				return (byte[]) @_CertEncodedB;
			}
		}

		/// <summary>The name of the certificate subject</summary>
		/// <remarks>
		/// CertSubject reflects the value of the certificate's subject field.
		/// 
		/// </remarks>
		public String @_CertSubject;
		public String CertSubject {
			get {
				return @_CertSubject;
			}
		}

		/// <summary>The name of the certificate issuer</summary>
		/// <remarks>
		/// CertIssuer is the name of the entity that validated certificate information and issued the certificate.
		/// 
		/// </remarks>
		public String @_CertIssuer;
		public String CertIssuer {
			get {
				return @_CertIssuer;
			}
		}

		/// <summary>The status message from the server</summary>
		/// <remarks>
		/// Status reflects the message returned from the server regarding the specified certificate.
		/// 
		/// </remarks>
		public String @_Status;
		public String Status {
			get {
				return @_Status;
			}
		}

		/// <summary>Whether or not the connection should be accepted</summary>
		/// <remarks>
		/// This parameter specifies whether or not the certificate chain should be accepted. If the certificate or certificate chain is invalid for an expected reason specified in Status, you can set this parameter to 'true' to override the error.
		/// 
		/// By default, this parameter is set to 'True' if the server certificate chain is valid, and 'False' if it is not. To ensure security, Telnet will close the connection if this parameter is set to 'False' by the user.
		/// </remarks>
		public bool @_Accept;
		/// <summary>
		/// Starts as the client's own verdict. Setting it overrides that verdict, and the last
		/// handler to set it wins.
		/// </summary>
		public bool Accept {
			get {
				return @_Accept;
			}
			set {
				@_Accept = value;
			}
		}

		public String Charset;
	}
}
