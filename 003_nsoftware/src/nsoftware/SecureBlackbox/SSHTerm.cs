using System;
using Core;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Public wrapper of the terminal settings object (Core.KeyProxy) that SSHClient.Terminal and SSHTermList hand out
	/// (absent from the first commit; written from those callers: the wrapping constructor, Unwrap and Clone).
	/// </summary>
	public class SSHTerm : ICloneable {
		private KeyProxy obj;

		internal SSHTerm(KeyProxy obj) {
			this.obj = obj;
		}

		internal KeyProxy Unwrap() {
			return this.obj;
		}

		public object Clone() {
			return new SSHTerm((KeyProxy)obj.CloneItem());
		}
	}
}
