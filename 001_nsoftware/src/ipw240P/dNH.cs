/*
 * Adds no members to oP; dNB and dNo use it as their leading identifier.
 */
namespace ipw240P {
	sealed class dNH : oP {
		public dNH() {
		}
	}

}
