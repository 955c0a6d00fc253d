/*
 * Models the file list of an archive and the rules for changing it. vHg maps encryption algorithm
 * names to numeric identifiers and back, and gives key lengths. A vHJ entry is filled from ZIP,
 * TAR, GZip or BZip2 reader data, and that sets dpk to mark it as stored in the archive; an entry
 * built with the constructor starts unstored. vHT holds the entries, and its DQ overrides refuse
 * to remove stored entries, reject a path already present (ignoring case), and bind each inserted
 * entry to the list. Removing or marking a directory cascades to the entries under its path:
 * stored ones get action 3 and unstored ones are removed, with the list's J flag set so its own
 * checks are skipped during that removal.
 */
using System;
using System.Collections;
using SBArchive;
using SBArchiveConst;
using SBArcZip;

namespace sbx200N
{
	[DB("ArchiveEncryptionType")]
	public class vHE
	{
		static internal byte [] dv;
	}

	public class vHg
	{
		/// <summary>
		/// Compares name, ignoring case, with the Di.xL text for each identifier and with fixed
		/// aliases, so "3des168" and "3DES" both give 26115. A name that matches nothing gives
		/// 65535.
		/// </summary>
		public static uint P(string name)
		{
			if (SBStrUtils.__Global.StringEquals(name, Di.xL(26113), true) || SBStrUtils.__Global.StringEquals(name, "DES", true)) return 26113; else if (SBStrUtils.__Global.StringEquals(name, Di.xL(26115), true) || (SBStrUtils.__Global.StringEquals(name, "3DES168", true) || SBStrUtils.__Global.StringEquals(name, "3DES", true))) return 26115; else if (SBStrUtils.__Global.StringEquals(name, Di.xL(26121), true) || SBStrUtils.__Global.StringEquals(name, "3DES112", true)) return 26121; else if (SBStrUtils.__Global.StringEquals(name, Di.xL(26126), true) || SBStrUtils.__Global.StringEquals(name, "AES128", true)) return 26126; else if (SBStrUtils.__Global.StringEquals(name, Di.xL(26127), true) || SBStrUtils.__Global.StringEquals(name, "AES192", true)) return 26127; else if (SBStrUtils.__Global.StringEquals(name, Di.xL(26128), true) || SBStrUtils.__Global.StringEquals(name, "AES256", true)) return 26128; else if (SBStrUtils.__Global.StringEquals(name, Di.xL(26370), true) || SBStrUtils.__Global.StringEquals(name, "RC2", true)) return 26370; else if (SBStrUtils.__Global.StringEquals(name, Di.xL(26400), true) || SBStrUtils.__Global.StringEquals(name, "BLOWFISH", true)) return 26400; else if (SBStrUtils.__Global.StringEquals(name, Di.xL(26401), true) || SBStrUtils.__Global.StringEquals(name, "TWOFISH", true)) return 26401; else if (SBStrUtils.__Global.StringEquals(name, Di.xL(26625), true) || SBStrUtils.__Global.StringEquals(name, "RC4", true)) return 26625; else return 65535;
		}

		public static string w(uint algorithm)
		{
			if (algorithm == 26113) return "DES"; else if (algorithm == 26114) return "RC2"; else if (algorithm == 26115) return "3DES"; else if (algorithm == 26121) return "3DES112"; else if (algorithm == 26126) return "AES128"; else if (algorithm == 26127) return "AES192"; else if (algorithm == 26128) return "AES256"; else if (algorithm == 26370) return "RC2"; else if (algorithm == 26400) return "BLOWFISH"; else if (algorithm == 26401) return "TWOFISH"; else if (algorithm == 26625) return "RC4"; else return "Unknown";
		}

		/// <summary>
		/// Gives the key length in bits for each identifier: 26128 gives 256 and 26121 gives 128.
		/// Unknown identifiers give 0.
		/// </summary>
		public static uint N(uint algorithm)
		{
			if (algorithm == 26113) return 64; else if (algorithm == 26114) return 64; else if (algorithm == 26115) return 192; else if (algorithm == 26121) return 128; else if (algorithm == 26126) return 128; else if (algorithm == 26127) return 192; else if (algorithm == 26128) return 256; else if (algorithm == 26370) return 64; else if (algorithm == 26400) return 128; else if (algorithm == 26401) return 128; else if (algorithm == 26625) return 64; else return 0;
		}
	}

