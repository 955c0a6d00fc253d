/*
 * Holds the metadata of one archive entry: its path, dates, sizes, encryption, signatures,
 * attribute text, data source and pending action. X, M, N and V fill it from ZIP, TAR, GZip and
 * BZip2 library objects, and each of them sets o to mark the entry as coming from an archive. Once
 * o is set, renaming and re-dating are refused, and d() marks the entry with action 3 instead of
 * removing it from its owning list fio. W renders ZIP attributes as "dos:" or "unix:" text in fiw,
 * and F parses that text back onto an entry. vF validates an action and, for action 3 on a
 * directory, passes it on to the entries beneath it in fio.
 */
using System;
using System.Runtime.CompilerServices;
using SBArcZip;
using SBArcTar;
using SBArcGZip;
using SBArcBZip2;
using SBDiskFSAdapter;

namespace sbx240K
{
	[ap("ArchivedFile", 8705, "")]
	public class dCB : Qm
	{
		/// <summary>
		/// Owning list; d() removes this entry from it, and vF scans it for entries under a
		/// directory.
		/// </summary>
		protected internal dCw fio;
		/// <summary>
		/// Entry path inside the archive; s() and G() split it into parent and last component.
		/// </summary>
		protected internal string q;
		protected internal System.DateTime fip;
		protected internal long fiq;
		protected internal long fir;
		protected internal bool C;
		/// <summary>
		/// Encryption kind set by X: 1 not encrypted, 2 encrypted but neither WinZip nor strong, 3
		/// WinZip, 4 strong; 0 until loaded.
		/// </summary>
		protected internal int U;
		protected internal string fis;
		/// <summary>
		/// Key size; stays 0 when strong-encryption info is not loaded.
		/// </summary>
		protected internal uint fit;
		protected internal bool fiu;
		protected internal int j;
		/// <summary>
		/// Local file path; G(bool) reads its times from disk.
		/// </summary>
		protected internal string x;
		/// <summary>
		/// Time taken from the local file on first use by G(bool); stays empty until FileGetTimes
		/// succeeds.
		/// </summary>
		protected internal System.DateTime fiv;
		/// <summary>
		/// Data source, limited by vW to 0..2; G(bool) returns true at once when it is not 0.
		/// </summary>
		protected internal int B;
		/// <summary>
		/// Action, limited by vF to 0..5; the constructor starts it at 1.
		/// </summary>
		protected internal int E;
		protected internal string fiw;
		/// <summary>
		/// y and v narrow which actions vF accepts; o marks an entry loaded from an archive.
		/// </summary>
		protected internal bool y;
		protected internal bool v;
		protected internal bool o;

		/// <summary>
		/// Builds fiw from a ZIP entry; compatibility values other than 0 and 3 leave it empty.
		/// </summary>
		protected internal void W(TElZipArchiveDirectoryEntry entry)
		{
			fiw = "";
			if (entry.FileAttributesCompatibility == 0)
			{
				fiw = "dos:";
				if (entry.Attributes.ReadOnly) fiw += "readonly;";
				if (entry.Attributes.Hidden) fiw += "hidden;";
				if (entry.Attributes.System) fiw += "system;";
				if (entry.Attributes.VolumeLabel) fiw += "volumeLabel;";
				if (entry.Attributes.Directory) fiw += "directory;";
				if (entry.Attributes.Archive) fiw += "archive;";
				// A length above 4 means at least one flag followed "dos:", so the trailing ';' is
				// dropped: ReadOnly plus Archive gives "dos:readonly;archive;" and then
				// "dos:readonly;archive".
				if (fiw.Length > 4) fiw = fiw.Substring(0, fiw.Length - 1);
				return;
			}

			// Writes exactly ten characters after "unix:", e.g. a directory with owner rwx and
			// others r-x gives "unix:drwxr-xr-x"; F reads only a ten-character form this way.
			if (entry.FileAttributesCompatibility == 3)
			{
				fiw = "unix:";
				if (entry.UnixAttributes.FileType == TSBZipUnixFileType.uftDirectory) fiw += "d";
				else fiw += "-";
				if (entry.UnixAttributes.OwnerRead) fiw += "r";
				else fiw += "-";
				if (entry.UnixAttributes.OwnerWrite) fiw += "w";
				else fiw += "-";
				if (entry.UnixAttributes.OwnerExecute) fiw += "x";
				else fiw += "-";
				if (entry.UnixAttributes.GroupRead) fiw += "r";
				else fiw += "-";
				if (entry.UnixAttributes.GroupWrite) fiw += "w";
				else fiw += "-";
				if (entry.UnixAttributes.GroupExecute) fiw += "x";
				else fiw += "-";
				if (entry.UnixAttributes.OtherRead) fiw += "r";
				else fiw += "-";
				if (entry.UnixAttributes.OtherWrite) fiw += "w";
				else fiw += "-";
				if (entry.UnixAttributes.OtherExecute) fiw += "x";
				else fiw += "-";
			}
		}

