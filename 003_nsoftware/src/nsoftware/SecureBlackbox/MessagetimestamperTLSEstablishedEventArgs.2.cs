namespace nsoftware.SecureBlackbox {
	using System;

    using sbx220w = nsoftware.SBlackbox;

	/// <summary>
	///  Fires when a TLS handshake with Host successfully completes.
	/// </summary>
	public class MessagetimestamperTLSEstablishedEventArgs : EventArgs {

		internal string _Host;
		internal string _Version;
		internal string _Ciphersuite;
		/// <summary>
		/// Holds the array passed to FireTLSEstablished by reference.
		/// </summary>
		internal byte[] _ConnectionId;
		internal bool _Abort;
		public MessagetimestamperTLSEstablishedEventArgs() : base() {
		}
		/// <summary>
		///  Contains the host name this TLS session was initiated with/for.
		/// </summary>
		public string Host
		{
			get { return this._Host; }
		}

		/// <summary>
		///  Contains the text representation of the protocol version negotiated.
		/// </summary>
		public string Version
		{
			get { return this._Version; }
		}

		/// <summary>
		///  Contains the text identifier of the current ciphersuite.
		/// </summary>
		public string Ciphersuite
		{
			get { return this._Ciphersuite; }
		}

		/// <summary>
		///  Contains the unique random identifier of this session.
		/// </summary>
		public byte[] ConnectionId
		{
			// Each read returns a new copy, so a handler that changes the bytes cannot alter the
			// stored identifier; null stays null.
			get { return ((byte[])(this._ConnectionId == null ? null : (byte[])this._ConnectionId.Clone())); }
		}

		/// <summary>
		/// Seeded from abort[0] and written back after handlers run, even if one threw.
		/// </summary>
		public bool Abort
		{
			get { return this._Abort; }
			set { this._Abort = value; }
		}

		/// @cond NODOC
		public string Charset { set; get; }
		/// @endcond
	}
}
