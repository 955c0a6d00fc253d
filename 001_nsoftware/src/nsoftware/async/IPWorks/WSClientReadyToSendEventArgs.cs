/*
 * Event data that carries nothing beyond the cancellation token passed to the base class and the
 * Charset field.
 */
using System.Threading;
using Common;

namespace nsoftware.@async.IPWorks {

	public class WSClientReadyToSendEventArgs : AsyncEventArgs {

		internal string Charset;

		// constructor 
		public WSClientReadyToSendEventArgs(CancellationToken cancellationToken): base(cancellationToken) {
		}

	}

}
