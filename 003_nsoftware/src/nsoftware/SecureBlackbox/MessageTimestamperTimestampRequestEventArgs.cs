namespace nsoftware.SecureBlackbox {
	using System;

	/**
	<summary>Fires when a timestamp request needs to be submitted.</summary>
	*/
	public class MessageTimestamperTimestampRequestEventArgs : EventArgs {
		internal string Charset;
		/**
		<summary>The target Timestamp Authority (TSA) URL.</summary>
		*/
		internal string _TSA;
		/**
		<summary>The actual request.</summary>
		*/
		internal string _TimestampRequest;
		/**
		<summary>Time-stamping response.</summary>
		*/
		internal string _TimestampResponse;
		/**
		<summary>Controls whether the timestamping request should be submitted by the default logic or processed by the application.</summary>
		*/
		internal bool _SuppressDefault;
		/**
		<summary>The target Timestamp Authority (TSA) URL.</summary>
		*/
		public string TSA
		{
			get {
				return this._TSA;
			}
		}

		/**
		<summary>The actual request.</summary>
		*/
		public string TimestampRequest
		{
			get {
				return this._TimestampRequest;
			}
		}

		/**
		<summary>Time-stamping response.</summary>
		*/
		public string TimestampResponse
		{
			get {
				return this._TimestampResponse;
			}
			// Writable so that a handler which sends the request itself can hand the response back
			// through these arguments.
			set {
				this._TimestampResponse = value;
			}
		}

		/**
		<summary>Controls whether the timestamping request should be submitted by the default logic or processed by the application.</summary>
		*/
		public bool SuppressDefault
		{
			get {
				return this._SuppressDefault;
			}
			// A new instance starts with this false, so the default submission logic applies
			// unless a handler sets it to true.
			set {
				this._SuppressDefault = value;
			}
		}

		/* This constructor needed only for testing. You should never have to instantiate this class in normal use of the .NET component. */
		public MessageTimestamperTimestampRequestEventArgs() {
		}
	}
}
