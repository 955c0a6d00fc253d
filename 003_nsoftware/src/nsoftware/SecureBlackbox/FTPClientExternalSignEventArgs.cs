/*
 * Event argument for an external signing step. Handlers read the operation id, hash algorithm,
 * parameters and data, all read-only. They hand their answer back by setting SignedData, the only
 * writable property here.
 */
using System;

namespace nsoftware.SecureBlackbox
{
	public class FTPClientExternalSignEventArgs : System.EventArgs
	{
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
    	public String SignedData { get { return _SignedData; } set { _SignedData = value; } }

		public FTPClientExternalSignEventArgs() : base () {}

	} // class FTPClientExternalSignEventArgs

} // namespace nsoftware.SecureBlackbox
