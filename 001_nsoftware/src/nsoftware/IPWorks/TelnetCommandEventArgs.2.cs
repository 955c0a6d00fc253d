/*
 * FireCommand fills CommandCode and Charset before passing this to OnCommand handlers.
 */
using System;


namespace nsoftware.IPWorks {
	public class TelnetCommandEventArgs : EventArgs {

		public int @_CommandCode;
		public int CommandCode {
			get {
				return @_CommandCode;
			}
		}

		public String Charset;
	}
}
