/*
 * Carries a connection event's name, numeric status code and description to handlers as read-only
 * properties backed by internal fields.
 */
namespace nsoftware.IPWorks {
	using System;
	using System.ComponentModel;
	using System.Net.Sockets;

	public class FilemailerConnectionStatusEventArgs : EventArgs {
		internal string Charset = null;

		internal string _ConnectionEvent = default(string);
		public string ConnectionEvent { 
			get { return _ConnectionEvent; }
		}

		/// <summary>
		/// StatusCode reads 0 until code in the assembly assigns this field.
		/// </summary>
		internal int _StatusCode = default(int);
		public int StatusCode { 
			get { return _StatusCode; }
		}

		internal string _Description = default(string);
		public string Description { 
			get { return _Description; }
		}
	}
}
