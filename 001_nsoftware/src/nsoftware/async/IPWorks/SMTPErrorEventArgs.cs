/*
 * Read-only event data for an SMTP error: a numeric error code and its description, set internally
 * before handlers see them.
 */
namespace nsoftware.@async.IPWorks {
	using System;
	using System.Runtime.InteropServices.ComTypes;
	using System.Threading;

	public class SMTPErrorEventArgs : AsyncEventArgs {
		internal String Charset;
		internal int _ErrorCode;
		internal String _Description;

		public SMTPErrorEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {
		}

		public int ErrorCode { get { return _ErrorCode; } }

		public String Description { get { return _Description; } }

	}
}
