namespace nsoftware.SecureBlackbox {
	using System;

	/**
	<summary>Fires when a server presents a certificate</summary>
	*/
	public class MessageTimestamperTLSCertValidateEventArgs : EventArgs {
		internal string Charset;
		/**
		<summary>The target host</summary>
		*/
		internal string _ServerHost;
		/**
		<summary>The target host IP</summary>
		*/
		internal string _ServerIP;
		/**
		<summary>Whether to trust the certificate</summary>
		*/
		internal bool _Accept;
		/**
		<summary>The target host</summary>
		*/
		public string ServerHost
		{
			get {
				return this._ServerHost;
			}
		}

		/**
		<summary>The target host IP</summary>
		*/
		public string ServerIP
		{
			get {
				return this._ServerIP;
			}
		}

		/**
		<summary>Whether to trust the certificate</summary>
		*/
		public bool Accept
		{
			get {
				return this._Accept;
			}
			// A new instance starts with this false, so a handler must set it to true to trust the
			// certificate.
			set {
				this._Accept = value;
			}
		}

		/* This constructor needed only for testing. You should never have to instantiate this class in normal use of the .NET component. */
		public MessageTimestamperTLSCertValidateEventArgs() {
		}
	}
}
