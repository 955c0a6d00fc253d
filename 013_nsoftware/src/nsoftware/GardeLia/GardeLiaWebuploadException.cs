using System;
using System.Runtime.Serialization;

namespace nsoftware.GardeLia {
	[Serializable()]
	public class GardeLiaWebuploadException : GardeLiaException {
		public GardeLiaWebuploadException() { }
		public GardeLiaWebuploadException(string msg) : base(msg) { }
		public GardeLiaWebuploadException(string msg, Exception e) : base(msg, e) { }
		protected GardeLiaWebuploadException(SerializationInfo info, StreamingContext context) : base(info, context) { }
		internal GardeLiaWebuploadException(FtpClient.EngineException2 e) : base(e) { }
	}
}
