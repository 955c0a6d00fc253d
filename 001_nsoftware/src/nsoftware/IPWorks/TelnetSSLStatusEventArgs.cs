/*
 * Read-only event data carrying one text message to handlers.
 */
using System;
namespace nsoftware.IPWorks {
public class TelnetSSLStatusEventArgs : EventArgs {
	internal String Charset;
	internal String _Message;
	public String Message { get { return _Message; } }
}
}
