/*
 * Event-argument classes for a GISB sender component, one per event: connect, disconnect, start,
 * progress and end of a transfer, errors, header lines, log output, cookies and TLS status and
 * server authentication. Each object holds internal fields with defaults (null, 0 or false) that
 * code in the same assembly fills in before raising the event; handlers see them through get-only
 * properties. Byte-array fields have a matching string property that passes the bytes and the
 * object's Charset to ibe160C.Kb.U on every read. Only Accept has a setter, so it is the one value
 * a handler can write back.
 */
namespace nsoftware.InEDI {
using System;
using System.ComponentModel;

// **************************************
// GisbsenderConnectedEventArgs
// **************************************
public class GisbsenderConnectedEventArgs : EventArgs {

	/// <summary>
	/// Internal, so only this assembly can set it; no property of this class reads it.
	/// </summary>
	internal string Charset = null;
	/// <summary>
	/// Defaults to 0, so a handler sees 0 wherever the field was not assigned before the event
	/// fired.
	/// </summary>
	internal int _StatusCode = 0;
	internal string _Description = null;

	public GisbsenderConnectedEventArgs() { }

	public int StatusCode { 
		get { return _StatusCode; } 
	}

	public string Description { 
		get { return _Description; } 
	}
} // GisbsenderConnectedEventArgs

// **************************************
// GisbsenderDisconnectedEventArgs
// **************************************
public class GisbsenderDisconnectedEventArgs : EventArgs {

	internal string Charset = null;
	internal int _StatusCode = 0;
	internal string _Description = null;

	public GisbsenderDisconnectedEventArgs() { }

	public int StatusCode { 
		get { return _StatusCode; } 
	}

	public string Description { 
		get { return _Description; } 
	}
} // GisbsenderDisconnectedEventArgs

// **************************************
// GisbsenderEndTransferEventArgs
// **************************************
public class GisbsenderEndTransferEventArgs : EventArgs {

	internal string Charset = null;
	/// <summary>
	/// A plain int with no range check; StartTransfer and Transfer carry the same field.
	/// </summary>
	internal int _Direction = 0;

	public GisbsenderEndTransferEventArgs() { }

	public int Direction { 
		get { return _Direction; } 
	}
} // GisbsenderEndTransferEventArgs

// **************************************
// GisbsenderErrorEventArgs
// **************************************
public class GisbsenderErrorEventArgs : EventArgs {

	internal string Charset = null;
	/// <summary>
	/// Left at 0 unless assigned; the class does not interpret the code or tie it to Description.
	/// </summary>
	internal int _ErrorCode = 0;
	internal string _Description = null;

	public GisbsenderErrorEventArgs() { }

	public int ErrorCode { 
		get { return _ErrorCode; } 
	}

	public string Description { 
		get { return _Description; } 
	}
} // GisbsenderErrorEventArgs

// **************************************
// GisbsenderHeaderEventArgs
//  Fired every time a header line comes in.
// **************************************
public class GisbsenderHeaderEventArgs : EventArgs {

	internal string Charset = null;
	/// <summary>
	/// Kept as the two raw strings, with no splitting or trimming done in this class.
	/// </summary>
	internal string _Field = null;
	internal string _Value = null;

	public GisbsenderHeaderEventArgs() { }

	public string Field { 
		get { return _Field; } 
	}

	public string Value { 
		get { return _Value; } 
	}
} // GisbsenderHeaderEventArgs

// **************************************
// GisbsenderLogEventArgs
// **************************************
public class GisbsenderLogEventArgs : EventArgs {

	/// <summary>
	/// Read by the LogMessage getter; while it is null, LogMessage passes null to Kb.U.
	/// </summary>
	internal string Charset = null;
	internal string _LogType = null;
	internal byte[] _LogMessageB = null;

	public GisbsenderLogEventArgs() { }

	public string LogType { 
		get { return _LogType; } 
	}

	/// <summary>
	/// Returns the stored array itself, not a copy, so any change a handler makes is seen by
	/// everything else holding that array.
	/// </summary>
	public byte[] LogMessageB { 
		get { return _LogMessageB; } 
	}

	/// <summary>
	/// Nothing is cached: each read calls Kb.U again with the current bytes and Charset.
	/// </summary>
	public string LogMessage { 
		get { return ibe160C.Kb.U(_LogMessageB, Charset); }
	}
} // GisbsenderLogEventArgs

// **************************************
// GisbsenderSetCookieEventArgs
//  Fired when a new cookie is received.
// **************************************
public class GisbsenderSetCookieEventArgs : EventArgs {

