/*
 * Read-only event data carrying one integer option code to handlers.
 */
using System;
namespace nsoftware.IPWorks {
public class TelnetDontEventArgs : EventArgs {
	internal String Charset;
	internal int _OptionCode;
	public int OptionCode { get { return _OptionCode; } }
}
}
