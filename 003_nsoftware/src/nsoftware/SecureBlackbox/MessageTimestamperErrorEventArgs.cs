namespace nsoftware.SecureBlackbox {
	using System;

	/**
	<summary>Information about errors during data transfer.</summary>
	*/
	public class MessageTimestamperErrorEventArgs : EventArgs {
		/// <summary>
		/// An internal field rather than a property, so handlers outside the assembly never see the
		/// encoding used for these strings.
		/// </summary>
		internal string Charset;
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
		public MessageTimestamperErrorEventArgs() {
		}
	}
}
