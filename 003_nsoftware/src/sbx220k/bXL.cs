/*
 * Holds the bXX archive entries and guards edits through list hooks. Duplicate names are refused,
 * entries loaded from an archive cannot be deleted, and deleting a directory marks or removes each
 * entry under its path. Flag o skips delete checks while an entry removes itself, and h, set by
 * oD, skips every check.
 */
using System.Collections;
using System.Collections.Generic;

namespace sbx220k {
	[Im("ArchivedFileList", "ArchivedFile")]
	public class bXL : jk, IList {

		/// <summary>
		/// J is copied into each added entry's V.
		/// </summary>
		protected internal bool J;
		protected internal bool o;
		protected internal bool h;

		protected internal void oN(bXX file) {
			if (file.pb()) {
				int index = 0;
				while (true) {
					if (index >= n()) {
						break;
					}
					if (SBStrUtils.__Global.StringStartsWith(oa(index).pf(), SBStrUtils.__Global.ZipPathNormalizeSlashes(file.pf() + "\\"))) {
						// p removes a non-archived child from the list, so index steps back to
						// revisit the same slot. With dir\a at 0 and dir\b at 1, removing dir\a
						// sets index to -1 and then 0, which now holds dir\b.
						int next = index;
						if (!oa(index).esd) next--;
						oa(index).p();
						index = next;
					}
					index++;
				}
			}
		}
		protected internal override void oS() {
			if (o || h) return;
			int count = n();
			for (int index = 0; index < count; index++) {
				if (oa(index).esd) jV.n(40894470, "Cannot delete file in archive");
			}
		}

		protected internal override void DQ(object item) {
			if (h) return;
			int count = n();
			for (int index = 0; index < count; index++) {
				if (SBStrUtils.__Global.StringEquals((item as bXX).pf(), oa(index).pf(), true)) jV.n(40894471, "The archive already contains file with this name");
			}
		}

		protected internal override void aC(int index, object item) {
			if (h) return;
			if (item is bXX) {
				(item as bXX).erp = this;
				(item as bXX).V = J;
			}
		}

		protected internal override void DU(object item) {
			if (o || h) return;
			// Archived entries are refused before the directory cascade in oN runs.
			if ((item is bXX) && (item as bXX).esd) jV.n(40894470, "Cannot delete file in archive");
			if (item is bXX) oN(item as bXX);
		}

		protected internal override void DG(int index) {
			if (o || h) return;
			if (oa(index).esd) jV.n(40894470, "Cannot delete file in archive");
			oN(oa(index));
		}
		public override jk DF() {
			return new bXL();
		}

		public override jf DK() {
			return new bXX();
		}

		public bXX oa(int index) {
			return (bXX)E(index);
		}

		public bXL() {
			o = false;
			h = false;
			J = false;
		}

		public override void DG() {
			base.DG();
		}

		public override void aC(jk source) {
			if (!(source is bXL)) jV.M();
			base.aC(source);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void oD(bool value) {
			h = value;
		}
	}
}
