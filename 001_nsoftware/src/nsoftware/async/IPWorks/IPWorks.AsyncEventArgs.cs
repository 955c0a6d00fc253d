namespace nsoftware.@async.IPWorks {

	using System;
	using System.Threading;

	public class AsyncEventArgs : EventArgs
	{
		/// <summary>
		/// The CancellationToken for the event.
		/// </summary>
		public CancellationToken CancellationToken { get; }

		/// <summary>
		/// Main constructor.
		/// </summary>
		public AsyncEventArgs (CancellationToken cancellationToken)
		{
			// Set only here; the property has no setter, so handlers cannot swap the token.
			this.CancellationToken = cancellationToken;
		}
	}
}
