using System;
using System.Net.Sockets;

namespace norviNor {
	/// <summary>
	/// Clone always throws, even though the class declares ICloneable.
	/// </summary>
	internal sealed class Gh : nh, ICloneable {
		internal Gh(Gr owner, Socket socket, Object state, string connectionId) : base((object)null, socket, state) {
			this.u = null;
			this.P = 0;
			this.h = 0;
			// The owner is set last, after the other fields have been initialised.
			this.ffb = connectionId;
			this.u = owner;
		}
		public Object Clone() {
			throw new Xal(702, "Clone is not supported by Connection.");
		}
	}
}
