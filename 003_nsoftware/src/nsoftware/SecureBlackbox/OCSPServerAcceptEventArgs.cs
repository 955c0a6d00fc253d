using System;

namespace nsoftware.SecureBlackbox{ 
	/// <summary>
	/// Fields are internal so the component fills them before raising the event; handlers see
	/// read-only address and port, and only Accept can be written back.
	/// </summary>
	public class OCSPServerAcceptEventArgs : EventArgs {
		internal String Charset;
    internal String _RemoteAddress;
		internal int _RemotePort;
		/// <summary>
		/// Defaults to false unless the component sets it before raising the event.
		/// </summary>
		internal bool _Accept;

		/// <summary>
		///   The IP address of the initiator of this connection.
		/// </summary>
		public string RemoteAddress
		{
			get
			{
				return _RemoteAddress;
			}
		}

		/// <summary>
		///   The port number of the initiator of this connection.
		/// </summary>
		public int RemotePort
		{
			get
			{
				return _RemotePort;
			}
		}

		/// <summary>
		///   This flag determines whether the connection should be accepted.
		/// </summary>
		public bool Accept
		{
			get
			{
				return _Accept;
			}
			set
			{
				_Accept = value;
			}
		}

	}
}
