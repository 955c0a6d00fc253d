using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Arguments of the FileError event of HTTPServer. 
	/// </summary>
	public class HTTPServerFileErrorEventArgs : EventArgs
	{
		internal string Charset;
		internal long _ConnectionID;
		internal string _FileName;
		/// <summary>
		/// Error code for the file operation on FileName.
		/// </summary>
		internal int _ErrorCode;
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
		/// Name of the file. 
		/// </summary>
		public string FileName 
		{
			get
			{
				return _FileName;
			}
		}
		/// <summary>
		/// Error code. 
		/// </summary>
		public int ErrorCode 
		{
			get
			{
				return _ErrorCode;
			}
		}
	}
}
