/*
 * Tells handlers which ConnectionId the event concerns, exposing the internally set field through
 * a read-only property.
 */
using System;
using nsoftware.async.RalsaZa;
namespace nsoftware.@async.RalsaZa {
#region PipeServerEventArgs

public  class PipeServerReadyToSendEventArgs : System.EventArgs {
	#region Fields

	internal String Charset;
	internal String _ConnectionId;

	#endregion

	#region Properties

	public String ConnectionId {
		get { return _ConnectionId; }
	}

	#endregion
}
#endregion
}
