/*
 * Shows the handler a prompt string. The handler can answer by setting NewPassword or decline by
 * setting Cancel, and these are the only two writable members.
 */
using System;

namespace nsoftware.SecureBlackbox
{
	public class SFTPClientPasswordChangeRequestEventArgs : System.EventArgs {
		internal String Charset;

      internal String _Prompt;
public String Prompt { get { return _Prompt; } }
      /// <summary>
      /// Holds null until something assigns it, because that is the default for a string field.
      /// </summary>
      internal String _NewPassword;
public String NewPassword { get { return _NewPassword; } set { _NewPassword = value; } }
      internal bool _Cancel;
public bool Cancel { get { return _Cancel; } set { _Cancel = value; } }
public SFTPClientPasswordChangeRequestEventArgs() {}
	}
}
