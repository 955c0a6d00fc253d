/*
 * Adds no members to dNc; doM uses it as its R field.
 */
namespace ipw240P {
	sealed class dNg : dNc {
		public dNg() {
		}
	}

}