		/// <summary>
		/// Inverse of W: applies the text in fiw to an entry. Text starting with neither prefix
		/// leaves the entry untouched.
		/// </summary>
		protected internal void F(TElZipArchiveDirectoryEntry entry)
		{
			string s;
			int i;
			string[] sa = new string[0];
			int l;

			s = Qe.b(fiw);
			if (s == null || s.Length == 0) return;
			if (SBStrUtils.__Global.StringStartsWith(s, "dos:"))
			{
				// All six flags are cleared first, so only the names listed in the text end up
				// set.
				entry.FileAttributesCompatibility = 0;
				entry.Attributes.ReadOnly = false;
				entry.Attributes.Hidden = false;
				entry.Attributes.System = false;
				entry.Attributes.VolumeLabel = false;
				entry.Attributes.Directory = false;
				entry.Attributes.Archive = false;
				// 4 is the length of "dos:".
				s = Qe.JC(s, Qe.d() + 4);
				s = Qe.b(s);
				// Commas, spaces, colons and line breaks all act as separators, so "dos:hidden,
				// system" yields the tokens hidden and system; tokens with other names are
				// ignored.
				s = SBStrUtils.__Global.StringReplace(s, ",", ";");
				s = SBStrUtils.__Global.StringReplace(s, " ", ";");
				s = SBStrUtils.__Global.StringReplace(s, ":", ";");
				s = SBStrUtils.__Global.StringReplace(s, "\r", ";");
				s = SBStrUtils.__Global.StringReplace(s, "\n", ";");
				sa = Qe.f(s, ';', true);
				l = (sa == null) ? 0 : sa.Length;
				for (i = 0; i < l; i += 1)
				{
					s = Qe.b(sa[i]);
					if (Qe.d(s, "readonly")) entry.Attributes.ReadOnly = true;
					else
					{
						if (Qe.d(s, "hidden")) entry.Attributes.Hidden = true;
						else
						{
							if (Qe.d(s, "system")) entry.Attributes.System = true;
							else
							{
								if (Qe.d(s, "volumeLabel")) entry.Attributes.VolumeLabel = true;
								else
								{
									if (Qe.d(s, "directory")) entry.Attributes.Directory = true;
									else
									{
										if (Qe.d(s, "archive")) entry.Attributes.Archive = true;
									}
								}
							}
						}
					}
				}
				return;
			}

			if (SBStrUtils.__Global.StringStartsWith(s, "unix:"))
			{
				entry.FileAttributesCompatibility = 3;
				// Starts from a regular file with every permission, so text in neither form below
				// keeps these defaults.
				entry.UnixAttributes.FileType = TSBZipUnixFileType.uftRegularFile;
				entry.UnixAttributes.OwnerRead = true;
				entry.UnixAttributes.OwnerWrite = true;
				entry.UnixAttributes.OwnerExecute = true;
				entry.UnixAttributes.GroupRead = true;
				entry.UnixAttributes.GroupWrite = true;
				entry.UnixAttributes.GroupExecute = true;
				entry.UnixAttributes.OtherRead = true;
				entry.UnixAttributes.OtherWrite = true;
				entry.UnixAttributes.OtherExecute = true;
				s = Qe.JC(s, Qe.d() + 5);
				s = Qe.b(s);
				// A ten-character mode string is read by position; any character other than the
				// expected letter clears that bit, so "-rw-r--r--" gives owner read/write and read
				// for group and others.
				if (s != null && s.Length == 10)
				{
					if (s[Qe.d()] == 'd') entry.UnixAttributes.FileType = TSBZipUnixFileType.uftDirectory;
					entry.UnixAttributes.OwnerRead = s[Qe.d() + 1] == 'r';
					entry.UnixAttributes.OwnerWrite = s[Qe.d() + 2] == 'w';
					entry.UnixAttributes.OwnerExecute = s[Qe.d() + 3] == 'x';
					entry.UnixAttributes.GroupRead = s[Qe.d() + 4] == 'r';
					entry.UnixAttributes.GroupWrite = s[Qe.d() + 5] == 'w';
					entry.UnixAttributes.GroupExecute = s[Qe.d() + 6] == 'x';
					entry.UnixAttributes.OtherRead = s[Qe.d() + 7] == 'r';
					entry.UnixAttributes.OtherWrite = s[Qe.d() + 8] == 'w';
					entry.UnixAttributes.OtherExecute = s[Qe.d() + 9] == 'x';
				}
				else
				{
					// Other text goes to Qe.Jy with -1 as the sentinel, and any result other than
					// -1 replaces RawAttributes.
					long raw = Qe.Jy(s, -1L);
					if (raw != -1L) entry.UnixAttributes.RawAttributes = (uint)raw;
				}
				return;
			}
		}

