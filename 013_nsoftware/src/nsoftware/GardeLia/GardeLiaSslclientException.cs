using System;
using System.Runtime.Serialization;

namespace nsoftware.GardeLia {
	[Serializable()]
	public class GardeLiaSslclientException : GardeLiaException {
		public GardeLiaSslclientException() { }
		public GardeLiaSslclientException(string msg) : base(msg) { }
		public GardeLiaSslclientException(string msg, Exception e) : base(msg, e) { }
		protected GardeLiaSslclientException(SerializationInfo info, StreamingContext context) : base(info, context) { }
		internal GardeLiaSslclientException(FtpClient.EngineException2 e) : base(e) { }
	}
}