	internal string Charset = null;
	internal string _Name = null;
	internal string _Value = null;
	/// <summary>
	/// Stored exactly as received; nothing here parses it as a date.
	/// </summary>
	internal string _Expires = null;
	internal string _Domain = null;
	internal string _Path = null;
	/// <summary>
	/// False unless set, so an unset flag reads the same as a cookie that is not secure.
	/// </summary>
	internal bool _Secure = false;

	public GisbsenderSetCookieEventArgs() { }

	public string Name { 
		get { return _Name; } 
	}

	public string Value { 
		get { return _Value; } 
	}

	public string Expires { 
		get { return _Expires; } 
	}

	public string Domain { 
		get { return _Domain; } 
	}

	public string Path { 
		get { return _Path; } 
	}

	public bool Secure { 
		get { return _Secure; } 
	}
} // GisbsenderSetCookieEventArgs

// **************************************
// GisbsenderSSLServerAuthenticationEventArgs
//  Fired after the server presents its certificate to the client.
// **************************************
public class GisbsenderSSLServerAuthenticationEventArgs : EventArgs {

	internal string Charset = null;
	internal byte[] _CertEncodedB = null;
	internal string _CertSubject = null;
	internal string _CertIssuer = null;
	internal string _Status = null;
	/// <summary>
	/// Starts false, so a handler that leaves it untouched keeps the value false.
	/// </summary>
	internal bool _Accept = false;

	public GisbsenderSSLServerAuthenticationEventArgs() { }

	public byte[] CertEncodedB { 
		get { return _CertEncodedB; } 
	}

	/// <summary>
	/// Works like LogMessage: each read calls Kb.U on CertEncodedB with Charset.
	/// </summary>
	public string CertEncoded { 
		get { return ibe160C.Kb.U(_CertEncodedB, Charset); }
	}

	public string CertSubject { 
		get { return _CertSubject; } 
	}

	public string CertIssuer { 
		get { return _CertIssuer; } 
	}

	public string Status { 
		get { return _Status; } 
	}

	/// <summary>
	/// The setter lets the handler record its decision on this shared object after inspecting the
	/// certificate fields.
	/// </summary>
	public bool Accept { 
		get { return _Accept; } 
		set { _Accept = value; }
	}
} // GisbsenderSSLServerAuthenticationEventArgs

// **************************************
// GisbsenderSSLStatusEventArgs
//  Shows the progress of the secure connection.
// **************************************
public class GisbsenderSSLStatusEventArgs : EventArgs {

	internal string Charset = null;
	internal string _Message = null;

	public GisbsenderSSLStatusEventArgs() { }

	public string Message { 
		get { return _Message; } 
	}
} // GisbsenderSSLStatusEventArgs

// **************************************
// GisbsenderStartTransferEventArgs
// **************************************
public class GisbsenderStartTransferEventArgs : EventArgs {

	internal string Charset = null;
	internal int _Direction = 0;

	public GisbsenderStartTransferEventArgs() { }

	public int Direction { 
		get { return _Direction; } 
	}
} // GisbsenderStartTransferEventArgs

// **************************************
// GisbsenderTransferEventArgs
//  Gives statistics about the progress of a transfer.
// **************************************
public class GisbsenderTransferEventArgs : EventArgs {

	internal string Charset = null;
	internal int _Direction = 0;
	/// <summary>
	/// A long, so counts above int.MaxValue (2,147,483,647) fit; a 3,000,000,000-byte transfer
	/// would overflow an int.
	/// </summary>
	internal long _BytesTransferred = (long) 0;
	/// <summary>
	/// No range is enforced here, so this class does not keep the value within 0 to 100.
	/// </summary>
	internal int _PercentDone = 0;
	internal byte[] _TextB = null;

	public GisbsenderTransferEventArgs() { }

	public int Direction { 
		get { return _Direction; } 
	}

	public long BytesTransferred { 
		get { return _BytesTransferred; } 
	}

	public int PercentDone { 
		get { return _PercentDone; } 
	}

	public byte[] TextB { 
		get { return _TextB; } 
	}

	/// <summary>
	/// Each read calls Kb.U on TextB with Charset again, without caching.
	/// </summary>
	public string Text { 
		get { return ibe160C.Kb.U(_TextB, Charset); }
	}
} // GisbsenderTransferEventArgs
}