	/// <summary>
	/// Holds vHJ entries. U is copied into the L flag of each inserted entry. While J is true, the
	/// removal checks and the whole-list check return at once; vHJ.A sets J around its own Remove
	/// call.
	/// </summary>
	[fA("ArchivedFileList", "ArchivedFile")]
	public class vHT : DQ, IList
	{
		protected internal bool U, J;

		/// <summary>
		/// Cascade for a directory entry. Each entry whose path starts with the directory path plus
		/// a backslash, normalized by ZipPathNormalizeSlashes, is passed to A. A non-directory
		/// entry does nothing.
		/// </summary>
		protected internal void O(vHJ entry)
		{
			vHT list = this;
			if (entry.iC())
			{
				// The index moves in the loop body because A removes an unstored entry and the
				// later items shift down. next-- cancels the index++ so the item that moved into
				// the slot is checked. Take a directory at 0 with an unstored child at 1 and a
				// stored child at 2. The first child is removed and index stays 1. The stored
				// child, now at 1, is marked and index becomes 2. The loop ends at count 2.
				for (int index = 0; index < list.E(); )
				{
					if (SBStrUtils.__Global.StringStartsWith(list.V(index).@is(), SBStrUtils.__Global.ZipPathNormalizeSlashes(entry.@is() + "\\")))
					{
						int next = index;
						if (!list.V(index).dpk) next--;
						list.V(index).A();
						index = next;
					}
					index++;
				}
			}
		}

		/// <summary>
		/// Unless J is set, calls Di.w with 40894470 for each stored entry. A list holding any
		/// entry loaded from the archive is therefore refused, and an empty list passes.
		/// </summary>
		protected internal override void ph()
		{
			vHT list = this;
			if (J) return;
			int last = list.E() - 1;
			int index = 0;
			if (index <= last)
			{
				// last becomes the count, so the do-while visits indexes 0 to count-1. The if
				// above skips the loop for an empty list.
				last++;
				do {
					if (list.V(index).dpk) Di.w(40894470, @"Cannot delete file in archive");
					index++;
				}
				while (index != last);
			}
		}

		/// <summary>
		/// Calls Di.w with 40894471 when the new item's path equals an existing path, ignoring
		/// case. Unlike the removal checks, this check ignores J.
		/// </summary>
		protected internal override void oo(object item)
		{
			vHT list = this;
			int last = list.E() - 1;
			int index = 0;
			if (index <= last)
			{
				last++;
				do {
					if (SBStrUtils.__Global.StringEquals((item as vHJ).@is(), list.V(index).@is(), true)) Di.w(40894471, @"The archive already contains file with this name");
					index++;
				}
				while (index != last);
			}
		}

		/// <summary>
		/// Binds an inserted vHJ to this list through dpa and copies U into its L. vHJ.c reads L to
		/// decide which actions are allowed.
		/// </summary>
		protected internal override void th(int index, object item)
		{
			if (item is vHJ)
			{
				(item as vHJ).dpa = this;
				(item as vHJ).L = U;
			}
		}

		/// <summary>
		/// Returns at once while J is set, which lets A's own Remove skip both the stored-entry
		/// refusal and a second cascade. Otherwise a stored entry is refused and a directory
		/// cascades through O.
		/// </summary>
		protected internal override void op(object item)
		{
			vHT list = this;
			if (J) return;
			if (item is vHJ && (item as vHJ).dpk) Di.w(40894470, @"Cannot delete file in archive");
			if (item is vHJ) list.O(item as vHJ);
		}

		protected internal override void ou(int index)
		{
			vHT list = this;
			if (J) return;
			if (list.V(index).dpk) Di.w(40894470, @"Cannot delete file in archive");
			list.O(list.V(index));
		}

		public override DQ oW()
		{
			return new vHT();
		}

		public override Dy oJ()
		{
			return new vHJ();
		}

		/// <summary>
		/// Uses a direct cast, so an item that is not a vHJ throws InvalidCastException.
		/// </summary>
		public vHJ V(int index)
		{
			vHT list = this;
			return (vHJ)list.O(index);
		}

