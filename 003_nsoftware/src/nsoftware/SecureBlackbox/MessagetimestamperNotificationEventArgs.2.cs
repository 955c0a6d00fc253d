namespace nsoftware.SecureBlackbox {
	using System;

    using sbx220w = nsoftware.SBlackbox;

	/// <summary>
	///  This event notifies the application about an underlying control flow event.
	/// </summary>
	public class MessagetimestamperNotificationEventArgs : EventArgs {

		/// <summary>
		/// Both values are filled by FireNotification before handlers run; handlers can only read
		/// them.
		/// </summary>
		internal string _EventID;
		internal string _EventParam;
		public MessagetimestamperNotificationEventArgs() : base() {
		}
		/// <summary>
		///  Comes from one of possible source debug messages inside the engine.
		/// </summary>
		public string EventID
		{
			get { return this._EventID; }
		}

		/// <summary>
		///  Event parameter.
		/// </summary>
		public string EventParam
		{
			get { return this._EventParam; }
		}

		/// @cond NODOC
		public string Charset { set; get; }
		/// @endcond
	}
}
