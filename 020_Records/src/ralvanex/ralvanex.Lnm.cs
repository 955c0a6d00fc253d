/*
 * Declares Lnm, a subclass of LnL whose constructor forwards both arguments and then calls
 * nf(true).
 */
using nsoftware.async.DraviNix;

namespace ralvanex {
	internal sealed class Lnm:LnL {
		public Lnm(object owner, object state):base(owner, state) {
			nf(true);
		}

	}
}