		public vHT()
		{
			J = false;
			U = false;
		}

		public override void oh()
		{
			base.oh();
		}

		public override void tW(DQ source)
		{
			if (!(source is vHT)) Di.D();
			base.tW(source);
		}
	}

	/// <summary>
	/// Represents one archive entry. The readers fill dpb (path), dpc (modification time), dpd
	/// (size), B (compressed size), dpe (directory flag), X (encryption kind), dpf and dpg
	/// (algorithm name and key length), J (signed) and dph (signature count). dpi is a local path
	/// whose time is cached in a; G is the data source and dpj the action. dpk marks entries loaded
	/// from an archive, and o and L limit the actions that c accepts.
	/// </summary>
	[ff("ArchivedFile", 8705, "")]
	public class vHJ : Dy
	{
		protected internal vHT dpa;
		protected internal string dpb;
		protected internal DateTime dpc;
		protected internal long dpd, B;
		protected internal bool dpe;
		protected internal int X;
		protected internal string dpf;
		protected internal uint dpg;
		protected internal bool J;
		protected internal int dph;
		protected internal string dpi;
		protected internal DateTime a;
		protected internal int G, dpj;
		protected internal bool o, L, dpk;

		/// <summary>
		/// Sets X to 1 when the entry is unencrypted, 3 for WinZip encryption (with its AES key
		/// size in dpg), 4 for strong encryption and 2 for any other encryption. For strong
		/// encryption, the algorithm name and key length are filled only when its info is loaded;
		/// otherwise they stay "" and 0.
		/// </summary>
		protected internal void w(TElZipArchiveDirectoryEntry entry)
		{
			dpb = entry.Path;
			dpc = entry.FileDateModified;
			dpd = entry.FileSize;
			B = entry.CompressedSize;
			dpe = entry.IsDirectory;
			dpf = "";
			dpg = 0;
			if (!entry.Encrypted) X = 1; else if (entry.WinZipEncryption) {
				X = 3;
				dpg = entry.WinZipAesKeySize;
			}
			else if (entry.StrongEncryption) {
				X = 4;
				if (entry.StrongEncryptionInfoLoaded) {
					dpf = vHg.w(entry.StrongEncryptionInfo.EncryptionAlgorithm);
					dpg = entry.StrongEncryptionInfo.KeyLength;
				}
			}
			else X = 2;
			J = entry.Signed;
			dph = entry.SignatureCount;
			dpk = true;
		}

		protected internal void I(SBArcTar.TElTarArchiveDirectoryEntry entry)
		{
			dpb = entry.Path;
			dpc = entry.FileDateModified;
			dpd = entry.FileSize;
			B = entry.CompressedSize;
			dpe = entry.IsDirectory;
			X = 1;
			dpf = "";
			dpg = 0;
			J = false;
			dph = 0;
			dpk = true;
		}

		protected internal void K(SBArcGZip.TElGZipFileAttributes attributes)
		{
			dpb = attributes.FileName;
			dpc = attributes.ModifyTime;
			dpd = attributes.FileSize;
			B = 0;
			dpe = false;
			X = 1;
			dpf = "";
			dpg = 0;
			J = false;
			dph = 0;
			dpk = true;
		}

		/// <summary>
		/// An empty name gives "temp.extracted". Otherwise the name is cut at ".bz2" when that is
		/// found past the start, and ".extracted" is added when no extension remains, so "data.bz2"
		/// becomes "data.extracted". dpc and dpd are not set here.
		/// </summary>
		protected internal void x(SBArcBZip2.TElBZip2Reader reader, string fileName)
		{
			if (SBStrUtils.__Global.StringIsEmpty(fileName)) dpb = "temp.extracted"; else
			{
				int position = SBStrUtils.__Global.StringIndexOf(fileName, ".bz2");
				if (position > 0) dpb = SBStrUtils.__Global.StringRemove(fileName, position); else dpb = fileName;
				if (SBStrUtils.__Global.SBExtractFileExt(dpb) == "") dpb += ".extracted";
			}
			B = reader.CompressedSize;
			dpe = false;
			X = 1;
			dpf = "";
			dpg = 0;
			J = false;
			dph = 0;
			dpk = true;
		}

