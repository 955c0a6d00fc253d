/*
 * Carries a hop number, a name-resolution status code and the resolved host name to OnHopResolved
 * handlers. The fields are filled inside the assembly before dispatch and exposed read-only.
 */
using System.Threading;
using TlsHandshake;

namespace nsoftware.@async.IPWorks {
	public class TraceRouteHopResolvedEventArgs : AsyncEventArgs {

		internal string Charset;
		internal int _HopNumber; 
		internal int _StatusCode; 
		internal string _HopHostName; 	

		public TraceRouteHopResolvedEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {
		}

		public int HopNumber { get {
			return _HopNumber;
		} }	

		public int StatusCode { get {
			return _StatusCode;
		} }	

		public string HopHostName { get {
			return _HopHostName;
		} }	

	}
}
