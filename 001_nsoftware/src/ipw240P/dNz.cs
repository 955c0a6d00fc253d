/*
 * Adds no members to oW; doM uses it as its Q field.
 */
namespace ipw240P {
	sealed class dNz : oW {
		public dNz() {
		}
	}

}
