using System;

namespace sbx220k {
	[Ij("ArchivedFile", 8705, "")]
	public class bXX : jf {

		protected internal bXL erp;
		protected internal string erq;
		protected internal System.DateTime N;
		protected internal long ers;
		protected internal long ert;
		protected internal bool eru;
		/// <summary>
		/// erv is 0 until a loader runs. Loaders set it to 1 for unencrypted entries, and n sets it
		/// to 2, 3 or 4 for encrypted ZIP entries depending on the branch.
		/// </summary>
		protected internal int erv;
		protected internal string erw;
		protected internal uint erx;
		protected internal bool ery;
		protected internal int erz;
		protected internal string y;
		protected internal System.DateTime a;
		protected internal int esa;
		protected internal int esb;
		protected internal bool esc;
		protected internal bool V;
		/// <summary>
		/// esd becomes true only when a loader fills the entry from an existing archive.
		/// </summary>
		protected internal bool esd;
		public void n(SBArcZip.TElZipArchiveDirectoryEntry entry) {
			erq = entry.Path;
			N = entry.FileDateModified;
			ers = (long) entry.FileSize;
			ert = (long) entry.CompressedSize;
			eru = entry.IsDirectory;
			// erw and erx are reset first, so only the WinZip branch or loaded strong-encryption
			// info sets them. A WinZip entry with key size 256 ends with erv 3, erx 256 and erw
			// empty.
			erw = "";
			erx = 0;
			if (entry.Encrypted)
				if (entry.WinZipEncryption) {
					erv = 3;
					erx = (uint) entry.WinZipAesKeySize;
				} else
					if (entry.StrongEncryption) {
						erv = 4;
						if (entry.StrongEncryptionInfoLoaded) {
							erw = bXR.n(entry.StrongEncryptionInfo.EncryptionAlgorithm);
							erx = (uint) entry.StrongEncryptionInfo.KeyLength;
						}
					} else erv = 2;
			else erv = 1;
			ery = entry.Signed;
			erz = entry.SignatureCount;
			esd = true;
		}
		public void J(SBArcTar.TElTarArchiveDirectoryEntry entry) {
			erq = entry.Path;
			N = entry.FileDateModified;
			ers = (long) entry.FileSize;
			ert = (long) entry.CompressedSize;
			eru = entry.IsDirectory;
			erv = 1;
			erw = "";
			erx = 0;
			ery = false;
			erz = 0;
			esd = true;
		}
		public void I(SBArcGZip.TElGZipFileAttributes attributes) {
			erq = attributes.FileName;
			N = attributes.ModifyTime;
			ers = (long) attributes.FileSize;
			ert = 0;
			eru = false;
			erv = 1;
			erw = "";
			erx = 0;
			ery = false;
			erz = 0;
			esd = true;
		}
		public void d(SBArcBZip2.TElBZip2Reader reader, string archiveName) {
			// Examples: "data.bz2" gives "data" and then "data.extracted"; "logs.tar.bz2" gives
			// "logs.tar", which keeps its extension; an empty name gives "temp.extracted".
			if (SBStrUtils.__Global.StringIsEmpty(archiveName)) erq = "temp.extracted";else {
				int extensionIndex = SBStrUtils.__Global.StringIndexOf(archiveName, ".bz2");
				if (extensionIndex > 0) erq = SBStrUtils.__Global.StringRemove(archiveName, extensionIndex);else erq = archiveName;
				if (SBStrUtils.__Global.SBExtractFileExt(erq) == "") erq += ".extracted";
			}
			ert = reader.CompressedSize;
			eru = false;
			erv = 1;
			erw = "";
			erx = 0;
			ery = false;
			erz = 0;
			esd = true;
		}
		public bool d() {
			System.DateTime created = default(System.DateTime);
			System.DateTime modified = default(System.DateTime);
			System.DateTime accessed = default(System.DateTime);
			bool result = true;
			// Any non-zero esa returns true. With esa 0, the result requires a local path in y,
			// and it is true when that file's time is after N.
			if (esa != 0) return result;
			if (SBStrUtils.__Global.StringIsEmpty(y)) {
				result = false;
				return result;
			}
			// The local modification time is read once and cached in a. If FileGetTimes does not
			// return 0, a stays empty and is compared as it is.
			if (SBDateUtils.__Global.IsEmptyDateTime(a)) {
				SBDiskFSAdapter.TElDiskFileSystemAdapter adapter = new SBDiskFSAdapter.TElDiskFileSystemAdapter();
				try {
					if (adapter.FileGetTimes(y, ref created, ref modified, ref accessed) == 0) a = modified;
				} finally {
					object disposable = adapter;
					jV.p(ref disposable);
					adapter = (SBDiskFSAdapter.TElDiskFileSystemAdapter)disposable;
				}
			}
			if (!SBDateUtils.__Global.DateTimeAfter(a, N)) result = false;
			return result;
		}
		public void p() {
			// An archived entry stays in the list with action 3. Any other entry is removed from
			// its owner, with erp.o set so the list's delete hooks return early. erp.o is reset in
			// finally even if Remove throws.
			if (esd) esb = 3;else if (erp != null) {
				erp.o = true;
				try {
					erp.Remove(this);
				} finally {
					erp.o = false;
				}
			}
		}
		public override jf DP() {
			return new bXX();
		}

