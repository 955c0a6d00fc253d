using System;

namespace nsoftware.SecureBlackbox {
		/// <summary>
	///   Provides data for the KMIPServerRevokeObject event.
	/// </summary>
	/// <remarks>
	///   Provides data for the KMIPServerRevokeObject event.
	/// </remarks>
	public class KMIPServerRevokeObjectEventArgs : System.EventArgs {

		/// <summary>
		/// Charset is never read or written by any member shown here. Fields stay internal so the
		/// component can fill them before raising the event, while handlers see read-only
		/// properties.
		/// </summary>
		internal String Charset;
		internal long _ConnectionId;
		internal String _ObjectId;
		/// <summary>
		/// The value is stored as received and is never range-checked here. The documented codes
		/// run from 1 to 7, but any int can arrive.
		/// </summary>
		internal int _ReasonCode;
		internal String _ReasonMessage;
		/// <summary>
		/// Left at the int default of 0 unless the handler assigns it. 0 is read as success, so a
		/// handler that does nothing lets the revocation go ahead.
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
		///   If set, contains a unique identifier of the revoked object.
		/// </summary>
		/// <remarks>
		///   This property contains a unique numerical identifier assigned to the object to
		///   be revoked.
		/// </remarks>
		public String ObjectId { get {return _ObjectId;} }
		/// <summary>
		///   The code indicating the reason of the object revocation.
		/// </summary>
		/// <remarks>
		///   This property indicates why the object has been revoked. The value is stored as an
		///   integer and must be one of the following options.
		///   <list type="table">
		///   <listheader><description>Value</description><description>Description</description></listheader>
		///   <item><description>1</description><description>Undefined</description></item>
		///   <item><description>2</description><description>Key Compromise</description></item>
		///   <item><description>3</description><description>CA Compromise</description></item>
		///   <item><description>4</description><description>Affiliation Changed</description></item>
		///   <item><description>5</description><description>Superseded</description></item>
		///   <item><description>6</description><description>Cessation of Operation</description></item>
		///   <item><description>7</description><description>Privilege Withdrawn</description></item>
		///   </list>
		/// </remarks>
		public int ReasonCode { get {return _ReasonCode;} }
		/// <summary>
		///   Holds a human-readable reason for the object revocation.
		/// </summary>
		/// <remarks>
		///   This property may contain a human-readable note on the circumstances of the object
		///   revocation.
		/// </remarks>
		public String ReasonMessage { get {return _ReasonMessage;} }
		/// <summary>
		///   Indicates the status of the revocation operation.
		/// </summary>
		/// <remarks>
		///   The revocation operation may succeed if this property is set to 0, that is default.
		///   If the value 1 is assigned instead, the operation will be considered failed, which
		///   may alter further KMIP handling.
		/// </remarks>
		public int OperationStatus {
			// Plain pass-through with no validation. Values other than 0 and 1 are stored
			// unchanged.
			get { return _OperationStatus; }
			set { _OperationStatus = value; }
		}

		/// <summary>
		/// Parameterless so the component can build the object and then set the internal fields
		/// directly.
		/// </summary>
		public KMIPServerRevokeObjectEventArgs() { }

	}

}
