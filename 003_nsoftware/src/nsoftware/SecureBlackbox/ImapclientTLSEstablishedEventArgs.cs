/*
 * Event data for an established TLS connection: read-only host, version, ciphersuite and
 * connection id, plus a settable Abort flag.
 */
namespace nsoftware.SecureBlackbox
{
	using System;

	public class ImapclientTLSEstablishedEventArgs : System.EventArgs
	{
		internal string Charset = null;
				internal string _Host = null;
				internal string _Version = null;
				internal string _Ciphersuite = null;
				internal byte[] _ConnectionId = null;
				internal bool _Abort = false;

		public String Host       { get { return _Host; } }
		public String Version       { get { return _Version; } }
		public String Ciphersuite       { get { return _Ciphersuite; } }
		/// <summary>
		/// The getter returns the stored array reference itself, so a handler that changes its
		/// bytes changes the field.
		/// </summary>
		public byte[] ConnectionId       { get { return _ConnectionId; } }
		/// <summary>
		/// The only writable member here; it starts as false.
		/// </summary>
		public bool Abort       { 
			get { return _Abort; }
			set { _Abort = value; }
		}


	}
}
