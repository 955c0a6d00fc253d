using System;

namespace nsoftware.@async.IPWorks
{
	/// <summary>
	/// Handlers see read-only values. ConnectionId and Message read as null until internal code
	/// assigns them.
	/// </summary>
	public class WsserverSSLStatusEventArgs : EventArgs
	{
		public string ConnectionId
		{
			get
			{
				return this._ConnectionId;
			}
		}

		public string Message
		{
			get
			{
				return this._Message;
			}
		}

		internal String Charset = null;

		internal string _ConnectionId = null;
		internal string _Message = null;

		public WsserverSSLStatusEventArgs()
		{
		}
	}
}
