using System;
using System.Runtime.Serialization;

namespace nsoftware.GardeLia {
	[Serializable()]
	public class GardeLiaSoapException : GardeLiaException {
		public GardeLiaSoapException() { }
		public GardeLiaSoapException(string msg) : base(msg) { }
		public GardeLiaSoapException(string msg, Exception e) : base(msg, e) { }
		protected GardeLiaSoapException(SerializationInfo info, StreamingContext context) : base(info, context) { }
		internal GardeLiaSoapException(FtpClient.EngineException2 e) : base(e) { }
	}
}