		/// <summary>
		/// Loads a ZIP entry: WinZip encryption is tested before strong encryption, and W renders
		/// the attributes.
		/// </summary>
		public void X(TElZipArchiveDirectoryEntry entry)
		{
			dCB self = this;

			self.q = entry.Path;
			self.fip = entry.FileDateModified;
			self.fiq = ((Int64)(entry.FileSize));
			self.fir = ((Int64)(entry.CompressedSize));
			self.C = entry.IsDirectory;
			self.fis = "";
			self.fit = 0;
			if (entry.Encrypted)
			{
				if (entry.WinZipEncryption)
				{
					self.U = 3;
					self.fit = entry.WinZipAesKeySize;
				}
				else
				{
					if (entry.StrongEncryption)
					{
						self.U = 4;
						if (entry.StrongEncryptionInfoLoaded)
						{
							self.fis = dCi.gK(entry.StrongEncryptionInfo.EncryptionAlgorithm);
							self.fit = entry.StrongEncryptionInfo.KeyLength;
						}
					}
					else self.U = 2;
				}
			}
			else self.U = 1;
			self.fiu = entry.Signed;
			self.j = entry.SignatureCount;
			self.W(entry);
			this.o = true;
		}

		/// <summary>
		/// Loads a TAR entry as unencrypted and unsigned; fiw is not touched.
		/// </summary>
		public void M(TElTarArchiveDirectoryEntry entry)
		{
			dCB self = this;

			self.q = entry.Path;
			self.fip = entry.FileDateModified;
			self.fiq = ((Int64)(entry.FileSize));
			self.fir = ((Int64)(entry.CompressedSize));
			self.C = entry.IsDirectory;
			self.U = 1;
			self.fis = "";
			self.fit = 0;
			self.fiu = false;
			self.j = 0;
			this.o = true;
		}

		/// <summary>
		/// Loads GZip attributes; compressed size is 0 and the entry is never a directory.
		/// </summary>
		public void N(TElGZipFileAttributes attributes)
		{
			dCB self = this;

			self.q = attributes.FileName;
			self.fip = attributes.ModifyTime;
			self.fiq = attributes.FileSize;
			self.fir = 0;
			self.C = false;
			self.U = 1;
			self.fis = "";
			self.fit = 0;
			self.fiu = false;
			self.j = 0;
			this.o = true;
		}

		/// <summary>
		/// Derives the output name from the BZip2 file name; fip and fiq are not set here.
		/// </summary>
		public void V(TElBZip2Reader reader, string fileName)
		{
			dCB self = this;
			int i;

			if (SBStrUtils.__Global.StringIsEmpty(fileName)) self.q = "temp.extracted";
			else
			{
				// For "data.bz2", i is 4, StringRemove gives "data", and with no extension left
				// the name becomes "data.extracted"; "a.tar.bz2" keeps "a.tar". A name starting
				// with ".bz2" gives i = 0 and is kept whole.
				i = SBStrUtils.__Global.StringIndexOf(fileName, ".bz2");
				if (i > 0) self.q = SBStrUtils.__Global.StringRemove(fileName, i);
				else self.q = fileName;
				if (SBStrUtils.__Global.SBExtractFileExt(self.q) == "") self.q += ".extracted";
			}
			self.fir = reader.CompressedSize;
			self.C = false;
			self.U = 1;
			self.fis = "";
			self.fit = 0;
			self.fiu = false;
			self.j = 0;
			this.o = true;
		}

