/*
 * Passes error details to handlers as a ConnectionId, a numeric ErrorCode and a text Description,
 * each read-only outside the assembly that sets the internal fields.
 */
using System;
using nsoftware.async.RalsaZa;
namespace nsoftware.@async.RalsaZa {
#region PipeServerEventArgs

public  class PipeServerErrorEventArgs : System.EventArgs {
	#region Fields

	internal String Charset;
	internal String _ConnectionId;
	internal int _ErrorCode;
	internal String _Description;

	#endregion

	#region Properties

	public String ConnectionId {
		get { return _ConnectionId; }
	}

	public int ErrorCode {
		get { return _ErrorCode; }
	}

	public String Description {
		get { return _Description; }
	}

	#endregion
}
#endregion
}
