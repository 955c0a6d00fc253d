namespace nsoftware.SecureBlackbox {
	using System;

    using sbx220w = nsoftware.SBlackbox;

	/// <summary>
	///  This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.
	/// </summary>
	public class MessagetimestamperTLSCertValidateEventArgs : EventArgs {

		internal string _ServerHost;
		internal string _ServerIP;
		internal bool _Accept;
		public MessagetimestamperTLSCertValidateEventArgs() : base() {
		}
		public string ServerHost
		{
			get { return this._ServerHost; }
		}

		public string ServerIP
		{
			get { return this._ServerIP; }
		}

		/// <summary>
		/// Starts with the accept value FireTLSCertValidate received; whatever the handler leaves
		/// here is written back to the caller.
		/// </summary>
		public bool Accept
		{
			get { return this._Accept; }
			set { this._Accept = value; }
		}

		/// @cond NODOC
		public string Charset { set; get; }
		/// @endcond
	}
}
