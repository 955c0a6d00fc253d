//////////////////////
// OftpserverErrorEventArgs
//////////////////////

using System;
using System.ComponentModel;

namespace nsoftware.InEDI {
public class OftpserverErrorEventArgs : EventArgs {
	internal String Charset = null;

  #region Fields

  /// <summary>
  /// These fields are set by code in this assembly and exposed read-only to the handler.
  /// </summary>
  internal String _ConnectionId = null;
  internal Int32 _ErrorCode = 0;
  internal String _Description = null;

  #endregion

	#region Constructor

  public OftpserverErrorEventArgs() {}
	#endregion

 	#region Properties

	public String ConnectionId {
		get { return _ConnectionId; }}

	/// <summary>
	/// ErrorCode defaults to 0 and Description to null if they are left unset.
	/// </summary>
	public Int32 ErrorCode {
		get { return _ErrorCode; }}

	public String Description {
		get { return _Description; }}
	#endregion
}

}
