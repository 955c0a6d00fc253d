/*
 * Passes a signing request out to a handler. The operation id, hash algorithm, parameters and data
 * are read-only, and the handler returns its result by setting SignedData.
 */
using System;

namespace nsoftware.SecureBlackbox
{
	public class SFTPClientExternalSignEventArgs : System.EventArgs {
		internal String Charset;

      internal String _OperationId;
public String OperationId { get { return _OperationId; } }
      internal String _HashAlgorithm;
public String HashAlgorithm { get { return _HashAlgorithm; } }
      internal String _Pars;
public String Pars { get { return _Pars; } }
      internal String _Data;
public String Data { get { return _Data; } }
      internal String _SignedData;
/// <summary>
/// This is the only settable member. A value written here stays on this object, where the code that
/// raised the event can read it.
/// </summary>
public String SignedData { get { return _SignedData; } set { _SignedData = value; } }
public SFTPClientExternalSignEventArgs() {}
	}
}
