using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Arguments of the Notification event of HTTPServer. 
	/// </summary>
	public class HTTPServerNotificationEventArgs : EventArgs
	{
		internal string Charset;
		internal string _EventID;
		/// <summary>
		/// Its meaning depends on EventID.
		/// </summary>
		internal string _EventParam;
		/// <summary>
		/// Event ID. 
		/// </summary>
		public string EventID 
		{
			get
			{
				return _EventID;
			}
		}
		/// <summary>
		/// Event context, any kind of additional information that was associated with the ID. 
		/// </summary>
		public string EventParam 
		{
			get
			{
				return _EventParam;
			}
		}
	}
}
