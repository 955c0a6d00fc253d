/*
 * Hands end-of-transfer handlers one integer Direction, readable publicly and set through an
 * internal field.
 */
namespace nsoftware.IPWorks {
	using System;
	using System.Net.Sockets;

	public class FilemailerEndTransferEventArgs : EventArgs {
		internal string Charset = null;

		internal int _Direction = default(int);
		public int Direction { 
			get { return _Direction; }
		}
	}
}
