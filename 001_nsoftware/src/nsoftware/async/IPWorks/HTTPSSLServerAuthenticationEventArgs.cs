using System;
using System.IO.Compression;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Common;
namespace nsoftware.@async.IPWorks {
	/// <summary>The event data for the HTTPSSLServerAuthentication event.</summary>
	///
	/// <remarks>
	/// This event is fired when the server sends its SSL certificate for authentication.
	/// </remarks>
  public  class HTTPSSLServerAuthenticationEventArgs : AsyncEventArgs {
		/// <summary>
		/// Charset selects how CertEncoded turns the raw certificate bytes into text, so it must
		/// match _CertEncodedB.
		/// </summary>
		internal String Charset;
		/// <summary>
		/// The raw bytes stay available through CertEncodedB. CertEncoded decodes them again on
		/// every read.
		/// </summary>
		internal byte[] _CertEncodedB = null;
		internal String _CertSubject = null;
		internal String _CertIssuer = null;
		/// <summary>
		/// Status is text such as "OK", so checks against it are string comparisons.
		/// </summary>
		internal String _Status = null;
		/// <summary>
		/// Starts false at construction. The True default described above depends on the component
		/// setting it before the event is raised.
		/// </summary>
		internal bool _Accept;

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification="Event arg object requires properties to be settable.")]
		public HTTPSSLServerAuthenticationEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {}

		/// <summary>The server certificate to accept or reject.</summary>
		///
		/// <remarks>
		/// This field is PEM/Base64 encoded.
		/// </remarks>
		public byte[] CertEncodedB { get { return _CertEncodedB; } }

		/// <summary>The server certificate to accept or reject.</summary>
		///
		/// <remarks>
		/// This field is PEM/Base64 encoded.
		/// </remarks>
		public String CertEncoded { get { return TextCodec.DecodeText(CertEncodedB, Charset); } }

		/// <summary>The subject of the server certificate.</summary>
		///
		/// <remarks>
		/// This is the subject of the server certificate, typically the web site URL.
		/// </remarks>
		public String CertSubject { get { return _CertSubject; } }

		/// <summary>The issuer of the server certificate.</summary>
		///
		/// <remarks>
		/// This is the issuing authority of the server certificate.
		/// </remarks>
		public String CertIssuer { get { return _CertIssuer; } }

		/// <summary>The authentication status of the server.</summary>
		///
		/// <remarks>
		/// This field contains the status of the server, usually \"OK\" when a connection is first created.
		/// </remarks>
		public String Status { get { return _Status; } }

		/// <summary>Whether the connection should be established.</summary>
		///
		/// <remarks>
		/// If this parameter is set to True, then the connection will be accepted. Otherwise it will be closed. Default value is True.
		/// </remarks>
		public bool Accept {
			get { return _Accept; }
			// Per the remarks, leaving this false closes the connection.
			set { _Accept = value; }
		}
	}
}
