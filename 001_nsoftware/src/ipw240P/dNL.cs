/*
 * Adds no members to dNc and inherits all of its encoding and decoding.
 */
namespace ipw240P {
	sealed class dNL : dNc {
		public dNL() {
		}
	}

}
