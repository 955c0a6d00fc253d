// Absent runtime class, written from its callers (the card-transaction aggregate ibq42f and the sales
// receipt engine ibq42cz): a field made of the sub-fields aex[0..aey), each set and read by its element
// name. The subclass writes and reads the aggregate (du, dq).
using nsoftware.core.j2cs;

namespace nsoftware.core {
	internal abstract class ibq42ah : ibq42do {
		protected internal ibq42do[] aex = new ibq42do[0];
		protected internal int aey;

		internal ibq42ah(object owner, ibq42d name, ibq42d xmlName, int addRule, int defaultRule, int option)
			: base(owner, name, xmlName, addRule, defaultRule, option) {
		}

		/// <summary>The whole aggregate, or "" when no sub-field holds a value.</summary>
		internal override ibq42d dr() {
			return ds() ? du() : ibq42d.a("");
		}

		internal override bool ds() {
			for (int i = 0; i < aey; i++) {
				if (aex[i].ds()) {
					return true;
				}
			}
			return false;
		}

		/// <summary>Value of the sub-field with the given element name.</summary>
		public ibq42d m(ibq42d name) {
			return Part(name).dr();
		}

		/// <summary>Sets the sub-field with the given element name.</summary>
		public void b(ibq42d name, ibq42d value) {
			Part(name).dq(value);
			d(true);
		}

		private ibq42do Part(ibq42d name) {
			for (int i = 0; i < aey; i++) {
				if (aex[i].ac().e(ibq42d.a(name))) {
					return aex[i];
				}
			}
			throw new ibq42cx(304, ibq42d.a(ibq42d.a("Unknown field: "), name));
		}
	}
}
