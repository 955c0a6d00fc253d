/*
 * Passes a ConnectionId to handlers through a read-only property, while code in the same assembly
 * fills the internal fields.
 */
using System;
using nsoftware.async.RalsaZa;
namespace nsoftware.@async.RalsaZa {
#region PipeServerEventArgs

public  class PipeServerDisconnectedEventArgs : System.EventArgs {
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
