/*
 * Read-only event data pairing an integer status code with a text description.
 */
using System;
namespace nsoftware.IPWorks {
public class TelnetConnectedEventArgs : EventArgs {
	internal String Charset;
	internal int _StatusCode;
	internal String _Description;
	public int StatusCode { get { return _StatusCode; } }
	public String Description { get { return _Description; } }
}
}
