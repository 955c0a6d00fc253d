using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>The public exception the components raise for a core error.</summary>
	[Serializable]
	public class SecureBlackboxException : Exception {
		public SecureBlackboxException() : base() {}
		public SecureBlackboxException(string msg) : base(msg) {}
		public SecureBlackboxException(string msg, Exception e) : base(msg, e) {}
		internal SecureBlackboxException(Core.SecureBlackboxErrorBase e) : base(e.GetDescription(), e) {}
		internal SecureBlackboxException(Core.SecureBlackboxException2 e) : base(e.GetDescription(), e) {}
	}
}
