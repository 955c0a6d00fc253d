/*
 * Event data with no public properties, carrying only an internal Charset field.
 */
using System;

namespace nsoftware.@async.RalsaZa{
	public class PipeclientDisconnectedEventArgs : EventArgs {
	
		
		internal string Charset = null;
		
		public PipeclientDisconnectedEventArgs() {}
	}
}
