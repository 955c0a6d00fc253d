namespace nsoftware.SecureBlackbox {
	using System;

	/**
	<summary>Passed as part of the SupercoreIntercept event of MessageTimestamper.</summary>
	*/
	public class MessageTimestamperSupercoreInterceptEventArgs : EventArgs {
		internal string _charset;
		/**
		<summary>Operation identifier</summary>
		*/
		internal int _opId;
		/**
		<summary>Identifier of data object handle.</summary>
		*/
		internal string _id;
		/**
		<summary>Data object handle.</summary>
		*/
		internal System.Object _obj;
		/**
		<summary>Operation identifier</summary>
		*/
		public int OpId
		{
			get {
				return this._opId;
			}
		}

		/**
		<summary>Identifier of data object handle.</summary>
		*/
		public string Id
		{
			get {
				return this._id;
			}
		}

		/**
		<summary>Data object handle.</summary>
		*/
		public System.Object Obj
		{
			get {
				return this._obj;
			}
		}

		/// <summary>
		/// The only writable member of these arguments, so a handler can change the text encoding
		/// while OpId, Id and Obj stay read-only.
		/// </summary>
		public string Charset {
			get {
				return this._charset;
			}
			set {
				this._charset = value;
			}
		}

		public MessageTimestamperSupercoreInterceptEventArgs() {
		}
	}
}
