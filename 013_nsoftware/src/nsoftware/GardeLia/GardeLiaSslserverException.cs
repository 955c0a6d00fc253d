using System;
using System.Runtime.Serialization;

namespace nsoftware.GardeLia {
	[Serializable()]
	public class GardeLiaSslserverException : GardeLiaException {
		public GardeLiaSslserverException() { }
		public GardeLiaSslserverException(string msg) : base(msg) { }
		public GardeLiaSslserverException(string msg, Exception e) : base(msg, e) { }
		protected GardeLiaSslserverException(SerializationInfo info, StreamingContext context) : base(info, context) { }
		internal GardeLiaSslserverException(FtpClient.EngineException2 e) : base(e) { }
	}
}
