/*
 * Netclock-specific exception that carries nothing beyond IPWorksException. Each constructor
 * passes straight to the base, and GetObjectData adds no fields, so serialization round-trips
 * through the base alone; the internal constructor wraps a VOw.
 */
using System;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Permissions;

namespace nsoftware.IPWorks {
	[Serializable]
	public class IPWorksNetclockException : IPWorksException {
		public IPWorksNetclockException(): base() {}
		public IPWorksNetclockException(string msg): base(msg) {}
		public IPWorksNetclockException(string msg, Exception e) : base(msg, e) {}
		protected IPWorksNetclockException(SerializationInfo info, StreamingContext context): base(info, context) {}

		[SecurityCritical]
		public override void GetObjectData(SerializationInfo info, StreamingContext context) { 
			base.GetObjectData(info, context);
		}

		internal IPWorksNetclockException(norviNor.VOw e): base(e) { }
	}
}
