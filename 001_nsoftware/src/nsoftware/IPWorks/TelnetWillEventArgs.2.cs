/*
 * FireWill sets OptionCode and Charset, then raises OnWill; handlers only read them.
 */
using System;


namespace nsoftware.IPWorks {
	public class TelnetWillEventArgs : EventArgs {

		public int @_OptionCode;
		public int OptionCode {
			get {
				return @_OptionCode;
			}
		}

		public String Charset;
	}
}
