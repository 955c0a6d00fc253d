/*
 * Signal-only event data; its sole field is an internal Charset.
 */
using System;

namespace nsoftware.@async.RalsaZa{
	public class PipeclientReadyToSendEventArgs : EventArgs {
	
		
		internal string Charset = null;
		
		public PipeclientReadyToSendEventArgs() {}
	}
}
