/*
 * Holds a typed list of Jsz entries on top of ac and enforces archive rules in the hooks ac calls
 * around list changes. While neither J nor S is set, the list refuses duplicate names and refuses
 * to remove or clear entries whose N flag is set. Removing a Jsz whose Jb() is true also calls L()
 * on every entry under its path. Each added entry gets this list as flm and the value of L as r.
 */
namespace velsaNo {
	[ad("ArchivedFileList", "ArchivedFile")]
	public class Jsa : ac, System.Collections.IList {
		protected internal bool L;
		/// <summary>
		/// If J or S is true, every duplicate and removal check is skipped. S is set through kr,
		/// and while it is true EC also stops tagging added entries.
		/// </summary>
		protected internal bool J;
		protected internal bool S;

		/// <summary>
		/// Matches entries whose JS() begins with the removed entry's path plus a separator, so
		/// "docs" covers entries beneath it but not "docs2".
		/// </summary>
		protected internal void kk(Jsz entry) {
			Jsa self = this;
			if (entry.Jb()) {
				for (int index = 0; index <= self.M() - 1; index++) {
					if (SBStrUtils.__Global.StringStartsWith(self.ku(index).JS(), SBStrUtils.__Global.ZipPathNormalizeSlashes(entry.JS() + "\\"))) {
						int next = index;
						// When N is false, the index is held one step back so that the same slot
						// is checked again after L() has run on that entry.
						if (!self.ku(index).N) next--;
						self.ku(index).L();
						index = next;
					}
				}
			}
		}

		protected internal override void km() {
			Jsa self = this;
			// The checks run only when both J and S are false.
			if (!self.J ? self.S : true) return;
			for (int index = 0; index <= self.M() - 1; index++) {
				if (self.ku(index).N) aT.Ed(40894470, "Cannot delete file in archive");
			}
		}

		protected internal override void xC(object item) {
			Jsa self = this;
			if (!self.J ? self.S : true) return;
			for (int index = 0; index <= self.M() - 1; index++) {
				// The StringEquals call with flag true compares the new item's JS() against every
				// existing entry's JS().
				if (SBStrUtils.__Global.StringEquals((item as Jsz).JS(), self.ku(index).JS(), true)) aT.Ed(40894471, "The archive already contains file with this name");
			}
		}

		protected internal override void EC(int index, object item) {
			if (S) return;
			if (item is Jsz) {
				(item as Jsz).flm = this;
				(item as Jsz).r = L;
			}
		}

		protected internal override void xy(object item) {
			Jsa self = this;
			if (!self.J ? self.S : true) return;
			// Removal checks N first, then cascades to nested entries through kk.
			if ((item is Jsz) && ((item as Jsz).N)) aT.Ed(40894470, "Cannot delete file in archive");
			if (item is Jsz) self.kk(item as Jsz);
		}

		protected internal override void xg(int index) {
			Jsa self = this;
			if (!self.J ? self.S : true) return;
			if (self.ku(index).N) aT.Ed(40894470, "Cannot delete file in archive");
			self.kk(self.ku(index));
		}

		public override ac xy() {
			return new Jsa();
		}

		public override aw xg() {
			return new Jsz();
		}

		public Jsz ku(int index) {
			Jsa self = this;
			return (Jsz)(self.c(index));
		}

		public Jsa() {
			J = false;
			this.S = false;
			L = false;
		}

		public override void xC() {
			base.xC();
		}

		/// <summary>
		/// Only another Jsa can be a copy source; any other type goes to aT.c() before the base
		/// copy runs.
		/// </summary>
		public override void Ep(ac source) {
			if (!(source is Jsa)) aT.c();
			base.Ep(source);
		}

		public void kr(bool value) {
			this.S = value;
		}
	}

}
