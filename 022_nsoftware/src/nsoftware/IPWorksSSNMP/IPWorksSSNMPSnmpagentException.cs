/*
 * Declares the exception raised for errors in the agent class, derived from IPWorksSSNMPException;
 * each constructor only passes its arguments to the base.
 */
namespace nsoftware.IPWorksSSNMP {
	using System;

	/// <summary>
	/// The exception that is thrown when an error occurs in the Snmpagent class.
	///</summary>
	[Serializable]
	public class IPWorksSSNMPSnmpagentException : IPWorksSSNMPException {
		public IPWorksSSNMPSnmpagentException() : base() {}
		public IPWorksSSNMPSnmpagentException(string msg) : base(msg) {}
		public IPWorksSSNMPSnmpagentException(string msg, System.Exception e) : base(msg, e) {}

		/// <summary>
		/// Used by serialization when an instance is rebuilt from stored data.
		/// </summary>
		protected IPWorksSSNMPSnmpagentException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) {}

		/// <summary>
		/// Adds nothing beyond the base data, but callers must hold serialization-formatter
		/// permission.
		/// </summary>
		[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter=true)]
		public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
			base.GetObjectData(info, context);
		}

		/// <summary>
		/// Wraps an internal SnmpException for callers.
		/// </summary>
		internal IPWorksSSNMPSnmpagentException(MibParsing.SnmpException e) : base (e) {}
	}
}
