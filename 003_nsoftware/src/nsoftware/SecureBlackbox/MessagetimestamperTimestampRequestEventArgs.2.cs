namespace nsoftware.SecureBlackbox {
	using System;

    using sbx220w = nsoftware.SBlackbox;

	/// <summary>
	///  Fires when the component is ready to request a timestamp from an external TSA.
	/// </summary>
	public class MessagetimestamperTimestampRequestEventArgs : EventArgs {

		internal string _TSA;
		internal string _TimestampRequest;
		internal string _TimestampResponse;
		internal bool _SuppressDefault;
		public MessagetimestamperTimestampRequestEventArgs() : base() {
		}
		public string TSA
		{
			get { return this._TSA; }
		}

		/// <summary>
		///  Contains the timestamp request.
		/// </summary>
		public string TimestampRequest
		{
			get { return this._TimestampRequest; }
		}

		/// <summary>
		/// Writable. FireTimestampRequest copies this value back to the caller after the handler
		/// returns, even if the handler threw.
		/// </summary>
		public string TimestampResponse
		{
			get { return this._TimestampResponse; }
			set { this._TimestampResponse = value; }
		}

		/// <summary>
		/// Starts with the caller's value and is copied back the same way.
		/// </summary>
		public bool SuppressDefault
		{
			get { return this._SuppressDefault; }
			set { this._SuppressDefault = value; }
		}

		/// @cond NODOC
		public string Charset { set; get; }
		/// @endcond
	}
}
