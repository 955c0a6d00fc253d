/*
 * Event data exposing received bytes, an end-of-line flag and a text form of those bytes.
 */
using System;
using iip220n;

namespace nsoftware.@async.RalsaZa{
	public class PipeclientDataInEventArgs : EventArgs {
	
		public byte[] TextB {
			get { return _TextB; }
		}
		public string Text {
			// Recomputed from TextB and Charset through uJ.H on every read; nothing is cached.
			get { return uJ.H(TextB, Charset); }
		}
		public bool EOL {
			get { return _EOL; }
		}
		
		internal string Charset = null;
		internal byte[] _TextB = null;
		internal bool _EOL = false;
		internal static char[] D;
		
		public PipeclientDataInEventArgs() {}
	}
}
