/*
 * Packages a closed connection's identifier, status code and description for handlers as read-only
 * properties over internal fields.
 */
using System;

namespace nsoftware.@async.IPWorks
{
	public class WsserverDisconnectedEventArgs : EventArgs
	{
		public string ConnectionId
		{
			get
			{
				return this._ConnectionId;
			}
		}

		public int StatusCode
		{
			get
			{
				return this._StatusCode;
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
		/// Returned unchanged by StatusCode; stays 0 if never assigned.
		/// </summary>
		internal int _StatusCode = 0;
		internal string _Description = null;

		public WsserverDisconnectedEventArgs()
		{
		}
	}
}
