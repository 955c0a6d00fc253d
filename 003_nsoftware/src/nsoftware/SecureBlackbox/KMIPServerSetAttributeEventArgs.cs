using System;

namespace nsoftware.SecureBlackbox {
		/// <summary>
	///   Provides data for the KMIPServerSetAttribute event.
	/// </summary>
	/// <remarks>
	///   Provides data for the KMIPServerSetAttribute event.
	/// </remarks>
	public class KMIPServerSetAttributeEventArgs : System.EventArgs {

		/// <summary>
		/// Name and value both arrive as strings. Any typed attribute reaches the handler in string
		/// form and is not parsed here.
		/// </summary>
		internal String Charset;
		internal long _ConnectionId;
		internal String _ObjectId;
		internal String _AttributeName;
		internal String _AttributeValue;
		/// <summary>
		/// Defaults to 0, which means success, so an unhandled set is reported as done.
		/// </summary>
		internal int _OperationStatus;

		/// <summary>
		///   Contains a numeric connection identifier.
		/// </summary>
		/// <remarks>
		///   Contains a numeric identifier of a KMIP client connection.
		/// </remarks>
		public long ConnectionId { get {return _ConnectionId;} }
		/// <summary>
		///   A unique identifier of the key being modified.
		/// </summary>
		/// <remarks>
		///   This property contains a unique identifier of the key being modified.
		/// </remarks>
		public String ObjectId { get {return _ObjectId;} }
		/// <summary>
		///   Specifies the name of the attribute being set.
		/// </summary>
		/// <remarks>
		///   This property specifies the name of the attribute being set.
		/// </remarks>
		public String AttributeName { get {return _AttributeName;} }
		/// <summary>
		///   Specifies the attribute value.
		/// </summary>
		/// <remarks>
		///   This property holds attribute value being set.
		/// </remarks>
		public String AttributeValue { get {return _AttributeValue;} }
		/// <summary>
		///   Indicates the status of the operation.
		/// </summary>
		/// <remarks>
		///   The requested operation may succeed if this property is set to 0, that is default.
		///   If the value 1 is assigned instead, the operation will be considered failed, which
		///   may alter further KMIP handling.
		/// </remarks>
		public int OperationStatus {
			get { return _OperationStatus; }
			set { _OperationStatus = value; }
		}

		public KMIPServerSetAttributeEventArgs() { }

	}

}
