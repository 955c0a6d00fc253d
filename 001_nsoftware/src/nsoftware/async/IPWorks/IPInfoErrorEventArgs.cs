/*
 * Reports an error code and its description to event handlers through get-only properties whose
 * internal fields are set within the assembly.
 */
using System;
using System.Threading;

namespace nsoftware.@async.IPWorks {
	public class IPInfoErrorEventArgs : AsyncEventArgs {
		public IPInfoErrorEventArgs(CancellationToken cancellationToken): base(cancellationToken) { }
		internal String Charset;
		internal int _ErrorCode;
		public int ErrorCode { get { return _ErrorCode; } }
		internal string _Description;
		public string Description { get { return _Description; } }
	}
}
