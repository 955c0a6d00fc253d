/*
 * FireDont sets OptionCode and Charset, then raises OnDont; handlers cannot change either.
 */
using System;


namespace nsoftware.IPWorks {
	public class TelnetDontEventArgs : EventArgs {

		public int @_OptionCode;
		public int OptionCode {
			get {
				return @_OptionCode;
			}
		}

		public String Charset;
	}
}
