using System;
using System.ComponentModel;

using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {

	/// <summary>
	/// [DO NOT USE DIRECTLY. This class is intended to be used only as an "argument" for the event it's named for.] Provides information for the Error event.
	/// </summary>
	public class MailwriterErrorEventArgs: System.EventArgs {

		/// <summary>
		/// Internal and not exposed to handlers, unlike the read-only ErrorCode and Description.
		/// </summary>
		internal string Charset = null;
		/// <summary>
		/// Stays 0 and Description stays null unless set internally before raising.
		/// </summary>
		internal int _ErrorCode = 0;
		public int ErrorCode  { 
			get {
				return _ErrorCode;
			}
		}
		internal string _Description = null;
		public string Description  { 
			get {
				return _Description;
			}
		}

		public MailwriterErrorEventArgs() {
		}
	}
}