		/// <summary>
		/// Checks the local file named by x, and with checkModified also that its time is after
		/// fip.
		/// </summary>
		public bool G(bool checkModified)
		{
			dCB self = this;
			System.DateTime creationTime = new System.DateTime();
			System.DateTime lastAccessTime = new System.DateTime();
			System.DateTime lastWriteTime = new System.DateTime();
			bool result = false;
			TElDiskFileSystemAdapter adapter;

			result = true;
			if (self.B != 0) return result;
			if (SBStrUtils.__Global.StringIsEmpty(self.x))
			{
				result = false;
				return result;
			}
			if (SBDateUtils.__Global.IsEmptyDateTime(self.fiv))
			{
				{
					adapter = new TElDiskFileSystemAdapter();
					try
					{
						// The adapter is released in finally even when FileGetTimes throws; the
						// last access time is stored when it returns 0.
						if (((adapter.FileGetTimes(self.x, ref creationTime, ref lastAccessTime, ref lastWriteTime)) == 0))
						{
							self.fiv = lastAccessTime;
						}
					}
					finally
					{
						object freed = adapter;
						Qe.G(ref freed);
					}
				}
			}
			if ((checkModified) && (!SBDateUtils.__Global.DateTimeAfter(self.fiv, self.fip))) result = false;
			return result;
		}

		/// <summary>
		/// Entries from an archive are only marked with action 3, while others leave fio. fio.D
		/// stays set during Remove so that vF skips its directory scan while the removal runs.
		/// </summary>
		public void d()
		{
			dCB self = this;

			if (o) self.E = 3;
			else
			{
				if (!(fio == null))
				{
					fio.D = true;
					try
					{
						fio.Remove(self);
					}
					finally
					{
						fio.D = false;
					}
				}
			}
		}

		public override Qm vS()
		{
			Qm result;
			result = new dCB();
			return result;
		}

		/// <summary>
		/// Copies every field, including the same fio reference; Qe.Q() runs first when source is
		/// not a dCB.
		/// </summary>
		public override void YB(Qm source)
		{
			dCB self = this;

			if (!(source is dCB)) Qe.Q();
			self.fio = ((source as dCB).fio);
			self.q = ((source as dCB).q);
			self.fip = ((source as dCB).fip);
			self.fiq = ((source as dCB).fiq);
			self.fir = ((source as dCB).fir);
			self.C = ((source as dCB).C);
			self.U = ((source as dCB).U);
			self.fis = ((source as dCB).fis);
			self.fit = ((source as dCB).fit);
			self.fiu = ((source as dCB).fiu);
			self.j = ((source as dCB).j);
			self.x = ((source as dCB).x);
			self.fiv = ((source as dCB).fiv);
			self.B = ((source as dCB).B);
			self.E = ((source as dCB).E);
			self.fiw = ((source as dCB).fiw);
			self.y = ((source as dCB).y);
			self.v = ((source as dCB).v);
			self.o = ((source as dCB).o);
		}

		public string s()
		{
			string result;
			result = SBStrUtils.__Global.ZipPathCutLastComponent(q);
			return result;
		}

		public string G()
		{
			string result;
			result = SBStrUtils.__Global.ZipPathLastComponent(q);
			return result;
		}

		/// <summary>
		/// Renames only when the name differs from the last component, and keeps the parent path.
		/// </summary>
		public void b(string name)
		{
			dCB self = this;

			if (!SBStrUtils.__Global.StringEquals(name, self.G(), true))
			{
				if (o) Qe.y(0x00100004, "Cannot modify file in archive");
				else q = SBStrUtils.__Global.ZipPathConcatenate(self.s(), name);
			}
		}

		public string u()
		{
			return q;
		}

		public string X()
		{
			string result;
			result = Qe.M(fip);
			return result;
		}

		public void R(string date)
		{
			if (o) Qe.y(0x00100004, "Cannot modify file in archive");
			else fip = Qe.N(date);
		}

		public long L()
		{
			return fiq;
		}

		public long O()
		{
			return fir;
		}

		public bool J()
		{
			return C;
		}

		public bool Q()
		{
			return !(o);
		}

		public int dY()
		{
			return U;
		}

		public string dd()
		{
			return fis;
		}

		public int df()
		{
			return ((int)(fit));
		}

		public bool dH()
		{
			return fiu;
		}

		public int dm()
		{
			return j;
		}

		public string dC()
		{
			return x;
		}

		public void Z(string path)
		{
			x = path;
		}

		public int de()
		{
			return B;
		}

		/// <summary>
		/// Only 0, 1 and 2 pass the check; B is assigned after it.
		/// </summary>
		public void vW([az("FileDataSource")] int source)
		{
			int i;

			switch (source)
			{
				case 0:
				case 1:
				case 2:
					i = 1;
					break;
				default:
					i = 0;
					break;
			}
			if ((i == 0)) Qe.y(0x02700004, "Unsupported source");
			B = source;
		}

		public int ds()
		{
			return E;
		}

