namespace nsoftware.SecureBlackbox {
	using System;

    using sbx220w = nsoftware.SBlackbox;

	/// <summary>
	///  Fires when a remote TLS party requests a client certificate.
	/// </summary>
	public class MessagetimestamperTLSCertNeededEventArgs : EventArgs {

		/// <summary>
		/// Host and CANames are filled by FireTLSCertNeeded; nothing is copied back from these
		/// args.
		/// </summary>
		internal string _Host;
		internal string _CANames;
		public MessagetimestamperTLSCertNeededEventArgs() : base() {
		}
		/// <summary>
		///  The TLS server host which issued the request.
		/// </summary>
		public string Host
		{
			get { return this._Host; }
		}

		/// <summary>
		///  A list of allowed issuers.
		/// </summary>
		public string CANames
		{
			get { return this._CANames; }
		}

		/// @cond NODOC
		public string Charset { set; get; }
		/// @endcond
	}
}
