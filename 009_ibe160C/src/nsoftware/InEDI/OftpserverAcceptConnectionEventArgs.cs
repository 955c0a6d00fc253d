//////////////////////
// OftpserverAcceptConnectionEventArgs
//////////////////////

using System;

namespace nsoftware.InEDI {
public class OftpserverAcceptConnectionEventArgs : EventArgs {
	internal String Charset = null;

  #region Fields

  /// <summary>
  /// These internal fields are filled by code in this assembly before the event is raised; handlers
  /// read them through the properties below.
  /// </summary>
  internal String _ConnectionId = null;
  internal String _ClientSSIDCode = null;
  internal String _ClientPassword = null;
  internal Int32 _ClientVersion = 0;
  internal Int32 _ServerVersion = 0;
  /// <summary>
  /// Accept starts as false, and a handler that never assigns it leaves it false.
  /// </summary>
  internal Boolean _Accept = false;
  internal Int32 _ErrorCode = 0;
  internal String _ErrorDescription = null;

  #endregion

	#region Constructor

  public OftpserverAcceptConnectionEventArgs() {}
	#endregion

 	#region Properties

	public String ConnectionId {
		get { return _ConnectionId; }}

	public String ClientSSIDCode {
		get { return _ClientSSIDCode; }}

	public String ClientPassword {
		get { return _ClientPassword; }}

	public Int32 ClientVersion {
		get { return _ClientVersion; }}

	/// <summary>
	/// ServerVersion, Accept, ErrorCode and ErrorDescription are the only properties with setters,
	/// so they are the only values a handler can change; the connection id, SSID code, password and
	/// client version are read-only.
	/// </summary>
	public Int32 ServerVersion {
		get { return _ServerVersion; }
		set { _ServerVersion = value; }}

	public Boolean Accept { 
		get { return _Accept; }
		set { _Accept = value; }}

	public Int32 ErrorCode {
		get { return _ErrorCode; }
		set { _ErrorCode = value; }}

	public String ErrorDescription {
		get { return _ErrorDescription; }
		set { _ErrorDescription = value; }}
	#endregion
}

}
