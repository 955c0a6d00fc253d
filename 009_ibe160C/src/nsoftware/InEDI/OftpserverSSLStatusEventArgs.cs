//////////////////////
// OftpserverSSLStatusEventArgs
//////////////////////

using System;

namespace nsoftware.InEDI {
public class OftpserverSSLStatusEventArgs : EventArgs {
	internal String Charset = null;

  #region Fields

  /// <summary>
  /// The connection id and message are filled by assembly code and can only be read by a handler.
  /// </summary>
  internal String _ConnectionId = null;
  internal String _Message = null;

  #endregion

	#region Constructor

  public OftpserverSSLStatusEventArgs() {}
	#endregion

 	#region Properties

	public String ConnectionId {
		get { return _ConnectionId; }}

	public String Message {
		get { return _Message; }}
	#endregion
}

}
