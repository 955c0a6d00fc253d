using System;

namespace nsoftware.@async.IPWorks
{
	public class WsserverErrorEventArgs : EventArgs
	{
		public string ConnectionId
		{
			get
			{
				return this._ConnectionId;
			}
		}

		public int ErrorCode
		{
			get
			{
				return this._ErrorCode;
			}
		}

		public string Description
		{
			get
			{
				return this._Description;
			}
		}

		internal String Charset = null;

		internal string _ConnectionId = null;
		/// <summary>
		/// Returned unchanged by ErrorCode; stays 0 if never assigned.
		/// </summary>
		internal int _ErrorCode = 0;
		internal string _Description = null;

		public WsserverErrorEventArgs()
		{
		}
	}
}
