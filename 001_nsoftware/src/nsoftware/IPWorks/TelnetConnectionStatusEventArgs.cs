/*
 * Read-only event data holding a connection event name, an integer status code and a text
 * description.
 */
using System;
namespace nsoftware.IPWorks {
public class TelnetConnectionStatusEventArgs : EventArgs {
	internal String Charset;
	internal String _ConnectionEvent;
	internal int _StatusCode;
	internal String _Description;
	public String ConnectionEvent { get { return _ConnectionEvent; } }
	public int StatusCode { get { return _StatusCode; } }
	public String Description { get { return _Description; } }
}
}
