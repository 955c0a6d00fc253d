using System;
using System.Runtime.Serialization;

namespace nsoftware.GardeLia {
	[Serializable()]
	public class GardeLiaHtmlmailerException : GardeLiaException {
		public GardeLiaHtmlmailerException() { }
		public GardeLiaHtmlmailerException(string msg) : base(msg) { }
		public GardeLiaHtmlmailerException(string msg, Exception e) : base(msg, e) { }
		protected GardeLiaHtmlmailerException(SerializationInfo info, StreamingContext context) : base(info, context) { }
		internal GardeLiaHtmlmailerException(FtpClient.EngineException2 e) : base(e) { }
	}
}
