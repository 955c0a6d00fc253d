/*
 * Event data pairing a connection event name with a status code and description; fields are set
 * inside the assembly and read through getters.
 */
using System;
namespace nsoftware.IPWorks {
	public class HTTPConnectionStatusEventArgs : EventArgs
	{
		internal string Charset;
		internal string _ConnectionEvent;
		internal int _StatusCode;
		internal string _Description;

		public string ConnectionEvent { get { return _ConnectionEvent; } }
		public int StatusCode { get { return _StatusCode; } }
		public string Description { get { return _Description; } }
	}
}
