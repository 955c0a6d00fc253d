/*
 * Defines the exception raised for TFTP client errors. It derives from the library's shared
 * exception base, so callers can catch it either by this type or by the base, and every
 * constructor hands its arguments straight to that base.
 */
namespace nsoftware.IPWorks {
	using System;
	using System.Runtime.Serialization;

	#pragma warning disable 1591

	[Serializable]
	public class IPWorksTftpclientException : IPWorksException {
		public IPWorksTftpclientException() { }

		public IPWorksTftpclientException(string msg) : base(msg) { }

		public IPWorksTftpclientException(string msg, Exception e) : base(msg, e) { }

		/// <summary>
		/// Deserialization constructor paired with GetObjectData below; both defer to the base, as
		/// this type adds no fields of its own.
		/// </summary>
		protected IPWorksTftpclientException(SerializationInfo info, StreamingContext context) : base(info, context) {}

		[System.Security.SecurityCritical]
		public override void GetObjectData(SerializationInfo info, StreamingContext context) {
			base.GetObjectData(info, context);
		}

		/// <summary>
		/// Lets internal code turn its own error type into this public exception, as the client's
		/// property and method wrappers do.
		/// </summary>
		internal IPWorksTftpclientException(norviNor.VOw e) : base(e) { }
	}

	#pragma warning restore 1591
}
