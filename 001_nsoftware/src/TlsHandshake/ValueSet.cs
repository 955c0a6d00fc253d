/*
 * Defines an internal class holding the integer constants zero and one.
 */
namespace TlsHandshake { 
	internal class ValueSet {

		internal const int ZeroValue = 0; // default
		internal const int OneValue = 1;


		public ValueSet () : base () {
		}

	} // ValueSet
} // TlsHandshake
