/*
 * Read-only event data for an SMTP connection status change: an event name, a numeric status code
 * and a description, filled in through the internal fields.
 */
namespace nsoftware.@async.IPWorks {
	using System;
	using System.Runtime.InteropServices.ComTypes;
	using System.Threading;

	public class SMTPConnectionStatusEventArgs : AsyncEventArgs {
		internal String Charset;
		internal String _ConnectionEvent;
		internal int _StatusCode;
		internal String _Description;

		public SMTPConnectionStatusEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {
		}

		public String ConnectionEvent { get { return _ConnectionEvent; } }

		public int StatusCode { get { return _StatusCode; } }

		public String Description { get { return _Description; } }

	}
}
