/*
 * Event data for a successful authentication. It exposes no public values, only an internal
 * charset field.
 */
using System;

namespace nsoftware.SecureBlackbox
{
	public class SFTPClientAuthSucceededEventArgs : System.EventArgs {
		internal String Charset;

		public SFTPClientAuthSucceededEventArgs() {}
	}
}
