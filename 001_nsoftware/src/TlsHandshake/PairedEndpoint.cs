/*
 * Defines an internal pair type that passes both constructor objects unchanged to its base.
 */
using TlsHandshake;

namespace TlsHandshake {
	internal class PairedEndpoint : ObjectPairBase {
		public PairedEndpoint(object e, object o) : base(e,o) {}
	}
}
