using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Arguments of the PatchRequest event of HTTPServer. 
	/// </summary>
	public class HTTPServerPatchRequestEventArgs : EventArgs
	{
		internal string Charset;
		internal long _ConnectionID;
		internal string _URI;
		/// <summary>
		/// The handler sets this to report whether it handled PATCH.
		/// </summary>
		internal bool _Handled;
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
		/// Requested resource URI. 
		/// </summary>
		public string URI 
		{
			get
			{
				return _URI;
			}
		}
		/// <summary>
		/// Fill this parameter with the request handling status. 
		/// </summary>
		public bool Handled 
		{
			get
			{
				return _Handled;
			}
			set
			{
				_Handled = value;
			}
		}
	}
}
