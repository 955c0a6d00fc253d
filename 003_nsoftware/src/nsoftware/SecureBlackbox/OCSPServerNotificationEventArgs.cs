using System;

namespace nsoftware.SecureBlackbox{ 
	/// <summary>
	/// Carries an identifier and parameter pair; their meaning depends on EventID.
	/// </summary>
	public class OCSPServerNotificationEventArgs : EventArgs {
		internal String Charset;
    internal String _EventID;
    internal String _EventParam;
		/// <summary>
		///   The identifier of the event being passed from the remote system.
		/// </summary>
		public string EventID
		{
			get
			{
				return _EventID;
			}
		}

		/// <summary>
		///   The parameter for the event being sent from the remote system.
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
