/*
 * Event data holding only a Direction value, which handlers can read but not change.
 */
namespace nsoftware.@async.IPWorks {
	using System;
	using System.Runtime.InteropServices.ComTypes;
	using System.Threading;

	public class SMTPEndTransferEventArgs : AsyncEventArgs {
		internal String Charset;
		internal int _Direction;

		public SMTPEndTransferEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {
		}

		public int Direction { get { return _Direction; } }

	}
}
