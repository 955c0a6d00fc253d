/*
 * Carries an error code and description to OnError handlers. The fields are set inside the
 * assembly and read through getter-only properties.
 */
using System.Threading;
using TlsHandshake;

namespace nsoftware.@async.IPWorks {
	public class TraceRouteErrorEventArgs : AsyncEventArgs {

		internal string Charset;
		internal int _ErrorCode; 	

		internal string _Description; 	

		public TraceRouteErrorEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {
		}

		public int ErrorCode { get {
			return _ErrorCode;
		} }	

		public string Description { get {
			return _Description;
		} }	

	}
}
