/*
 * Passes a trail message and its integer direction to handlers as read-only properties, each
 * backed by an internal field.
 */
namespace nsoftware.IPWorks {
	using System;
	using System.Net.Sockets;

	public class FilemailerPITrailEventArgs : EventArgs {
		internal string Charset = null;

		internal int _Direction = default(int);
		public int Direction { 
			get { return _Direction; }
		}

		internal string _Message = default(string);
		public string Message { 
			get { return _Message; }
		}
	}
}
