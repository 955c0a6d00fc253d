using System;
using System.Runtime.Serialization;

namespace nsoftware.GardeLia {
	[Serializable()]
	public class GardeLiaWsclientException : GardeLiaException {
		public GardeLiaWsclientException() { }
		public GardeLiaWsclientException(string msg) : base(msg) { }
		public GardeLiaWsclientException(string msg, Exception e) : base(msg, e) { }
		protected GardeLiaWsclientException(SerializationInfo info, StreamingContext context) : base(info, context) { }
		internal GardeLiaWsclientException(FtpClient.EngineException2 e) : base(e) { }
	}
}
