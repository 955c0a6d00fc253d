/*
 * Adds no members to @or; dBS uses it as Q and doM uses it as U.
 */
namespace ipw240P {
	sealed class doJ : @or {
		public doJ() {
		}
	}

}
