namespace nsoftware.SecureBlackbox {
	using System;

	/**
	<summary>Fires when an operation has completed successfully.</summary>
	*/
	public class MessageTimestamperAsyncCompletedEventArgs : EventArgs {
		/**
		<summary>Contains the error code.</summary>
		*/
		internal int _ErrorCode;
		/**
		<summary>Contains the error message.</summary>
		*/
		internal string _Description;
		/**
		<summary>Contains the error code.</summary>
		*/
		public int ErrorCode
		{
			// Unlike the other event arguments here, this one has no Charset field, and both
			// values are read-only.
			get {
				return this._ErrorCode;
			}
		}

		/**
		<summary>Contains the error message.</summary>
		*/
		public string Description
		{
			get {
				return this._Description;
			}
		}

		/* This constructor needed only for testing. You should never have to instantiate this class in normal use of the .NET component. */
		public MessageTimestamperAsyncCompletedEventArgs() {
		}
	}
}
