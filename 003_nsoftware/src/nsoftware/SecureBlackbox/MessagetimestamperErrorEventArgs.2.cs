namespace nsoftware.SecureBlackbox {
	using System;
	using System.ComponentModel;

    using sbx220w = nsoftware.SBlackbox;

	/// <summary>
	///  Information about errors during PKCS#7 message encryption.
	/// </summary>
	public class MessagetimestamperErrorEventArgs : EventArgs {

		/// <summary>
		/// Cancel starts false. The Fire methods that raise this event fill only ErrorCode and
		/// Description.
		/// </summary>
		internal bool _Cancel;
		internal int _ErrorCode;
		internal string _Description;
		public MessagetimestamperErrorEventArgs() : base() {
		}
		/// <summary>
		///  Set this to true to ignore the exception and continue execution.
		/// </summary>
		public bool Cancel
		{
			get { return this._Cancel; }
			set { this._Cancel = value; }
		}

		/// <summary>
		///  Error code.
		/// </summary>
		public int ErrorCode
		{
			// -1 for failures raised inside user event handlers.
			get { return this._ErrorCode; }
		}

		/// <summary>
		///  Error description.
		/// </summary>
		public string Description
		{
			get { return this._Description; }
		}

		/// @cond NODOC
		public string Charset { set; get; }
		/// @endcond
	}
}