		/// <summary>
		/// Returns true for any data source other than 0. For source 0, an empty dpi gives false;
		/// otherwise the result is whether the local file's modification time is later than dpc.
		/// </summary>
		protected internal bool U()
		{
			DateTime creationTime, modificationTime, accessTime;
			creationTime = default(DateTime);
			modificationTime = creationTime;
			accessTime = creationTime;
			bool result = true;
			if (G != 0) return result;
			if (SBStrUtils.__Global.StringIsEmpty(dpi))
			{
				result = false;
				return result;
			}
			// Reads the disk time only while a is empty, so later calls reuse the first value.
			if (SBUtils.__Global.IsEmptyDateTime(a))
			{
				SBDiskFSAdapter.TElDiskFileSystemAdapter adapter = new SBDiskFSAdapter.TElDiskFileSystemAdapter();
				try {
					// Only a zero return counts as success. On failure a stays empty and is
					// compared as it is.
					if (adapter.FileGetTimes(dpi, ref creationTime, ref modificationTime, ref accessTime) == 0) a = modificationTime;
				}
				finally {
					// Runs in finally, so the adapter reaches Di.L even when FileGetTimes throws.
					// The variable then takes back whatever reference Di.L leaves.
					object instance = adapter;
					Di.L(ref instance);
					adapter = (SBDiskFSAdapter.TElDiskFileSystemAdapter)instance;
				}
			}
			if (!SBUtils.__Global.DateTimeAfter(a, dpc)) result = false;
			return result;
		}

		/// <summary>
		/// A stored entry is only marked with action 3, because the list refuses to remove it. An
		/// unstored entry is removed with J set, so op skips its checks and cascade. J is cleared
		/// in finally even if Remove throws.
		/// </summary>
		protected internal void A()
		{
			if (dpk) dpj = 3; else
			{
				if (dpa != null)
				{
					dpa.J = true;
					try {
						dpa.Remove(this);
					}
					finally {
						dpa.J = false;
					}
				}
			}
		}

		public override Dy oG()
		{
			return new vHJ();
		}

		/// <summary>
		/// Copies dpa too, so the copy refers to the same owning list as the source.
		/// </summary>
		public override void tG(Dy source)
		{
			if (!(source is vHJ)) Di.D();
			dpa = (source as vHJ).dpa;
			dpb = (source as vHJ).dpb;
			dpc = (source as vHJ).dpc;
			dpd = (source as vHJ).dpd;
			B = (source as vHJ).B;
			dpe = (source as vHJ).dpe;
			X = (source as vHJ).X;
			dpf = (source as vHJ).dpf;
			dpg = (source as vHJ).dpg;
			J = (source as vHJ).J;
			dph = (source as vHJ).dph;
			dpi = (source as vHJ).dpi;
			a = (source as vHJ).a;
			G = (source as vHJ).G;
			dpj = (source as vHJ).dpj;
			o = (source as vHJ).o;
			L = (source as vHJ).L;
			dpk = (source as vHJ).dpk;
		}

		public string O()
		{
			return SBStrUtils.__Global.ZipPathCutLastComponent(dpb);
		}

		public string q()
		{
			return SBStrUtils.__Global.ZipPathLastComponent(dpb);
		}

		/// <summary>
		/// Renames only the last path component, joining the parent path and the new name with
		/// ZipPathConcatenate. A name equal to the current one, ignoring case, does nothing; a
		/// stored entry gets Di.w with 1048580 instead.
		/// </summary>
		public void F(string name)
		{
			vHJ entry = this;
			if (!SBStrUtils.__Global.StringEquals(name, entry.q(), true))
			{
				if (dpk) Di.w(1048580, @"Cannot modify file in archive");
				else dpb = SBStrUtils.__Global.ZipPathConcatenate(entry.O(), name);
			}
		}

		public string M()
		{
			return dpb;
		}

		public string P()
		{
			return Di.g(dpc);
		}

		public void V(string date)
		{
			if (dpk) Di.w(1048580, @"Cannot modify file in archive");
			else dpc = Di.b(date);
		}

		public long g()
		{
			return dpd;
		}

		public long K()
		{
			return B;
		}

		public bool H()
		{
			return dpe;
		}

		public bool T()
		{
			return !dpk;
		}

