/*
 * Carries an error code and description for the Dpapi error event; the assembly sets the fields
 * and callers only read them.
 */
using System;
using System.ComponentModel;

#pragma warning disable 1591

namespace nsoftware.@async.IPWorksEncrypt {
public class DpapiErrorEventArgs : EventArgs
{
	internal string Charset = null;
	internal int _ErrorCode = 0;
	internal string _Description = null;

	public  int ErrorCode{
		get { return _ErrorCode; }
	}
	public  string Description{
		get { return _Description; }
	}
	
}
}
