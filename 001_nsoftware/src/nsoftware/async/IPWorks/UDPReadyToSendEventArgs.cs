/*
 * Carries no data beyond the cancellation token handed to the base class.
 */
using System;

namespace nsoftware.@async.IPWorks {

    public class UDPReadyToSendEventArgs : AsyncEventArgs {
		internal String Charset; 

    public UDPReadyToSendEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {}
  }

}
