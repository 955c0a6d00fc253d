/*
 * Tells event handlers that a request finished, giving its id, a status code and a description
 * through get-only properties backed by internal fields set within the assembly.
 */
using System;
using System.Threading;

namespace nsoftware.@async.IPWorks {
	public class IPInfoRequestCompleteEventArgs : AsyncEventArgs {
		public IPInfoRequestCompleteEventArgs(CancellationToken cancellationToken): base(cancellationToken) { }
		internal String Charset;
		internal int _RequestId;
		public int RequestId { get { return _RequestId; } }
		internal int _StatusCode;
		public int StatusCode { get { return _StatusCode; } }
		internal string _Description;
		public string Description { get { return _Description; } }
	}
}
