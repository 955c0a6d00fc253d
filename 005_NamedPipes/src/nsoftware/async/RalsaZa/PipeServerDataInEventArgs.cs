/*
 * Hands received pipe data to event handlers as raw bytes in TextB, with an EOL flag and a
 * ConnectionId.
 */
using System;
using nsoftware.async.RalsaZa;
namespace nsoftware.@async.RalsaZa {
#region PipeServerEventArgs

public  class PipeServerDataInEventArgs : System.EventArgs {
	#region Fields

	internal String Charset;
	internal String _ConnectionId;
	internal byte[] _TextB;
	internal bool _EOL;

	#endregion

	#region Properties

	public String ConnectionId {
		get { return _ConnectionId; }
	}

	public byte[] TextB {
		get { return _TextB; }
	}

	public String Text {
		// Decodes TextB with the stored Charset each time it is read, so nothing is cached here.
		get { return Configuration.EncodingHelper.DecodeText(TextB, Charset); }
	}

	public bool EOL {
		get { return _EOL; }
	}

	#endregion
}
#endregion
}
