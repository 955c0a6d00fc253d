/*
 * Read-only event data pairing an integer error code with a text description.
 */
using System;
namespace nsoftware.IPWorks {
public class TelnetErrorEventArgs : EventArgs {
	internal String Charset;
	internal int _ErrorCode;
	internal String _Description;
	public int ErrorCode { get { return _ErrorCode; } }
	public String Description { get { return _Description; } }
}
}