		public void vF([az("ArchiveActionType")] int action)
		{
			dCB self = this;
			int I, k;

			switch (action)
			{
				case 0:
				case 1:
				case 2:
				case 3:
				case 4:
				case 5:
					I = 1;
					break;
				default:
					I = 0;
					break;
			}
			if ((I == 0)) Qe.y(0x02700005, "Unsupported action");
			// With y set: if v is also set, actions 0..3 fail the check; if v is clear, 4 and 5
			// fail, and so do 1..3 unless o is set, which leaves a new entry only action 0.
			if (self.y)
			{
				switch (action)
				{
					case 0:
					case 1:
					case 2:
					case 3:
						k = 1;
						break;
					default:
						k = 0;
						break;
				}
				if ((self.v) && (k != 0)) Qe.y(0x02700005, "Unsupported action");
				switch (action)
				{
					case 4:
					case 5:
						I = 1;
						break;
					default:
						I = 0;
						break;
				}
				if ((!(self.v)) && (I != 0)) Qe.y(0x02700005, "Unsupported action");
				switch (action)
				{
					case 1:
					case 2:
					case 3:
						k = 1;
						break;
					default:
						k = 0;
						break;
				}
				if ((!(self.v)) && (!(self.o)) && (k != 0)) Qe.y(0x02700005, "Unsupported action");
			}
			// Nothing happens when the action is unchanged, so setting 3 twice scans fio only
			// once.
			if (!(self.E == action))
			{
				E = action;
				// Action 3 on a directory reaches every entry in fio whose path starts with the
				// directory path plus a separator, nested levels included, since matching is by
				// prefix.
				if (((action == 3) && (C)) && !(fio == null))
				{
					if (fio.D) return;
					for (int i = 0; i < fio.get_Count(); i++)
					{
						if (SBStrUtils.__Global.StringStartsWith(fio.b(i).dr(), SBStrUtils.__Global.ZipPathNormalizeSlashes(q + "\\")))
						{
							int next = i;
							// An entry not from an archive is removed from fio by d(), which
							// shifts later items down, so i is moved back one to recheck that
							// index; entries from an archive stay and the scan moves on.
							if (!(fio.b(i).o)) next -= 1;
							fio.b(i).d();
							i = next;
						}
					}
				}
			}
		}

		public string dG()
		{
			return fiw;
		}

		public void vX(string attributes)
		{
			fiw = attributes;
		}

		/// <summary>
		/// Defaults: empty strings and dates, no owner, source 0, action 1, all flags clear.
		/// </summary>
		public dCB()
		{
			fio = null;
			q = "";
			fip = SBDateUtils.__Global.EmptyDateTime();
			fiq = 0;
			fir = 0;
			C = false;
			U = 0;
			fis = "";
			fit = 0;
			fiu = false;
			j = 0;
			x = "";
			fiw = "";
			fiv = SBDateUtils.__Global.EmptyDateTime();
			B = 0;
			E = 1;
			y = false;
			v = false;
			o = false;
		}

		public override void vo()
		{
			base.vo();
		}

		/// <summary>
		/// The members from here on forward to the accessors above; the setters of q_ and f go
		/// through vW and vF, so they are validated in the same way.
		/// </summary>
		[SpecialName]
		public string dr()
		{
			dCB self = this;
			return self.u();
		}

		[SpecialName]
		public string du()
		{
			dCB self = this;
			return self.s();
		}

		[SpecialName]
		public string dX()
		{
			dCB self = this;
			return self.G();
		}

		[SpecialName]
		public string dt()
		{
			dCB self = this;
			return self.X();
		}

		[SpecialName]
		public long di()
		{
			dCB self = this;
			return self.L();
		}

		[SpecialName]
		public bool dw()
		{
			dCB self = this;
			return self.J();
		}

		[SpecialName]
		public bool dB()
		{
			dCB self = this;
			return self.Q();
		}

		[az("ArchiveEncryptionType")]
		public int Y
		{
			get
			{
				dCB self = this;
				return self.dY();
			}
		}

		[SpecialName]
		public string dp()
		{
			dCB self = this;
			return self.dC();
		}

		[SpecialName]
		public void vM(string path)
		{
			dCB self = this;
			self.Z(path);
		}

		[az("FileDataSource")]
		public int q_
		{
			get
			{
				dCB self = this;
				return self.de();
			}
			set
			{
				dCB self = this;
				self.vW(value);
			}
		}

		[az("ArchiveActionType")]
		public int f
		{
			get
			{
				dCB self = this;
				return self.ds();
			}
			set
			{
				dCB self = this;
				self.vF(value);
			}
		}

	}
}
