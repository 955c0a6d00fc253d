/*
 * Read-only event data carrying one integer command code to handlers.
 */
using System;
namespace nsoftware.IPWorks {
public class TelnetCommandEventArgs : EventArgs {
	internal String Charset;
	internal int _CommandCode;
	public int CommandCode { get { return _CommandCode; } }
}
}
