/*
 * Mx-specific exception that adds no state of its own. Every constructor forwards to
 * IPWorksException, and GetObjectData only calls the base, so the serialized form is exactly what
 * the base writes; the internal constructor wraps a VOw.
 */
using System;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Permissions;

namespace nsoftware.IPWorks {
	[Serializable]
	public class IPWorksMxException : IPWorksException {
		public IPWorksMxException(): base() {}
		public IPWorksMxException(string msg): base(msg) {}
		public IPWorksMxException(string msg, Exception e) : base(msg, e) {}
		protected IPWorksMxException(SerializationInfo info, StreamingContext context): base(info, context) {}

		[SecurityCritical]
		public override void GetObjectData(SerializationInfo info, StreamingContext context) { 
			base.GetObjectData(info, context);
		}

		internal IPWorksMxException(norviNor.VOw e): base(e) { }
	}
}
