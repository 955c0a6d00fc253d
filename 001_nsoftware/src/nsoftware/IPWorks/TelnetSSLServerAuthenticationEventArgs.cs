/*
 * Certificate details passed to handlers, with Accept as the only member that handlers can change.
 */
using System;
namespace nsoftware.IPWorks {
public class TelnetSSLServerAuthenticationEventArgs : EventArgs {
	internal String Charset;
	internal byte[] _CertEncodedB;
	public byte[] CertEncodedB { get { return _CertEncodedB; } }
	/// <summary>
	/// Recomputed on each read from the raw bytes through EncodingHelper.ToText, using the internal
	/// Charset.
	/// </summary>
	public String CertEncoded { get { return Asn1Support.EncodingHelper.ToText(CertEncodedB, Charset); } }
	internal String _CertSubject;
	public String CertSubject { get { return _CertSubject; } }
	internal String _CertIssuer;
	public String CertIssuer { get { return _CertIssuer; } }
	internal String _Status;
	public String Status { get { return _Status; } }
	internal bool _Accept;
	public bool Accept { get { return _Accept; } set { _Accept = value; } }
}
}
