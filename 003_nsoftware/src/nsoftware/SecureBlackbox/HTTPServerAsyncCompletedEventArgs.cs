using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Arguments of the AsyncCompleted event of HTTPServer. 
	/// </summary>
	public class HTTPServerAsyncCompletedEventArgs : EventArgs
	{
		/// <summary>
		/// Zero means success, with an empty Description.
		/// </summary>
		internal int _ErrorCode;
		internal string _Description;
		/// <summary>
		/// Error code, or 0 for a successful connection. 
		/// </summary>
		public int ErrorCode 
		{
			get
			{
				return _ErrorCode;
			}
		}
		/// <summary>
		/// Description of the error, or an empty string for a successful connection. 
		/// </summary>
		public string Description 
		{
			get
			{
				return _Description;
			}
		}
	}
}
