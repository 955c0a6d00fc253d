/*
 * Adds no members to dyJ; dBL decodes it for the "1.2.840.113549.1.12.10.1.1" identifier.
 */
namespace ipw240P {
	sealed class dNM : dyJ {
		public dNM() {
		}
	}

}
