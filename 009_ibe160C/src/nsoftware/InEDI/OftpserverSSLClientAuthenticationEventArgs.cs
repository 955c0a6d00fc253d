//////////////////////
// OftpserverSSLClientAuthenticationEventArgs
//////////////////////

using System;

namespace nsoftware.InEDI {
public class OftpserverSSLClientAuthenticationEventArgs : EventArgs {
	/// <summary>
	/// Charset goes with _CertEncodedB into the call that builds CertEncoded.
	/// </summary>
	internal String Charset = null;

  #region Fields

  internal String _ConnectionId = null;
  internal Byte[] _CertEncodedB = null;
  internal String _CertSubject = null;
  internal String _CertIssuer = null;
  internal String _Status = null;
  internal Boolean _Accept = false;

  #endregion

	#region Constructor

  public OftpserverSSLClientAuthenticationEventArgs() {}
	#endregion

 	#region Properties

	public String ConnectionId {
		get { return _ConnectionId; }}

	public Byte[] CertEncodedB {
		get { return _CertEncodedB; }}
	/// <summary>
	/// CertEncoded is recomputed on every read from the raw bytes in CertEncodedB and Charset.
	/// </summary>
	public String CertEncoded {
		get {return ibe160C.Kb.U(_CertEncodedB, Charset);  }}

	public String CertSubject {
		get { return _CertSubject; }}

	public String CertIssuer {
		get { return _CertIssuer; }}

	public String Status {
		get { return _Status; }}

	/// <summary>
	/// Accept is the only writable property and starts as false; the certificate subject, issuer
	/// and status are read-only.
	/// </summary>
	public Boolean Accept { 
		get { return _Accept; }
		set { _Accept = value; }}
	#endregion
}

}
