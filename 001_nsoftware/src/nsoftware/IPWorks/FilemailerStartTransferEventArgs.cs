/*
 * Hands start-of-transfer handlers a read-only integer Direction, set through an internal field.
 */
namespace nsoftware.IPWorks {
	using System;
	using System.Net.Sockets;

	public class FilemailerStartTransferEventArgs : EventArgs {
		internal string Charset = null;

		internal int _Direction = default(int);
		public int Direction { 
			get { return _Direction; }
		}
	}
}