		public override void aK(jf source) {
			if (!(source is bXX)) jV.M();
			bXX other = source as bXX;
			// The copy keeps the same owner list as the source.
			erp = other.erp;
			erq = other.erq;
			N = other.N;
			ers = other.ers;
			ert = other.ert;
			eru = other.eru;
			erv = other.erv;
			erw = other.erw;
			erx = other.erx;
			ery = other.ery;
			erz = other.erz;
			y = other.y;
			a = other.a;
			esa = other.esa;
			esb = other.esb;
			esc = other.esc;
			V = other.V;
			esd = other.esd;
		}

		public string X() {
			return SBStrUtils.__Global.ZipPathCutLastComponent(erq);
		}

		public string n() {
			return SBStrUtils.__Global.ZipPathLastComponent(erq);
		}

		public void u(string fileName) {
			// A rename keeps the directory part from X and replaces only the last component. A
			// name equal to the current one is accepted even for archived entries.
			if (!SBStrUtils.__Global.StringEquals(fileName, n(), true)) if (esd) jV.n(1048580, "Cannot modify file in archive");else erq = SBStrUtils.__Global.ZipPathConcatenate(X(), fileName);
		}

		public string f() {
			return erq;
		}

		public string u() {
			return jV.E(N);
		}

		public void E(string modificationDate) {
			if (esd) jV.n(1048580, "Cannot modify file in archive");else N = jV.W(modificationDate);
		}

		public long L() {
			return ers;
		}

		public long b() {
			return ert;
		}

		public bool s() {
			return eru;
		}

		public bool O() {
			return !esd;
		}

		public int q() {
			return erv;
		}

		public string h() {
			return erw;
		}

		public int t() {
			return (int) erx;
		}

		public bool pd() {
			return ery;
		}

		public int pp() {
			return erz;
		}

		public string py() {
			return y;
		}

		public void c(string localPath) {
			y = localPath;
		}

		public int pX() {
			return esa;
		}

		public void d([jX("FileDataSource")] int source) {
			// Only sources 0, 1 and 2 are accepted.
			if (source < 0 || source > 2) jV.n(40894468, "Unsupported source");
			esa = source;
		}

		public int pn() {
			return esb;
		}

		public void A([jX("ArchiveActionType")] int action) {
			if (action < 0 || action > 5) jV.n(40894469, "Unsupported action");
			// With esc set, V entries accept only actions 4 and 5. Other archived entries accept
			// only 0 to 3, and other non-archived entries accept only 0.
			if (esc) {
				if (V && action >= 0 && action <= 3) jV.n(40894469, "Unsupported action");
				if (!V && (action == 4 || action == 5)) jV.n(40894469, "Unsupported action");
				if (!V && !esd && action >= 1 && action <= 3) jV.n(40894469, "Unsupported action");
			}
			// Setting the current action again does nothing, so the cascade runs only when the
			// action changes.
			if (esb != action) {
				esb = action;
				// Action 3 on a directory applies p to each entry under its path, stepping back
				// after removals as bXL.oN does. The cascade is skipped while erp.o is set.
				if ((action == 3) && (eru) && (erp != null)) {
					if (erp.o) return;
					int index = 0;
					while (true) {
						if (index >= erp.Count) {
							break;
						}
						if (SBStrUtils.__Global.StringStartsWith(erp.oa(index).pf(), SBStrUtils.__Global.ZipPathNormalizeSlashes(erq + "\\"))) {
							int next = index;
							if (!erp.oa(index).esd) next--;
							erp.oa(index).p();
							index = next;
						}
						index++;
					}
				}
			}
		}

		public bXX() {
			erp = null;
			erq = "";
			N = SBDateUtils.__Global.EmptyDateTime();
			ers = 0;
			ert = 0;
			eru = false;
			erv = 0;
			erw = "";
			erx = 0;
			ery = false;
			erz = 0;
			y = "";
			a = SBDateUtils.__Global.EmptyDateTime();
			esa = 0;
			// New entries start with action 1 and esd false, so they can be renamed and removed
			// directly.
			esb = 1;
			esc = false;
			V = false;
			esd = false;
		}

		public override void DG() {
			base.DG();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string pf() {
			return f();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string pR() {
			return X();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string pu() {
			return n();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string pa() {
			return u();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public long pL() {
			return L();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool pb() {
			return s();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool pw() {
			return O();
		}

		[jX("ArchiveEncryptionType")]
		public int G {
			get {
				return q();
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string pi() {
			return py();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void r(string localPath) {
			c(localPath);
		}
		[jX("FileDataSource")]
		public int j {
			get {
				return pX();
			}

			set {
				d(value);
			}
		}

		[jX("ArchiveActionType")]
		public int K {
			get {
				return pn();
			}

			set {
				A(value);
			}
		}
	}
}
