//////////////////////
// OftpserverReadyToSendEventArgs
//////////////////////

using System;

namespace nsoftware.InEDI {
public class OftpserverReadyToSendEventArgs : EventArgs {
	internal String Charset = null;

  #region Fields

  /// <summary>
  /// The only field is the connection id, which is read-only, so a handler has nothing to set on
  /// this event.
  /// </summary>
  internal String _ConnectionId = null;

  #endregion

	#region Constructor

  public OftpserverReadyToSendEventArgs() {}
	#endregion

 	#region Properties

	public String ConnectionId {
		get { return _ConnectionId; }}
	#endregion
}

}
