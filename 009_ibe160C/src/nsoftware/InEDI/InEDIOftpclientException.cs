/*
 * Exception type for the Oftpclient component, derived from InEDIException. Every constructor
 * forwards to the matching base constructor, including the serialization constructor. The internal
 * constructor wraps an ibe160C.EdiEngineException.
 */
using System;

namespace nsoftware.InEDI {
	// Exceptions
	[Serializable()]
	public class InEDIOftpclientException : InEDIException {
		public InEDIOftpclientException() : base() {}
		public InEDIOftpclientException(string msg) : base(msg) {}
		public InEDIOftpclientException(string msg, Exception e) : base(msg, e) {}
		protected InEDIOftpclientException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) {}
		/// <summary>
		/// Callers of GetObjectData must hold serialization-formatter permission. The override adds
		/// no fields, so only the base class's state is serialized.
		/// </summary>
		[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter=true)]
		public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			base.GetObjectData(info, context);
		}
		internal InEDIOftpclientException(ibe160C.EdiEngineException e) : base(e) {}
	}

}
