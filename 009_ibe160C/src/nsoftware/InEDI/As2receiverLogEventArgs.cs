/*
 * Passes a log type and raw log bytes to handlers; LogMessage is rebuilt on every read from those
 * bytes and the Charset field through Kb.U, so no string is kept.
 */
using ibe160C;
namespace nsoftware.InEDI {
using System;
using System.Windows.Forms;

public class As2receiverLogEventArgs : EventArgs {
	// Accessible from the containing class
	internal String Charset = null;

	// Properties
	public System.String LogType {
		get { return _LogType; }
	}

	internal System.String _LogType = null;
	public byte[] LogMessageB {
		get { return _LogMessageB; }
	}

	internal byte[] _LogMessageB = null;
	public System.String LogMessage {
		get { return Kb.U(LogMessageB, Charset); }
	}
} // As2receiverLogEventArgs
} // nsoftware.InEDI
