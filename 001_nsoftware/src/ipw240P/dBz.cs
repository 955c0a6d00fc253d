/*
 * Adds no members to oP; dBL uses it as its Q identifier.
 */
namespace ipw240P {
	sealed class dBz : oP {
		public dBz() {
		}
	}

}
