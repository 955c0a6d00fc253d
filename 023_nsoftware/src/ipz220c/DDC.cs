/*
 * Sealed DVS subclass that only forwards its constructors to DVS and clones itself shallowly with
 * MemberwiseClone.
 */
using System;


namespace ipz220c {
	sealed class DDC : DVS {
		public DDC() : base() { }
		public DDC(string p0) : base(p0) { }
		public DDC(string p0, String p1) : base(p0, p1) { }
		public DDC(String p0, DGm p1) : base(p0, p1) { }
		public override object Clone() {
			return MemberwiseClone();
		}
	}
}
