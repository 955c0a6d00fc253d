/*
 * Event data carrying a single Address string, which handlers can read but not change.
 */
namespace nsoftware.@async.IPWorks {
	using System;
	using System.Runtime.InteropServices.ComTypes;
	using System.Threading;

	public class SMTPExpandEventArgs : AsyncEventArgs {
		internal String Charset;
		internal String _Address;

		public SMTPExpandEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {
		}

		public String Address { get { return _Address; } }

	}
}
