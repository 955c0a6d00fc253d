/*
 * FireWont sets OptionCode and Charset, then raises OnWont; handlers only read them.
 */
using System;


namespace nsoftware.IPWorks {
	public class TelnetWontEventArgs : EventArgs {

		public int @_OptionCode;
		public int OptionCode {
			get {
				return @_OptionCode;
			}
		}

		public String Charset;
	}
}
