/*
 * Carries an error code and description to error handlers, settable only within the assembly.
 */
using System;

namespace nsoftware.async.IPWorksEncrypt {
public class ECCErrorEventArgs : EventArgs {
	internal string Charset = null;

	internal int _ErrorCode = 0;
	public int ErrorCode {
		get { return _ErrorCode; }
	}

	internal string _Description = null;
	public string Description {
		get { return _Description; }
	}

}
}
