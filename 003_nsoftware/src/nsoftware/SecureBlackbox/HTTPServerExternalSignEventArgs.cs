using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Arguments of the ExternalSign event of HTTPServer. 
	/// </summary>
	public class HTTPServerExternalSignEventArgs : EventArgs
	{
		internal string Charset;
		internal long _ConnectionID;
		internal string _OperationId;
		internal string _HashAlgorithm;
		internal string _Pars;
		internal string _Data;
		/// <summary>
		/// The only writable field: the handler puts here the signature it produced over Data using
		/// HashAlgorithm and Pars.
		/// </summary>
		internal string _SignedData;
		/// <summary>
		/// Transport assigned ID. 
		/// </summary>
		public long ConnectionID 
		{
			get
			{
				return _ConnectionID;
			}
		}
		/// <summary>
		/// Operation identifier. 
		/// </summary>
		public string OperationId 
		{
			get
			{
				return _OperationId;
			}
		}
		/// <summary>
		/// Hash algorithm to use. 
		/// </summary>
		public string HashAlgorithm 
		{
			get
			{
				return _HashAlgorithm;
			}
		}
		/// <summary>
		/// Optional hash parameters. 
		/// </summary>
		public string Pars 
		{
			get
			{
				return _Pars;
			}
		}
		/// <summary>
		/// Data to be signed. 
		/// </summary>
		public string Data 
		{
			get
			{
				return _Data;
			}
		}
		/// <summary>
		/// An externally-produced signature. 
		/// </summary>
		public string SignedData 
		{
			get
			{
				return _SignedData;
			}
			set
			{
				_SignedData = value;
			}
		}
	}
}
