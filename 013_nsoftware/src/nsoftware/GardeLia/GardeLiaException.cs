using System;
using System.Runtime.Serialization;

namespace nsoftware.GardeLia {
	/// <summary>Base of the components' exceptions: a message and the engine's error code.</summary>
	[Serializable()]
	public class GardeLiaException : Exception {
		private int code;

		public GardeLiaException() { }
		public GardeLiaException(string msg) : base(msg) { }
		public GardeLiaException(string msg, Exception e) : base(msg, e) { }
		protected GardeLiaException(SerializationInfo info, StreamingContext context) : base(info, context) {
			code = info.GetInt32("Code");
		}

		internal GardeLiaException(FtpClient.EngineException2 e) : base(e.getMessage(), e) {
			code = e.getCode();
		}

		/// <summary>The error code of the failure.</summary>
		public int Code {
			get { return code; }
		}

		[System.Security.SecurityCritical]
		public override void GetObjectData(SerializationInfo info, StreamingContext context) {
			base.GetObjectData(info, context);
			info.AddValue("Code", code);
		}
	}

	[Serializable()]
	public class GardeLiaHttpException : GardeLiaException {
		public GardeLiaHttpException() { }
		public GardeLiaHttpException(string msg) : base(msg) { }
		public GardeLiaHttpException(string msg, Exception e) : base(msg, e) { }
		protected GardeLiaHttpException(SerializationInfo info, StreamingContext context) : base(info, context) { }
		internal GardeLiaHttpException(FtpClient.EngineException2 e) : base(e) { }
	}

	[Serializable()]
	public class GardeLiaSmtpException : GardeLiaException {
		public GardeLiaSmtpException() { }
		public GardeLiaSmtpException(string msg) : base(msg) { }
		public GardeLiaSmtpException(string msg, Exception e) : base(msg, e) { }
		protected GardeLiaSmtpException(SerializationInfo info, StreamingContext context) : base(info, context) { }
		internal GardeLiaSmtpException(FtpClient.EngineException2 e) : base(e) { }
	}

	[Serializable()]
	public class GardeLiaFtpException : GardeLiaException {
		public GardeLiaFtpException() { }
		public GardeLiaFtpException(string msg) : base(msg) { }
		public GardeLiaFtpException(string msg, Exception e) : base(msg, e) { }
		protected GardeLiaFtpException(SerializationInfo info, StreamingContext context) : base(info, context) { }
		internal GardeLiaFtpException(FtpClient.EngineException2 e) : base(e) { }
	}

	[Serializable()]
	public class GardeLiaPopException : GardeLiaException {
		public GardeLiaPopException() { }
		public GardeLiaPopException(string msg) : base(msg) { }
		public GardeLiaPopException(string msg, Exception e) : base(msg, e) { }
		protected GardeLiaPopException(SerializationInfo info, StreamingContext context) : base(info, context) { }
		internal GardeLiaPopException(FtpClient.EngineException2 e) : base(e) { }
	}
}
