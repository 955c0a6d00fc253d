/*
 * Event data carrying a single TLS status Message string, readable but not settable by handlers.
 */
namespace nsoftware.@async.IPWorks {
	using System;
	using System.Runtime.InteropServices.ComTypes;
	using System.Threading;

	public class SMTPSSLStatusEventArgs : AsyncEventArgs {
		internal String Charset;
		internal String _Message;

		public SMTPSSLStatusEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {
		}

		public String Message { get { return _Message; } }

	}
}
