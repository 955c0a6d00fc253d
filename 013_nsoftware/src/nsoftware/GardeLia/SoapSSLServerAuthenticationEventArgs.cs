/*
 * Presents a server certificate to handlers as raw bytes, subject, issuer and status text, along
 * with a writable Accept flag that starts false. CertEncoded is not stored: each read passes the
 * raw bytes and Charset to StringConverter.F, so a null Charset reaches that call unchanged.
 */
namespace nsoftware.GardeLia {
	using FtpClient;
	using System;
	#pragma warning disable 1591

	public class SoapSSLServerAuthenticationEventArgs : EventArgs {
		internal static int[] CipherKeyTable;
		internal string Charset = null;
		internal byte[] _CertEncodedB = null;
		internal string _CertSubject = null;
		internal string _CertIssuer = null;
		internal string _Status = null;
		internal bool _Accept = false;

		public byte[] CertEncodedB { get { return _CertEncodedB; } }
		public string CertEncoded { get { return StringConverter.F(CertEncodedB, Charset); } }
		public string CertSubject { get { return _CertSubject; } }
		public string CertIssuer { get { return _CertIssuer; } }
		public string Status { get { return _Status; } }

		public bool Accept {
			get { return _Accept; }
			set { _Accept = value; }
		}

	}

}
