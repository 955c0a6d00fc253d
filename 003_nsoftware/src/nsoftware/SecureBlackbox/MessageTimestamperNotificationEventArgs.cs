namespace nsoftware.SecureBlackbox {
	using System;

	/**
	<summary>This event is fired when control or error information element is returned by the server.</summary>
	*/
	public class MessageTimestamperNotificationEventArgs : EventArgs {
		/// <summary>
		/// Internal encoding value kept beside the strings; handlers only get EventID and
		/// EventParam, both read-only.
		/// </summary>
		internal string Charset;
		/**
		<summary>Contains the message ID.</summary>
		*/
		internal string _EventID;
		/**
		<summary>Contains the control information element.</summary>
		*/
		internal string _EventParam;
		/**
		<summary>Contains the message ID.</summary>
		*/
		public string EventID
		{
			get {
				return this._EventID;
			}
		}

		/**
		<summary>Contains the control information element.</summary>
		*/
		public string EventParam
		{
			get {
				return this._EventParam;
			}
		}

		/* This constructor needed only for testing. You should never have to instantiate this class in normal use of the .NET component. */
		public MessageTimestamperNotificationEventArgs() {
		}
	}
}
