/*
 * Event data with no public properties; it holds only an internal Charset.
 */
using System;

namespace nsoftware.@async.RalsaZa{
	public class PipeclientConnectedEventArgs : EventArgs {
	
		
		internal string Charset = null;
		
		public PipeclientConnectedEventArgs() {}
	}
}
