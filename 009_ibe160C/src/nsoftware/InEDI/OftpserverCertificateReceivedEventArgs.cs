//////////////////////
// OftpserverCertificateReceivedEventArgs
//////////////////////

using System;

namespace nsoftware.InEDI {
public class OftpserverCertificateReceivedEventArgs : EventArgs {
	internal String Charset = null;

  #region Fields

  /// <summary>
  /// Code in this assembly sets these fields before raising the event; every property below is
  /// read-only, so a handler can only inspect them.
  /// </summary>
  internal String _ConnectionId = null;
  internal String _CertificateFileName = null;
  /// <summary>
  /// CertificateExchangeType is a plain integer that defaults to 0; this class attaches no meaning
  /// to its values.
  /// </summary>
  internal Int32 _CertificateExchangeType = 0;

  #endregion

	#region Constructor

  public OftpserverCertificateReceivedEventArgs() {}
	#endregion

 	#region Properties

	public String ConnectionId {
		get { return _ConnectionId; }}

	public String CertificateFileName {
		get { return _CertificateFileName; }}

	public Int32 CertificateExchangeType {
		get { return _CertificateExchangeType; }}
	#endregion
}

}
