/*
 * Reports the outcome of an asynchronous TLS client operation: code in the assembly fills the
 * internal fields, while subscribers can only read ErrorCode and Description.
 */
using System;

namespace nsoftware.SecureBlackbox
{
	#region TLSClientAsyncEventsClasses

	public class TLSClientAsyncCompletedEventArgs : EventArgs
	{
		internal int _ErrorCode;
		public int ErrorCode { get { return _ErrorCode; } }

		internal String _Description;
		public String Description { get { return _Description; } }

		public TLSClientAsyncCompletedEventArgs() { }
	}
	#endregion
}
