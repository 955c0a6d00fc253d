using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Arguments of the SupercoreIntercept event of HTTPServer. 
	/// </summary>
	public class HTTPServerSupercoreInterceptEventArgs : EventArgs
	{
		/// <summary>
		/// Only writable field here; the identifiers below are filled before the handler runs.
		/// </summary>
		internal string _charset;
		internal int _opId;
		internal string _id;
		internal object _obj;
		/// <summary>
		/// Id of the connection to identify the operation. 
		/// </summary>
		public int OpId 
		{
			get
			{
				return _opId;
			}
		}
		/// <summary>
		/// Id of the connection to identify the operation. 
		/// </summary>
		public string Id 
		{
			get
			{
				return _id;
			}
		}
		/// <summary>
		/// Id of the connection to identify the operation. 
		/// </summary>
		public object Obj
		{
			get
			{
				return _obj;
			}
		}
		/// <summary>
		/// The character set to be used for handling strings. 
		/// </summary>
		public string Charset 
		{
			get
			{
				return _charset;
			}
			// Lets the handler choose the character set used for strings in this exchange.
			set
			{
				_charset = value;
			}
		}
	}
}
