/*
 * Event data for bytes received on one connection. The bytes are exposed raw or decoded as text,
 * along with an EOL flag.
 */
using System;
using Asn1Support;


namespace nsoftware.IPWorks {

public class TCPServerDataInEventArgs : EventArgs {

	public TCPServerDataInEventArgs() {}

	internal String Charset;

	internal String _ConnectionId;
	public String ConnectionId {
		get {
			return _ConnectionId;
		}
	}

	internal byte[] _TextB;
	public byte[] TextB {
		get {
			return _TextB;
		}
	}

	/// <summary>
	/// Decodes TextB with Charset on every read, so Charset must be set before a handler reads
	/// this.
	/// </summary>
	public String Text {
		get {
			return EncodingHelper.ToText(TextB, Charset);
		}
	}

	internal bool _EOL;
	public bool EOL {
		get {
			return _EOL;
		}
	}
}

}
