/*
 * Carries the result code and text message of a finished asynchronous SFTP client operation as
 * read-only event data.
 */
using System;

namespace nsoftware.SecureBlackbox
{
	public class SFTPClientAsyncCompletedEventArgs : System.EventArgs {
	  /// <summary>
	  /// Internal, so only code in this assembly can set it. Handlers read it through ErrorCode.
	  /// </summary>
	  internal int _ErrorCode;
public int ErrorCode { get { return _ErrorCode; } }
	  internal String _Description;
public String Description { get { return _Description; } }
public SFTPClientAsyncCompletedEventArgs() {}
	}
}
