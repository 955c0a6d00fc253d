using System;

namespace nsoftware.@async.IPWorks
{
	public class WsserverLogEventArgs : EventArgs
	{
		public string ConnectionId
		{
			get
			{
				return this._ConnectionId;
			}
		}

		public int LogLevel
		{
			get
			{
				return this._LogLevel;
			}
		}

		public string Message
		{
			get
			{
				return this._Message;
			}
		}

		public string LogType
		{
			get
			{
				return this._LogType;
			}
		}

		internal String Charset = null;

		internal string _ConnectionId = null;
		/// <summary>
		/// Returned unchanged by LogLevel; stays 0 if never assigned.
		/// </summary>
		internal int _LogLevel = 0;
		internal string _Message = null;
		internal string _LogType = null;

		public WsserverLogEventArgs()
		{
		}
	}
}
