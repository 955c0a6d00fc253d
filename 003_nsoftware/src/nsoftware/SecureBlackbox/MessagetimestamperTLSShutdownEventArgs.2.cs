namespace nsoftware.SecureBlackbox {
	using System;

    using sbx220w = nsoftware.SBlackbox;

	/// <summary>
	///  Reports the graceful closure of a TLS connection.
	/// </summary>
	public class MessagetimestamperTLSShutdownEventArgs : EventArgs {

		/// <summary>
		/// Filled by FireTLSShutdown; nothing in these args is read back after the handler.
		/// </summary>
		internal string _Host;
		public MessagetimestamperTLSShutdownEventArgs() : base() {
		}
		/// <summary>
		///  Contains the host name this TLS session was initiated with/for.
		/// </summary>
		public string Host
		{
			get { return this._Host; }
		}

		/// @cond NODOC
		public string Charset { set; get; }
		/// @endcond
	}
}
