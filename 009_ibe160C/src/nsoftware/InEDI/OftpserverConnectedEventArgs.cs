//////////////////////
// OftpserverConnectedEventArgs
//////////////////////

using System;
using System.ComponentModel;

namespace nsoftware.InEDI {
public class OftpserverConnectedEventArgs : EventArgs {
	internal String Charset = null;

  #region Fields

  /// <summary>
  /// These fields have getters only, so a handler can read but not change them. StatusCode stays 0
  /// and Description stays null if the assembly code does not set them.
  /// </summary>
  internal String _ConnectionId = null;
  internal Int32 _StatusCode = 0;
  internal String _Description = null;

  #endregion

	#region Constructor

  public OftpserverConnectedEventArgs() {}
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
