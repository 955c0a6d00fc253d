// Absent classes of the Qbmsauthorize control, written from its callers: its event arguments,
// certificate store types, exception, event sink and the byte-to-text conversion its event
// arguments use.
using System;
using nsoftware.core;
using nsoftware.core.j2cs;

namespace nsoftware.IBizQB {
	public class QbmsauthorizeErrorEventArgs : EventArgs {
		internal int _ErrorCode;
		internal string _Description;
		public int ErrorCode { get { return _ErrorCode; } }
		public string Description { get { return _Description; } }
	}

	public class QbmsauthorizeStatusEventArgs : EventArgs {
		internal string _Message;
		public string Message { get { return _Message; } }
	}

	public class QbmsauthorizeWarningEventArgs : EventArgs {
		internal int _Code;
		internal string _Description;
		public int Code { get { return _Code; } }
		public string Description { get { return _Description; } }
	}

	public class QbmsauthorizeSSLStatusEventArgs : EventArgs {
		internal string _Message;
		public string Message { get { return _Message; } }
	}

	public enum QbmsauthorizeSSLCertStoreTypes { cstUser = 0, cstMachine = 1, cstPFXFile = 2, cstPFXBlob = 3 }

	public class IBizQBQbmsauthorizeException : Exception {
		internal IBizQBQbmsauthorizeException(ibq42ez cause) : base(ibq42d.a(cause.dx()), cause) {
			Code = cause.a4();
		}

		public int Code { get; private set; }
	}

	internal static class ByteConverter {
		internal static string ToText(byte[] data) {
			return nsoftware.core.j2cs.ibq42p.a(data);
		}
	}
}

namespace nsoftware.core {
	// The Qbmsauthorize control's event sink: status events and the TLS transport's reports.
	internal interface ibq42c5 : ibq42da, ibq42ao {
	}
}

namespace nsoftware.core.j2cs {
	// Bytes to text and back, one character per byte.
	internal static class ibq42p {
		internal static string a(byte[] data) {
			return data == null ? "" : System.Text.Encoding.GetEncoding(28591).GetString(data);
		}

		internal static byte[] a(string text) {
			return System.Text.Encoding.GetEncoding(28591).GetBytes(text ?? "");
		}
	}
}
