/*
 * Event data for an external signing step: operation id, hash algorithm, parameters, method
 * parameters and data are read-only to handlers, while SignedData is the one value a handler can
 * write back.
 */
using System;
namespace nsoftware.SecureBlackbox {
	public class DCAuthExternalSignEventArgs : EventArgs 
	{
		internal string Charset;
		internal string _OperationId;
		internal string _HashAlgorithm;
		internal string _Pars;
		internal string _MethodPars;
		internal string _Data;
		internal string _SignedData;
		public string OperationId
		{
			get { return _OperationId; }
		}
		public string HashAlgorithm
		{
			get { return _HashAlgorithm; }
		}
		public string Pars
		{
			get { return _Pars; }
		}
		public string MethodPars
		{
			get { return _MethodPars; }
		}
		public string Data
		{
			get { return _Data; }
		}
		public string SignedData
		{
			get { return _SignedData; }
			// The setter stores the handler's string unchanged in _SignedData.
			set
			{
				_SignedData = value;
			}
		}
	}
}
