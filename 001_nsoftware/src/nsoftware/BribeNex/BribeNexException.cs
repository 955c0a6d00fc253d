using System;
using System.Runtime.Serialization;
using System.Security;

namespace nsoftware.BribeNex {
	/// <summary>
	/// The exception FileMailer, UDP and WebUpload throw, absent from the shipped files and written
	/// from their calls, in the form of IPWorksException: the code and message of a wrapped
	/// NativeException, the component's name as Source, and the first non-native inner exception.
	/// </summary>
	[Serializable]
	public class BribeNexException : System.SystemException {
		private int code = -1;

		protected BribeNexException(SerializationInfo si, StreamingContext sc) : base(si, sc) {
			code = (int) si.GetValue("code", typeof(int));
		}

		[SecurityCritical]
		public override void GetObjectData(SerializationInfo info, StreamingContext context) {
			base.GetObjectData(info, context);
			info.AddValue("code", code);
		}

		private static System.Exception GetOriginalException(System.Exception e) {
			while (e != null && e is CertificateTools.NativeException)
				e = e.InnerException;
			return e;
		}

		public BribeNexException(string msg) : this(msg, (Exception) null, "") {}

		internal BribeNexException(CertificateTools.NativeException e) : this(e.GetMessageText(), e, "") {}

		internal BribeNexException(CertificateTools.NativeException e, string ctl) : this(e.GetMessageText(), e, ctl) {}

		public BribeNexException(string msg, System.Exception e, string ctl) : base(msg, GetOriginalException(e)) {
			if (e != null && e is CertificateTools.NativeException)
				this.code = ((CertificateTools.NativeException) e).GetCode();
			this.Source = ctl;
		}

		public int Code { get { return this.code; } }
	}
}
