/*
 * Event data exposing a single read-only integer transfer direction.
 */
using System;
namespace nsoftware.IPWorks {
	public class HTTPStartTransferEventArgs : EventArgs
	{
		internal string Charset;
		internal int _Direction;

		public int Direction { get { return _Direction; } }
	}
}
