namespace nsoftware.SecureBlackbox {
	using System;

	/**
	<summary>Information about a TLS server handshake in progress.</summary>
	*/
	public class MessageTimestamperTLSHandshakeEventArgs : EventArgs {
		internal string Charset;
		/**
		<summary>The target host</summary>
		*/
		internal string _Host;
		/**
		<summary>Set this to true to close the connection after the event returns</summary>
		*/
		internal bool _Abort;
		/**
		<summary>The target host</summary>
		*/
		public string Host
		{
			get {
				return this._Host;
			}
		}

		/**
		<summary>Set this to true to close the connection after the event returns</summary>
		*/
		public bool Abort
		{
			get {
				return this._Abort;
			}
			// A new instance starts with this false; setting it to true closes the connection
			// after the event returns.
			set {
				this._Abort = value;
			}
		}

		/* This constructor needed only for testing. You should never have to instantiate this class in normal use of the .NET component. */
		public MessageTimestamperTLSHandshakeEventArgs() {
		}
	}
}
