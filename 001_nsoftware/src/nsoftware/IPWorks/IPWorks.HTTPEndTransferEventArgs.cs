/*
 * Event data exposing one read-only integer transfer direction.
 */
using System;
namespace nsoftware.IPWorks {
	public class HTTPEndTransferEventArgs : EventArgs
	{
		internal string Charset;
		internal int _Direction;

		public int Direction { get { return _Direction; } }
	}
}
