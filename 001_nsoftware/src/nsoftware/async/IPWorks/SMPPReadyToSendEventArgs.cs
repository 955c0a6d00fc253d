using System;

#pragma warning disable CS1591

namespace nsoftware.@async.IPWorks {

	/// <summary>   SMPPReadyToSendEventArgs type. </summary>
	public class SMPPReadyToSendEventArgs : AsyncEventArgs {

		/// <summary>   The character set to be used for string parameters.</summary>
		internal String Charset;

		/// <summary>
		/// Carries no data of its own; only the cancellation token reaches the base.
		/// </summary>
		public SMPPReadyToSendEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {
		}
		
	}
}
