using System;
namespace nsoftware.async.IPWorks
{
	using TlsHandshake;
	
	/// <summary>Fired after the server presents its certificate to the client.</summary>
	/// <remarks>
	/// <para>
	/// This event allows the client to decide whether to proceed with the connection or to tear it down.</para>
	/// <para>
	/// If
	/// <b>Accept</b> is set to
	/// <b>false</b>, the component will tear down the connection and return an error to the method that triggered the
	/// connection or handshake.</para>
	/// </remarks>
	public class LDAPSSLServerAuthenticationEventArgs : System.EventArgs
	{
		
		

		/// <summary>
		/// Set by the component before handlers run.
		/// </summary>
		private string valueCharset;
	/// <summary>The character set used.</summary>
	/// <remarks>
	/// <para>The character set used in strings returned by the component. Used by the component when converting strings to Unicode.</para>
	/// </remarks>
	public string Charset { get { return valueCharset; } set { valueCharset = value; } }


		

		/// <summary>
		/// This is the array the component passed in, not a copy, so handler writes are seen by
		/// later handlers.
		/// </summary>
		internal byte[] _CertEncodedB;
	/// <summary>The certificate (PEM/base64 encoded).</summary>
	public byte[] CertEncodedB { get { return _CertEncodedB; } }

		internal string _CertSubject;
	/// <summary>The certificate subject.</summary>
	public string CertSubject { get { return _CertSubject; } }

		internal string _CertIssuer;
	/// <summary>The certificate issuer.</summary>
	public string CertIssuer { get { return _CertIssuer; } }

		internal string _Status;
	/// <summary>The status of the certificate.</summary>
	public string Status { get { return _Status; } }

		/// <summary>
		/// Writable by handlers. It is seeded from the caller's accept[0] and copied back after all
		/// handlers, even if one threw, so the last handler to set it decides.
		/// </summary>
		internal bool _Accept;
	/// <summary>Whether to continue or abort after an error.</summary>
	public bool Accept { get { return _Accept; } set { _Accept = value; } }

		#region IPWorks-internal



		private System.Threading.CancellationToken cancellationTokenField;
		/// <summary>This provides access to the CancellationToken that was provided by the call that caused this event.</summary>
		public System.Threading.CancellationToken CancellationToken
		{
			get { return cancellationTokenField; }
		}

		/// <summary>
		/// Only the component constructs these, and it fills the internal fields right after
		/// construction.
		/// </summary>
		internal LDAPSSLServerAuthenticationEventArgs(System.Threading.CancellationToken cancellationToken)
			: base()
		{
			this.cancellationTokenField = cancellationToken;
		}
		#endregion
		
	}

}
