using System;
using System.Runtime.Serialization;

namespace nsoftware.GardeLia {
	[Serializable()]
	public class GardeLiaWebdavException : GardeLiaException {
		public GardeLiaWebdavException() { }
		public GardeLiaWebdavException(string msg) : base(msg) { }
		public GardeLiaWebdavException(string msg, Exception e) : base(msg, e) { }
		protected GardeLiaWebdavException(SerializationInfo info, StreamingContext context) : base(info, context) { }
		internal GardeLiaWebdavException(FtpClient.EngineException2 e) : base(e) { }
	}
}
