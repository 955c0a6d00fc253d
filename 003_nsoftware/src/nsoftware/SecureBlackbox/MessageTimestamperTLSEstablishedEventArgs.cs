namespace nsoftware.SecureBlackbox {
	using System;

	/**
	<summary>Fires when a TLS handshake completes successfully (as a client) </summary>
	*/
	public class MessageTimestamperTLSEstablishedEventArgs : EventArgs {
		internal string Charset;
		/**
		<summary>The target host</summary>
		*/
		internal string _Host;
		/**
		<summary>The TLS version being used</summary>
		*/
		internal string _Version;
		/**
		<summary>The cipher suite being used</summary>
		*/
		internal string _Ciphersuite;
		/**
		<summary>Connection identifier</summary>
		*/
		internal byte[] _ConnectionId;
		/**
		<summary>Set this to true to close the connection after the event fires</summary>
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
		<summary>The TLS version being used</summary>
		*/
		public string Version
		{
			get {
				return this._Version;
			}
		}

		/**
		<summary>The cipher suite being used</summary>
		*/
		public string Ciphersuite
		{
			get {
				return this._Ciphersuite;
			}
		}

		/**
		<summary>Connection identifier</summary>
		*/
		public byte[] ConnectionId
		{
			// Returns the stored array itself, not a copy, so a handler that modifies its contents
			// changes the held value.
			get {
				return this._ConnectionId;
			}
		}

		/**
		<summary>Set this to true to close the connection after the event fires</summary>
		*/
		public bool Abort
		{
			get {
				return this._Abort;
			}
			// A new instance starts with this false; setting it to true closes the connection once
			// the event has fired.
			set {
				this._Abort = value;
			}
		}

		/* This constructor needed only for testing. You should never have to instantiate this class in normal use of the .NET component. */
		public MessageTimestamperTLSEstablishedEventArgs() {
		}
	}
}
