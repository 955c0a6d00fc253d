namespace nsoftware.SecureBlackbox {
	using System;

	/**
	<summary>Event generated when server requests client authentication</summary>
	*/
	public class MessageTimestamperTLSCertNeededEventArgs : EventArgs {
		internal string Charset;
		/**
		<summary>The target host</summary>
		*/
		internal string _Host;
		/**
		<summary>List of server-supplied distinguished names</summary>
		*/
		internal string _CANames;
		/**
		<summary>The target host</summary>
		*/
		public string Host
		{
			get {
				return this._Host;
			}
		}

		/**
		<summary>List of server-supplied distinguished names</summary>
		*/
		public string CANames
		{
			// All server-supplied names arrive together in this one string rather than as a
			// collection.
			get {
				return this._CANames;
			}
		}

		/* This constructor needed only for testing. You should never have to instantiate this class in normal use of the .NET component. */
		public MessageTimestamperTLSCertNeededEventArgs() {
		}
	}
}
