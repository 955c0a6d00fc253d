/*
 * Read-only event data pairing a Direction value with a Message string, both filled in through the
 * internal fields.
 */
namespace nsoftware.@async.IPWorks {
	using System;
	using System.Runtime.InteropServices.ComTypes;
	using System.Threading;

	public class SMTPPITrailEventArgs : AsyncEventArgs {
		internal String Charset;
		internal int _Direction;
		internal String _Message;

		public SMTPPITrailEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {
		}

		public int Direction { get { return _Direction; } }

		public String Message { get { return _Message; } }

	}
}
