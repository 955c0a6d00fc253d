/*
 * Keeps five string values, each in its own dor holder, with a getter and setter pair for each.
 */
using System;

namespace ixdezo {
	internal sealed class Jry: ICloneable {
		private dor value1 = new dor();
		private dor value2 = new dor();
		private dor value3 = new dor();
		private dor value4 = new dor();
		private dor value5 = new dor();

		public Jry() {
		}
		/// <summary>
		/// Sets only the first four values; the fifth is set through x.
		/// </summary>
		public Jry(String first, String second, String third, String fourth) {
			value1.c(first);
			value2.c(second);
			value3.c(third);
			value4.c(fourth);
		}
		
		public String l() { return value1.dX(); }
		public void l(String value) { value1.c(value); }
		public String D() { return value2.dX(); }
		public void D(String value) { value2.c(value); }
		public String y() { return value3.dX(); }
		public void y(String value) { value3.c(value); }
		public String k() { return value4.dX(); }
		public void k(String value) { value4.c(value); }
		public String x() { return value5.dX(); }
		public void x(String value) { value5.c(value); }
		/// <summary>
		/// A clone gets its own dor objects holding the same values as the original.
		/// </summary>
		public Object Clone() {
			Jry copy = new Jry(l(), D(), y(), k());
			// The fifth value is not a constructor argument, so it is copied separately.
			copy.x(x());
			return copy;
		}
	}
}
