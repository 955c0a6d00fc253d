using System;
using System.Runtime.Serialization;

using FtpClient;

namespace nsoftware.@async.GardeLia {
	/// <summary>
	///   The exception that is thrown when an error occurs in RestS.
	///   Note: This exception is serializable.
	/// </summary>
	[Serializable()]
	public class GardeLiaRestException : GardeLiaException {
		/// <summary>
		/// Creates a new RestException.
		/// </summary>
		public GardeLiaRestException() { }
		/// <summary>
		/// Creates a new RestException with the given message.
		/// </summary>
		/// <param name="msg">the message to assign to the exception</param>
		public GardeLiaRestException(string msg) : base(msg) { }
		/// <summary>
		/// Creates a new RestException with the given message and inner exception.
		/// </summary>
		/// <param name="msg">the message to assign to the exception</param>
		/// <param name="e">the inner exception for the exception</param>
		public GardeLiaRestException(string msg, Exception e) : base(msg, e) { }
		/// <summary>
		/// Used for exception serialization.
		/// </summary>
		/// <param name="info">the serialization info object containing the serialized data</param>
		/// <param name="context">the serialization context</param>
		protected GardeLiaRestException(SerializationInfo info, StreamingContext context) : base(info, context) { }
		/// <summary>
		/// Used to Serialize this exception.
		/// </summary>
		/// <param name="info">the serialization info object containing the serialized data</param>
		/// <param name="context">the serialization context</param>
		[System.Security.SecurityCritical]
		public override void GetObjectData(SerializationInfo info, StreamingContext context) {
			// The base call writes the inherited state; this type adds no fields of its own, so
			// nothing else needs storing for round-trip serialization.
			base.GetObjectData(info, context);
		}

		#region Internals

		/// <summary>
		/// Wraps an engine-level error so callers only ever catch this component's exception type;
		/// the base constructor takes the message and code from the engine exception.
		/// </summary>
		internal GardeLiaRestException(FtpClient.EngineException e) : base(e) {}
		
		#endregion
	}
}
