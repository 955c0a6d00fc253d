/*
 * Event data for an SFTP client error. It pairs a numeric ErrorCode with a text Description, and
 * handlers can only read both.
 */
using System;

namespace nsoftware.SecureBlackbox
{
	public class SFTPClientErrorEventArgs : System.EventArgs {
		internal String Charset;

      internal int _ErrorCode;
public int ErrorCode { get { return _ErrorCode; } }
      internal String _Description;
public String Description { get { return _Description; } }
public SFTPClientErrorEventArgs() {}
	}
}
