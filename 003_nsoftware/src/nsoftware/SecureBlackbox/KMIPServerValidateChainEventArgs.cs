using System;

namespace nsoftware.SecureBlackbox {
		/// <summary>
	///   Provides data for the KMIPServerValidateChain event.
	/// </summary>
	/// <remarks>
	///   Provides data for the KMIPServerValidateChain event.
	/// </remarks>
	public class KMIPServerValidateChainEventArgs : System.EventArgs {

		internal String Charset;
		internal long _ConnectionId;
		/// <summary>
		/// Several identifiers arrive in one string, and this object does no splitting.
		/// </summary>
		internal String _ObjectIds;
		/// <summary>
		/// Starts at 0, which the documentation lists as Undefined. A handler that does not set it
		/// reports no verdict, while OperationStatus still says success.
		/// </summary>
		internal int _Validity;
		internal int _OperationStatus;

		/// <summary>
		///   Contains a numeric connection identifier.
		/// </summary>
		/// <remarks>
		///   Contains a numeric identifier of a KMIP client connection.
		/// </remarks>
		public long ConnectionId { get {return _ConnectionId;} }
		/// <summary>
		///   Contains identifier of objects to be validated.
		/// </summary>
		/// <remarks>
		///   This property contains unique numerical identifiers of objects being validated.
		///   Objects of the following types can be requested for validation: certificates,
		///   certificate requests, KMIP certificate requests, and attribute containers.
		/// </remarks>
		public String ObjectIds { get {return _ObjectIds;} }
		/// <summary>
		///   Returns the verdict of validation.
		/// </summary>
		/// <remarks>
		///   This property holds the validity status of the object(s) specified in the
		///   <c>ObjectIds</c> property. Possible values:
		///   <list type="table">
		///   <listheader><description>Value</description><description>Meaning</description></listheader>
		///   <item><description>0</description><description>Undefined.</description></item>
		///   <item><description>1</description><description>Valid.</description></item>
		///   <item><description>2</description><description>Invalid.</description></item>
		///   <item><description>7</description><description>The verdict on the object's validity
		///   could not be reached because the process was delibirately short-cut on the
		///   server.</description></item>
		///   </list>
		/// </remarks>
		public int Validity {
			// Stored unchecked. The documented values are 0, 1, 2 and 7.
			get { return _Validity; }
			set { _Validity = value; }
		}
		/// <summary>
		///   Indicates the status of the requested operation.
		/// </summary>
		/// <remarks>
		///   The requested operation may succeed if this property is set to 0, that is default.
		///   If the value 1 is assigned instead, the operation will be considered failed, which
		///   may alter further KMIP handling.
		/// </remarks>
		public int OperationStatus {
			get { return _OperationStatus; }
			// Separate from Validity. A chain can be reported Invalid while the operation itself
			// succeeds with status 0.
			set { _OperationStatus = value; }
		}

		public KMIPServerValidateChainEventArgs() { }

	}

}
