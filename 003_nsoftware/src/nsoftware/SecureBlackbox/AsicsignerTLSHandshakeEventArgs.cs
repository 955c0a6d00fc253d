/*
 * Event data for a TLS handshake. Host is read-only to handlers. Abort is a writable flag that
 * starts false and stays false unless a handler sets it.
 */
using System;

using sbx220w;

namespace nsoftware.SecureBlackbox
{
	public class AsicsignerTLSHandshakeEventArgs : System.EventArgs
	{
		internal string Charset = null;

		public string Host
		{
			get
			{
				return _Host;
			}
		}
		internal string _Host = (string)null;

		public bool Abort
		{
			get
			{
				return _Abort;
			}
			set
			{
				_Abort = value;
			}
		}
		internal bool _Abort = (bool)false;

    public AsicsignerTLSHandshakeEventArgs() : base()
    {


    }
	}
}
