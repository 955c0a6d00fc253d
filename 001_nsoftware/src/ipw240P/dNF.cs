/*
 * Adds no members to oW; dNu passes it to doQ.R as the inner value.
 */
namespace ipw240P {
	sealed class dNF : oW {
		public dNF() {
		}
	}

}
