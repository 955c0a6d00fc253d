namespace nsoftware.SecureBlackbox {
	using System;

    using sbx220w = nsoftware.SBlackbox;

	/// <summary>
	///  Fires when a new TLS handshake is initiated, before the handshake commences.
	/// </summary>
	public class MessagetimestamperTLSHandshakeEventArgs : EventArgs {

		internal string _Host;
		internal bool _Abort;
		public MessagetimestamperTLSHandshakeEventArgs() : base() {
		}
		public string Host
		{
			get { return this._Host; }
		}

		/// <summary>
		/// Seeded from abort[0]; FireTLSHandshake writes the final value back, even after a handler
		/// exception.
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
