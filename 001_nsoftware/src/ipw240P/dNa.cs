/*
 * Adds no members to oP; dNu uses it as its V identifier.
 */
namespace ipw240P {
	sealed class dNa : oP {
		public dNa() {
		}
	}

}
