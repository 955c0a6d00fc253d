/*
 * Event data with host, version, cipher suite and connection id, read-only to handlers, plus a
 * writable Abort flag.
 */
using System;
namespace nsoftware.SecureBlackbox {
	public class DCAuthTLSEstablishedEventArgs : EventArgs 
	{
		internal string Charset;
		internal string _Host;
		internal string _Version;
		internal string _Ciphersuite;
		internal byte[] _ConnectionId;
		internal bool _Abort;
		public string Host
		{
			get { return _Host; }
		}
		public string Version
		{
			get { return _Version; }
		}
		public string Ciphersuite
		{
			get { return _Ciphersuite; }
		}
		/// <summary>
		/// Returns the stored array itself, not a copy, so element changes are shared with every
		/// holder.
		/// </summary>
		public byte[] ConnectionId
		{
			get { return _ConnectionId; }
		}
		public bool Abort
		{
			get { return _Abort; }
			set
			{
				_Abort = value;
			}
		}
	}
}
