//////////////////////
// OftpserverDisconnectedEventArgs
//////////////////////

using System;
using System.ComponentModel;

namespace nsoftware.InEDI {
public class OftpserverDisconnectedEventArgs : EventArgs {
	internal String Charset = null;

  #region Fields

  /// <summary>
  /// All three fields have getters only. StatusCode defaults to 0 and Description to null when the
  /// assembly code leaves them unset.
  /// </summary>
  internal String _ConnectionId = null;
  internal Int32 _StatusCode = 0;
  internal String _Description = null;

  #endregion

	#region Constructor

  public OftpserverDisconnectedEventArgs() {}
	#endregion

 	#region Properties

	public String ConnectionId {
		get { return _ConnectionId; }}

	public Int32 StatusCode {
		get { return _StatusCode; }}

	public String Description {
		get { return _Description; }}
	#endregion
}

}
