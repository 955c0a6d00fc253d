/*
 * Carries one hop's number, host address and duration to OnHop handlers, along with the base
 * cancellation token. The values are filled internally and exposed read-only.
 */
using System.Threading;
using TlsHandshake;

namespace nsoftware.@async.IPWorks {
	public class TraceRouteHopEventArgs : AsyncEventArgs {

		internal string Charset;
		internal int _HopNumber; 	

		internal string _HostAddress; 	

		internal int _Duration; 	

		public TraceRouteHopEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {
		}

		public int HopNumber { get {
			return _HopNumber;
		} }	

		public string HostAddress { get {
			return _HostAddress;
		} }	

		public int Duration { get {
			return _Duration;
		} }	

	}
}