		public int iB()
		{
			return X;
		}

		public string ii()
		{
			return dpf;
		}

		public int iU()
		{
			return (int)dpg;
		}

		public bool id()
		{
			return J;
		}

		public int ie()
		{
			return dph;
		}

		public string iA()
		{
			return dpi;
		}

		public void j(string path)
		{
			dpi = path;
		}

		public int iW()
		{
			return G;
		}

		/// <summary>
		/// Accepts sources 0, 1 and 2; any other source calls Di.w with 40894468 before the
		/// assignment.
		/// </summary>
		public void S([DX("FileDataSource")] int source)
		{
			if (!(source == 0 || source == 1 || source == 2)) Di.w(40894468, @"Unsupported source");
			G = source;
		}

		public int iv()
		{
			return dpj;
		}

		/// <summary>
		/// The action must be 0 to 5. When o is set, L splits the range. With L, actions 0 to 3 are
		/// rejected. Without L, 4 and 5 are rejected, and an unstored entry also has 1 to 3
		/// rejected, leaving only 0. Setting the current action again does nothing.
		/// </summary>
		public void c([DX("ArchiveActionType")] int action)
		{
			if (!(action == 0 || action == 1 || action == 2 || action == 3 || action == 4 || action == 5)) Di.w(40894469, @"Unsupported action");
			if (o)
			{
				if (L && (action == 0 || action == 1 || action == 2 || action == 3)) Di.w(40894469, @"Unsupported action");
				if (!L && (action == 4 || action == 5)) Di.w(40894469, @"Unsupported action");
				if (!L && !dpk && (action == 1 || action == 2 || action == 3)) Di.w(40894469, @"Unsupported action");
			}
			if (dpj != action)
			{
				dpj = action;
				// Marking a directory with action 3 repeats vHT.O's cascade over the entries under
				// its path, using the same index shift. The cascade is skipped while the list's J
				// is set.
				if (action == 3 && dpe && dpa != null)
				{
					if (dpa.J) return;
					for (int index = 0; index < dpa.Count; )
					{
						if (SBStrUtils.__Global.StringStartsWith(dpa.V(index).@is(), SBStrUtils.__Global.ZipPathNormalizeSlashes(dpb + "\\")))
						{
							int next = index;
							if (!dpa.V(index).dpk) next--;
							dpa.V(index).A();
							index = next;
						}
						index++;
					}
				}
			}
		}

		/// <summary>
		/// A new entry starts unstored, with action 1, source 0, empty times and X set to 0. The
		/// readers give unencrypted entries X = 1.
		/// </summary>
		public vHJ()
		{
			dpa = null;
			dpb = "";
			dpc = SBUtils.__Global.EmptyDateTime();
			dpd = 0;
			B = 0;
			dpe = false;
			X = 0;
			dpf = "";
			dpg = 0;
			J = false;
			dph = 0;
			dpi = "";
			a = SBUtils.__Global.EmptyDateTime();
			G = 0;
			dpj = 1;
			o = false;
			L = false;
			dpk = false;
		}

		public override void oh()
		{
			base.oh();
		}

		public string @is()
		{
			return M();
		}

		public string iX()
		{
			return O();
		}

		public string iO()
		{
			return q();
		}

		public string iq()
		{
			return P();
		}

		public long @if()
		{
			return g();
		}

		public bool iC()
		{
			return H();
		}

		public bool iM()
		{
			return T();
		}

		[DX("ArchiveEncryptionType")]
		public int n
		{
			get
			{
				vHJ entry = this;
				return entry.iB();
			}
		}

		public string iY()
		{
			return iA();
		}

		public void q(string path)
		{
			j(path);
		}

		[DX("FileDataSource")]
		public int C
		{
			get
			{
				vHJ entry = this;
				return entry.iW();
			}
			set
			{
				vHJ entry = this;
				entry.S(value);
			}
		}

		/// <summary>
		/// The setter goes through c, so validation and the directory cascade both apply.
		/// </summary>
		[DX("ArchiveActionType")]
		public int e
		{
			get
			{
				vHJ entry = this;
				return entry.iv();
			}
			set
			{
				vHJ entry = this;
				entry.c(value);
			}
		}
	}
}
