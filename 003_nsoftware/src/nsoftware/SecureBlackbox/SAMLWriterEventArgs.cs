/*
 * Three event-argument classes carry data to handlers of SAMLWriter events. Their fields are
 * internal, so only code in this assembly can fill them, and handlers read them through get-only
 * properties. The one exception is the intercept arguments' Charset, which a handler can also set.
 */
using System;

namespace nsoftware.SecureBlackbox {
	#region SAMLWriterSupercoreInterceptEventArgs
	/// <summary>
	/// The event arguments for nsoftware.SecureBlackbox.SAMLWriter.SupercoreIntercept.
	/// </summary>
    public class SAMLWriterSupercoreInterceptEventArgs : EventArgs {
		#region internal
		internal string _charset;
		internal int _opId;
		internal string _id;
		/// <summary>
		/// Typed as object, so a handler must cast Obj before using it.
		/// </summary>
		internal object _obj;
		#endregion

		#region public
		public int OpId{get{return _opId;}}
		public string Id{get{return _id;}}
		public object Obj{get{return _obj;}}
        /// <summary>
        /// Charset is the only writable property in these classes.
        /// </summary>
        public string Charset{get{return _charset;} set{_charset = value;}}
		#endregion

	}
	#endregion

	#region SAMLWriterErrorEventArgs
	/// <summary>
    /// The event arguments for nsoftware.SecureBlackbox.SAMLWriter.Error.
	/// </summary>
    public class SAMLWriterErrorEventArgs : EventArgs {
		#region internal
        /// <summary>
        /// Has no public property, so handlers cannot read Charset on error arguments.
        /// </summary>
        internal string Charset;
		internal int _ErrorCode;
		internal string _Description;
		#endregion

		#region public
		public int ErrorCode{get{return _ErrorCode;}}
		public string Description{get{return _Description;}}
		#endregion
	}
	#endregion

	#region SAMLWriterNotificationEventArgs
	/// <summary>
    /// The event arguments for nsoftware.SecureBlackbox.SAMLWriter.Notification.
	/// </summary>
    public class SAMLWriterNotificationEventArgs : EventArgs {
		#region internal
        internal string Charset;
		internal string _EventID;
		internal string _EventParam;
		#endregion

		#region public
		public string EventID{get{return _EventID;}}
		public string EventParam{get{return _EventParam;}}
		#endregion
	}
	#endregion

}
