using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
namespace nsoftware.InEDI
{
	/// <summary>
	/// Represents errors that result from a Gisbreceiver operation.
	/// </summary>
	[
	Serializable
	]
	public class InEDIGisbreceiverException : InEDIException
	{
		/// <summary>
		/// Creates a new instance of this exception class.
		/// </summary>
		public InEDIGisbreceiverException() : base()  {}
		/// <summary>
		/// Creates a new instance of this exception class with a given message.
		/// </summary>
		public InEDIGisbreceiverException(string msg) : base(msg)  {}
		/// <summary>
		/// Creates a new instance of this exception class with a given message and inner exception.
		/// </summary>
		public InEDIGisbreceiverException(string msg, Exception e) : base(msg, e)  {}
		/// <summary>
		/// Creates a new instance of this exception class with the provided serialization information.
		/// </summary>
		protected InEDIGisbreceiverException(SerializationInfo info, StreamingContext context) : base(info, context)  {}
		
		/// <summary>
		/// Serialization is guarded by a demand for the SerializationFormatter permission. It adds
		/// no fields of its own, so it defers entirely to the base class.
		/// </summary>
		[SecurityPermission(SecurityAction.Demand, SerializationFormatter=true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
		}
		/// <summary>
		/// Creates a new instance of this exception class with a given internal error.
		/// </summary>
		internal InEDIGisbreceiverException(ibe160C.EdiEngineException e) : base(e) {}
	}
}
