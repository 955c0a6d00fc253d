using System;
using System.Runtime.Serialization;

namespace nsoftware.GardeLia {
	[Serializable()]
	public class GardeLiaTelnetException : GardeLiaException {
		public GardeLiaTelnetException() { }
		public GardeLiaTelnetException(string msg) : base(msg) { }
		public GardeLiaTelnetException(string msg, Exception e) : base(msg, e) { }
		protected GardeLiaTelnetException(SerializationInfo info, StreamingContext context) : base(info, context) { }
		internal GardeLiaTelnetException(FtpClient.EngineException2 e) : base(e) { }
	}
}
