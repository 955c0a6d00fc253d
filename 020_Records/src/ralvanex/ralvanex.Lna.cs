/*
 * Declares Lna, a subclass of Lnf whose constructor forwards both arguments and then calls
 * nf(true).
 */
using nsoftware.async.DraviNix;

namespace ralvanex {
	internal sealed class Lna:Lnf {
		public Lna(object owner, object state):base(owner, state) {
			nf(true);
		}
	}
}
