/*
 * Carries error and log details to event handlers as read-only properties; code in the same
 * assembly fills the internal backing fields before raising the event, since handlers can only
 * read them.
 */
using System;

namespace nsoftware.async.IPWorks {

  
public class CertmgrErrorEventArgs : EventArgs {
	public int ErrorCode { 
		get{ return _ErrorCode; }
	}
	public string Description { 
		get{ return _Description; }
	}
	
	internal String Charset = null;
	// write accessors are internal.
	internal int _ErrorCode = 0;
	/// <summary>
	/// Description stays null until assigned, and ErrorCode reads 0 if it is never set.
	/// </summary>
	internal string _Description = null;

	public CertmgrErrorEventArgs(){}
}
public class CertmgrLogEventArgs : EventArgs {
	public int LogLevel { 
		get{ return _LogLevel; }
	}
	public string Message { 
		get{ return _Message; }
	}
	public string LogType { 
		get{ return _LogType; }
	}
	
	internal String Charset = null;
	// write accessors are internal.
	internal int _LogLevel = 0;
	/// <summary>
	/// Message and LogType stay null until assigned, so handlers may see null.
	/// </summary>
	internal string _Message = null;
	internal string _LogType = null;

	public CertmgrLogEventArgs(){}
}
}
