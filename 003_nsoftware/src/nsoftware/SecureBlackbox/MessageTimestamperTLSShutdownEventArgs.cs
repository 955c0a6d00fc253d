namespace nsoftware.SecureBlackbox {
	using System;

	/**
	<summary>This event is fired when TLS connection is shut down by the server.</summary>
	*/
	public class MessageTimestamperTLSShutdownEventArgs : EventArgs {
		/// <summary>
		/// Internal encoding value; this event only exposes the host name.
		/// </summary>
		internal string Charset;
		/**
		<summary>The target host</summary>
		*/
		internal string _Host;
		/**
		<summary>The target host</summary>
		*/
		public string Host
		{
			get {
				return this._Host;
			}
		}

		/* This constructor needed only for testing. You should never have to instantiate this class in normal use of the .NET component. */
		public MessageTimestamperTLSShutdownEventArgs() {
		}
	}
}
