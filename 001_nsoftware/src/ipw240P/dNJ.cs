/*
 * Adds no members to dNo; it is the element type of dNd.
 */
namespace ipw240P {
	sealed class dNJ : dNo {
		public dNJ() {
		}
	}

}
