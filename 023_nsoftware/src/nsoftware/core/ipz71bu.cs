/*
 * Keeps a list of files as three parallel lists of entry names, source paths and attribute values,
 * sized by c(int). They are filled one entry at a time or by k(), which expands '|'-separated
 * paths and wildcard patterns and recurses into folders while dh is set. s() prepares the list: it
 * fills missing entry names, records sizes in cz, marks entries that are not excluded and totals
 * their sizes in cv. z() and i(filter) then select entries, call e() and n(), run p(i), e(i) and
 * o(i) for each chosen entry, and finish with b().
 */
using System;
using System.IO;
using nsoftware.core.j2cs;
namespace nsoftware.core
{
	internal abstract class ipz71bu : ipz71ao
	{
		/// <summary>
		/// Base folder prefixed to output file names in a(fileName, ...). m(ipz71i) sets it and
		/// adds a trailing separator.
		/// </summary>
		protected internal ipz71i cx = ipz71i.a("");

		/// <summary>
		/// Allocated by s() together with cz. While null, m(int) returns -1 and h(int) reads sizes
		/// from disk.
		/// </summary>
		public long[] cy = null;

		/// <summary>
		/// Per-entry sizes recorded by s(). RunOperation sums these into cv.
		/// </summary>
		public long[] cz = null;

		/// <summary>
		/// Entry count. c(int) resizes db, dc and dd together with it.
		/// </summary>
		protected internal int da = 0;

		protected internal ipz71a db = new ipz71a();

		protected internal ipz71a dc = new ipz71a();

		protected internal ipz71a dd = new ipz71a();

		protected internal static int di = 256;

		/// <summary>
		/// Recursion flag, on by default. Folders are searched and added with their contents only
		/// while it is set.
		/// </summary>
		protected internal bool dh;

		/// <summary>
		/// Selection flags per entry. The array is grown when too short but not shrunk, so it may
		/// be longer than da.
		/// </summary>
		protected internal bool[] de = new bool[0];

		/// <summary>
		/// '|'-separated patterns of files to exclude.
		/// </summary>
		protected internal ipz71i df = ipz71i.a("");

		/// <summary>
		/// Excluded attribute bits. An entry whose attributes share any bit with this mask is
		/// skipped.
		/// </summary>
		protected internal int dg = 0;

		public abstract long b(int index);

		protected internal abstract void e(int index);

		public abstract void p();

		public abstract void o();

		protected internal abstract void e();

		protected internal abstract void b();

		public ipz71bu(object owner)
			: base(owner)
		{
			this.ct = true;
			this.dh = true;
		}

		public int ab()
		{
			int result = this.da;
			return result;
		}

		/// <summary>
		/// Growing keeps existing entries and gives each new slot an empty name and path and
		/// attribute value 32. Example: going from 2 to 4 fills indexes 2 and 3.
		/// </summary>
		public virtual void c(int count)
		{
			if (this.ai())
			{
				e(125, ipz71i.a("Component is busy."));
			}
			if (count < 0)
			{
				e(117, ipz71i.a("FileCount must be positive."));
			}
			int num = this.da;
			this.da = count;
			this.db.b(count);
			this.dc.b(count);
			this.dd.b(count);
			if (this.da > num)
			{
				int num2 = num;
				while (num2 < this.da)
				{
					this.db.a(num2, new ipz71i(""));
					this.dc.a(num2, new ipz71i(""));
					this.dd.a(num2, new ipz71b3(32));
					num2++;
				}
			}
		}

		public override void h(ipz71i value)
		{
			if (this.ai())
			{
				e(125, ipz71i.a("Component is busy."));
			}
			try
			{
				this.aa();
				this.ah();
				base.e(value);
			}
			catch (IOException ex)
			{
				this.a(ex);
			}
		}

		protected internal void aa()
		{
			this.cy = null;
			this.cz = null;
		}

		/// <summary>
		/// Renaming outside state 2 calls ah() and drops the prepared sizes, so s() must run again
		/// before they are used.
		/// </summary>
		public void c(int index, ipz71i name)
		{
			if (this.cp == 3)
			{
				e(125, ipz71i.a("Component is busy."));
			}
			try
			{
				if (this.cp != 2)
				{
					this.ah();
					this.aa();
				}
				if (index < 0 || index >= this.da)
				{
					e(117, ipz71i.a("Index out of range."));
				}
				this.db.a(index, this.s(name));
			}
			catch (IOException ex)
			{
				this.a(ex);
			}
		}

		public void d(int index, ipz71i path)
		{
			if (index < 0 || index >= this.da)
			{
				e(117, ipz71i.a("Index out of range."));
			}
			this.dc.a(index, this.q(path));
		}

		public void a(int index, int attributes)
		{
			if (index < 0 || index >= this.da)
			{
				e(117, ipz71i.a("Index out of range."));
			}
			this.dd.a(index, new ipz71b3(attributes));
		}

		/// <summary>
		/// Returns -1 for an index out of range, whereas the setters raise error 117.
		/// </summary>
		public int l(int index)
		{
			int result;
			if (index < 0 || index >= this.da)
			{
				result = -1;
			}
			else
			{
				result = ((ipz71b3)this.dd.c(index)).a();
			}
			return result;
		}

		public void l(ipz71i excludedFiles)
		{
			if (this.ai())
			{
				e(125, ipz71i.a("Component is busy."));
			}
			this.df = excludedFiles;
		}

		public ipz71i ad()
		{
			ipz71i result = this.df;
			return result;
		}

		private void SetExcludedAttributes(int attributes)
		{
			if (this.ai())
			{
				e(125, ipz71i.a("Component is busy."));
			}
			this.dg = attributes;
		}

		/// <summary>
		/// A value that ipz71b3.a parses is used as the mask unchanged. On any exception it falls
		/// back to letters: H adds 2, S adds 4, A adds 32 and R adds 1, so "HR" gives 3.
		/// </summary>
		private void ParseExcludedAttributes(ipz71i value)
		{
			int num;
			try
			{
				num = ipz71b3.a(value);
				this.SetExcludedAttributes(num);
				return;
			}
			catch (Exception)
			{
			}
			num = 0;
			value = ipz71i.a(value.f());
			if (value.b('H') != -1)
			{
				num |= 2;
			}
			if (value.b('S') != -1)
			{
				num |= 4;
			}
			if (value.b('A') != -1)
			{
				num |= 32;
			}
			if (value.b('R') != -1)
			{
				num |= 1;
			}
			this.SetExcludedAttributes(num);
		}

		/// <summary>
		/// Builds the letter form in the fixed order H, S, A, R, so mask 3 gives "HR". Bits outside
		/// these four are not shown.
		/// </summary>
		public ipz71i w()
		{
			ipz71i attributes = ipz71i.a("");
			if ((this.dg & 2) != 0)
			{
				attributes = ipz71i.a(attributes, ipz71i.a("H"));
			}
			if ((this.dg & 4) != 0)
			{
				attributes = ipz71i.a(attributes, ipz71i.a("S"));
			}
			if ((this.dg & 32) != 0)
			{
				attributes = ipz71i.a(attributes, ipz71i.a("A"));
			}
			if ((this.dg & 1) != 0)
			{
				attributes = ipz71i.a(attributes, ipz71i.a("R"));
			}
			ipz71i result = attributes;
			return result;
		}

		public void f(bool value)
		{
			this.ct = value;
		}

		public bool ae()
		{
			bool result = this.ct;
			return result;
		}

		public void e(bool value)
		{
			if (this.ai())
			{
				e(125, ipz71i.a("Component is busy."));
			}
			this.dh = value;
		}

		public bool ac()
		{
			bool result = this.dh;
			return result;
		}

		/// <summary>
		/// An empty folder stays empty, so file names are left unprefixed.
		/// </summary>
		public void m(ipz71i directory)
		{
			this.cx = this.q(directory);
			if (!directory.c("") && !this.j(directory))
			{
				this.cx = ipz71i.a(ipz71i.a(this.cx) + ipz71ao.cr);
			}
		}

		public ipz71i y()
		{
			ipz71i result = this.cx;
			return result;
		}

		public ipz71i i(int index)
		{
			ipz71i result;
			if (index < 0 || index >= this.da)
			{
				result = ipz71i.a("");
			}
			else
			{
				result = (ipz71i)this.db.c(index);
			}
			return result;
		}

		public ipz71i k(int index)
		{
			ipz71i result;
			if (index < 0 || index >= this.da)
			{
				result = ipz71i.a("");
			}
			else
			{
				result = (ipz71i)this.dc.c(index);
			}
			return result;
		}

		public long m(int index)
		{
			long result;
			if (this.cy == null)
			{
				result = -1L;
			}
			else
			{
				if (index >= 0 && index < this.da)
				{
					result = this.cy[index];
				}
				else
				{
					result = -1L;
				}
			}
			return result;
		}

		/// <summary>
		/// Once the list is prepared, sizes come from cz, which s() allocates together with cy.
		/// Before that the file is checked on disk, and a missing file gives -1.
		/// </summary>
		public long h(int index)
		{
			long result;
			if (index < 0 || index >= this.da)
			{
				result = -1L;
			}
			else
			{
				if (this.cy != null)
				{
					result = this.cz[index];
				}
				else
				{
					ipz71i path = (ipz71i)this.dc.c(index);
					if (new ipz71p(ipz71i.a(path)).e())
					{
						result = new ipz71p(ipz71i.a(path)).i();
					}
					else
					{
						result = -1L;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// When setting.a() is true the value is read. Writing excludedattributes goes through
		/// ParseExcludedAttributes and returns an empty string. Other names go to the base class.
		/// </summary>
		protected internal override ipz71i i(ipz71ah setting)
		{
			ipz71i result;
			if (setting.a(ipz71i.a("excludedattributes")))
			{
				if (setting.a())
				{
					result = ipz71i.a(ipz71i.a(""), this.w());
				}
				else
				{
					this.ParseExcludedAttributes(setting.e());
					result = ipz71i.a("");
				}
			}
			else
			{
				if (setting.a(ipz71i.a("GuiAvailable")))
				{
					if (setting.a())
					{
						result = ipz71i.a("" + this.al());
					}
					else
					{
						((ipz71a3)(object)this).c(setting.d());
						result = ipz71i.a("");
					}
				}
				else
				{
					result = base.i(setting);
				}
			}
			return result;
		}

		/// <summary>
		/// With a file name, the file is written under cx. An existing folder of that name is
		/// accepted only for an entry ending in '/', and then only gets its time set. Otherwise b
		/// does the writing, and an IOException is reported and gives false.
		/// </summary>
		protected internal bool a(ipz71i fileName, ipz71i entryName, ipz71g stream, long time, int index)
		{
			bool result;
			if (!fileName.c(""))
			{
				fileName = ipz71i.a(this.cx, fileName);
				this.u(fileName);
				if (this.g(fileName))
				{
					if (!entryName.b("/"))
					{
						throw new ipz71bx(112, ipz71i.a(ipz71i.a(ipz71i.a("Can't write file "), fileName), ipz71i.a(": a directory of that name already exists.")));
					}
					new ipz71p(ipz71i.a(fileName)).a(time);
					return true;
				}
			}
			try
			{
				result = this.b(fileName, entryName, stream, time, index);
			}
			catch (IOException ex)
			{
				this.a(ex);
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Returns true when the entry should be left out. An empty path is not excluded. Otherwise
		/// the attribute mask is checked first, then the archive file itself compared by full name,
		/// then the df patterns with their folder parts resolved.
		/// </summary>
		protected internal bool j(int index)
		{
			bool result;
			if (((ipz71i)this.dc.c(index)).c(""))
			{
				result = false;
			}
			else
			{
				if ((this.dg & this.l(index)) != 0)
				{
					result = true;
				}
				else
				{
					if (!this.cw.c(""))
					{
						ipz71i fullName = new ipz71p(ipz71i.a((ipz71i)this.dc.c(index))).f();
						ipz71i archiveName = new ipz71p(ipz71i.a(this.cw)).f();
						if (fullName.c(ipz71i.a(archiveName)))
						{
							return true;
						}
					}
					result = this.a((ipz71i)this.dc.c(index), this.df, true);
				}
			}
			return result;
		}

		/// <summary>
		/// Returns true when the file must be skipped: either the name is empty, or the file can't
		/// be opened for reading, which is reported with code 111. Folders are not opened and give
		/// false.
		/// </summary>
		protected internal bool a(ipz71i fileName, int index)
		{
			bool result;
			if (fileName.c(""))
			{
				result = true;
			}
			else
			{
				if (new ipz71p(ipz71i.a(fileName)).d())
				{
					result = false;
				}
				else
				{
					try
					{
						ipz71n stream = new ipz71n(ipz71i.a(fileName));
						stream.f();
					}
					catch (IOException)
					{
						this.a(ipz71i.a("Could not open file for read."), 111, index, fileName);
						return true;
					}
					result = false;
				}
			}
			return result;
		}

		/// <summary>
		/// The base s() must succeed before sizes are gathered. Example: two files of 10 and 20
		/// bytes, where the second is excluded, end with de {true, false} and cv 10.
		/// </summary>
		protected internal override bool s()
		{
			if (this.ai())
			{
				e(125, ipz71i.a("Component is busy."));
			}
			this.ah();
			this.cv = 0L;
			if (this.de.Length < this.da)
			{
				this.de = new bool[this.da];
			}
			bool result;
			if (!base.s())
			{
				result = false;
			}
			else
			{
				this.aa();
				long[] sizes = new long[this.da];
				int num = 0;
				while (num < this.da)
				{
					if (this.db.c(num).Equals(""))
					{
						this.db.a(num, this.t((ipz71i)this.dc.c(num)));
					}
					sizes[num] = this.h(num);
					bool flag = this.j(num);
					this.de[num] = !flag;
					if (!flag)
					{
						this.cv += sizes[num];
					}
					num++;
				}
				// cy is allocated here only as the marker that m(int) and h(int) test; its values
				// stay zero.
				this.cy = new long[this.da];
				this.cz = sizes;
				result = true;
			}
			return result;
		}

		/// <summary>
		/// cp stays 3 during the loop, so c(int, ipz71i) refuses renames. It drops to 1 only while
		/// an ipz71b0 error is reported, and the loop then goes on to the next file. Setting base.d
		/// stops the loop.
		/// </summary>
		private void ProcessFiles(bool selectedOnly)
		{
			this.cp = 3;
			for (int i = 0; i < this.da; i++)
			{
				if (base.d)
				{
					break;
				}
				if (selectedOnly && !this.de[i])
				{
					continue;
				}
				if ((this.l(i) & this.dg) != 0)
				{
					continue;
				}
				this.p(i);
				try
				{
					this.e(i);
				}
				catch (ipz71b0 ex)
				{
					this.cp = 1;
					this.a(ex.a(), ex.b(), i, this.k(i));
					this.cp = 3;
				}
				this.o(i);
			}
			this.cp = 1;
		}

		protected internal virtual void n()
		{
		}

		/// <summary>
		/// cv totals the sizes to be processed. With a filter it counts only entries whose names
		/// match the filter and miss the df patterns, with folders not resolved; without a filter
		/// it counts every entry. An IOException empties the list before it is reported.
		/// </summary>
		private void RunOperation(bool filtered, ipz71i filter)
		{
			try
			{
				base.d = false;
				if (this.ai())
				{
					e(125, ipz71i.a("Component is busy."));
				}
				if (this.cp != 1)
				{
					this.o();
				}
				this.e();
				this.cu = 0L;
				this.cv = 0L;
				if (filtered)
				{
					if (this.de.Length < this.da)
					{
						this.de = new bool[this.da];
					}
					for (int i = 0; i < this.da; i++)
					{
						this.de[i] = (this.a((ipz71i)this.db.c(i), filter, false) && !this.a((ipz71i)this.db.c(i), this.df, false));
						if (this.de[i])
						{
							this.cv += this.cz[i];
						}
					}
				}
				else
				{
					for (int j = 0; j < this.da; j++)
					{
						this.cv += this.cz[j];
					}
				}
				this.n();
				this.ProcessFiles(filtered);
				this.b();
			}
			catch (IOException ex)
			{
				this.c(0);
				this.ah();
				this.a(ex);
			}
		}

		public virtual void z()
		{
			this.RunOperation(false, ipz71i.a(""));
		}

		public virtual void i(ipz71i filter)
		{
			this.RunOperation(true, filter);
		}

		/// <summary>
		/// Adds one path to the list, and with recurse a folder's whole tree. Child entry names
		/// extend the parent's with a separator, so folder "docs" with child "a.txt" gives "docs",
		/// the separator, then "a.txt". Children are passed a null file, so whether each one is a
		/// folder is checked again.
		/// </summary>
		protected internal void a(ipz71i path, ipz71i entryName, ipz71a existing, ipz71p file, bool isDirectory, bool recurse)
		{
			if (file == null)
			{
				file = new ipz71p(ipz71i.a(path));
				isDirectory = file.d();
			}
			ipz71i fullName = file.f();
			if (!this.cw.c(""))
			{
				ipz71i archiveName = new ipz71p(ipz71i.a(this.cw)).f();
				if (fullName.c(ipz71i.a(archiveName)))
				{
					return;
				}
			}
			// Files already in the list, compared by full name, are skipped so that repeated
			// patterns add no duplicates. A folder already in the list is still searched when
			// recursing.
			bool seen = existing.b(fullName);
			if (seen && !(isDirectory && recurse))
			{
				return;
			}
			if (!seen)
			{
				existing.c(fullName);
				this.c(this.da + 1);
				this.c(this.da - 1, entryName);
				this.d(this.da - 1, path);
				int num = this.a(file, isDirectory);
				this.dd.a(this.da - 1, new ipz71b3(num));
			}
			if (isDirectory)
			{
				if (recurse)
				{
					ipz71p directory = file.b();
					ipz71i[] array = directory.g();
					if (array == null)
					{
						return;
					}
					for (int i = 0; i < array.Length; i++)
					{
						ipz71i childPath = ipz71i.a(AppendSeparator(path), array[i]);
						ipz71i childEntry = ipz71i.a(AppendSeparator(entryName), array[i]);
						this.a(childPath, childEntry, existing, (ipz71p)null, false, recurse);
					}
				}
			}
		}

		/// <summary>
		/// Adds the platform separator unless the path already ends in it or in '/'.
		/// </summary>
		private static ipz71i AppendSeparator(ipz71i path)
		{
			char c = path.b(path.c() - 1);
			ipz71i result;
			if (c == ipz71ao.cr || c == '/')
			{
				result = path;
			}
			else
			{
				result = ipz71i.a(ipz71i.a(path) + ipz71ao.cr);
			}
			return result;
		}

		/// <summary>
		/// Searches a folder for names matching the pattern. Entry names are relative to the search
		/// start, and each level adds "name/" to entryPrefix. Folders are looked at only while dh
		/// is set: a matching folder is added alone with a trailing '/', and every folder is
		/// searched further whatever its name.
		/// </summary>
		protected internal void a(ipz71i pattern, ipz71i directory, ipz71i entryPrefix, ipz71a existing)
		{
			if (directory.c(""))
			{
				directory = ipz71i.a(".");
			}
			ipz71p folder = new ipz71p(ipz71i.a(directory)).b();
			ipz71i[] array = folder.g();
			ipz71i childPath = ipz71i.a("");
			if (array != null)
			{
				for (int num = 0; num < array.Length; num++)
				{
					if (base.d)
					{
						break;
					}
					this.r(0);
					childPath = directory;
					char c = directory.b(directory.c() - 1);
					if (c != ipz71ao.cr && c != '/')
					{
						childPath = ipz71i.a(ipz71i.a(childPath) + ipz71ao.cr);
					}
					childPath = ipz71i.a(childPath, array[num]);
					ipz71p child = new ipz71p(ipz71i.a(childPath));
					bool flag = child.d();
					if (flag)
					{
						if (this.dh)
						{
							ipz71i childEntry = ipz71i.a(ipz71i.a(ipz71i.a(entryPrefix, array[num])) + '/');
							if (this.e(array[num], pattern))
							{
								this.a(childPath, childEntry, existing, child, flag, false);
							}
							this.a(pattern, childPath, childEntry, existing);
						}
					}
					else if (this.e(array[num], pattern))
					{
						this.a(childPath, ipz71i.a(entryPrefix, array[num]), existing, child, flag, false);
					}
				}
			}
		}

		/// <summary>
		/// A path without wildcards is added directly, recursing while dh is set. Otherwise t(path)
		/// is used as the pattern and p(path) as the folder to search.
		/// </summary>
		protected internal void a(ipz71i path, ipz71a existing)
		{
			if (!this.n(path))
			{
				this.a(path, this.t(path), existing, null, false, this.dh);
			}
			else
			{
				ipz71i directory = this.p(path);
				this.a(this.t(path), directory, ipz71i.a(""), existing);
			}
		}

		private ipz71a ListFullNames()
		{
			ipz71a names = new ipz71a();
			for (int i = 0; i < this.da; i++)
			{
				names.c(new ipz71p(ipz71i.a((ipz71i)this.dc.c(i))).f());
			}
			ipz71a result = names;
			return result;
		}

		/// <summary>
		/// The full names already listed seed the duplicate check, so adding the same path twice
		/// keeps one entry. A cancel through base.d resets everything with x().
		/// </summary>
		public void k(ipz71i paths)
		{
			if (this.ai())
			{
				e(125, ipz71i.a("Component is busy."));
			}
			try
			{
				this.ah();
				ipz71a existing = this.ListFullNames();
				ipz71m tokens = new ipz71m(paths, ipz71i.a("|"));
				while (tokens.c() && !base.d)
				{
					this.a(tokens.b().a(), existing);
				}
				if (base.d)
				{
					this.x();
				}
			}
			catch (IOException ex)
			{
				this.a(ex);
			}
		}

		/// <summary>
		/// Resets the file list and settings to their defaults, with ct and recursion switched back
		/// on.
		/// </summary>
		public virtual void x()
		{
			this.e(ipz71i.a(""));
			this.c(0);
			this.SetExcludedAttributes(0);
			base.h(false);
			this.g(false);
			this.l(ipz71i.a(""));
			this.m(ipz71i.a(""));
			this.f(true);
			this.e(true);
			this.r(ipz71i.a(""));
			base.d = false;
		}

		/// <summary>
		/// Resets the settings before the base class handles the value.
		/// </summary>
		internal override void j(bool value)
		{
			this.x();
			base.j(value);
		}

		/// <summary>
		/// Returns true at the first pattern that matches the name, and empty patterns are skipped.
		/// With resolvePaths, the folder part is turned into a full path with a trailing separator
		/// so relative patterns compare against full names. A pattern whose folder can't be
		/// resolved is skipped.
		/// </summary>
		protected internal bool a(ipz71i name, ipz71i patterns, bool resolvePaths)
		{
			ipz71m tokens = new ipz71m(patterns, ipz71i.a("|"));
			while (tokens.c())
			{
				ipz71i pattern = tokens.b().a();
				if (pattern.c() == 0)
				{
					continue;
				}
				if (resolvePaths && !this.p(pattern).c(""))
				{
					try
					{
						ipz71i directory = new ipz71p(ipz71i.a(this.p(pattern))).f();
						if (!this.j(directory))
						{
							directory = ipz71i.a(ipz71i.a(directory) + ipz71ao.cr);
						}
						pattern = ipz71i.a(directory, this.t(pattern));
					}
					catch (IOException)
					{
						continue;
					}
				}
				// Equal names match outright, with case folded when cs is not set.
				if (this.c(name, pattern))
				{
					return true;
				}
				// When t(pattern) equals the whole pattern, it is matched against t(name) only if
				// it has wildcards. A plain pattern has had its only chance in the equality test
				// above.
				ipz71i patternFile = this.t(pattern);
				if (!patternFile.c(ipz71i.a(pattern)))
				{
					// A folder pattern matches files in that folder, or with recursion in its
					// subfolders when the pattern's file part has wildcards.
					if (this.c(this.p(pattern), this.p(name)) || this.dh && this.d(this.p(name), this.p(pattern)) && this.n(patternFile))
					{
						ipz71i nameFile = this.t(name);
						if (nameFile.c() > 0 && this.e(nameFile, patternFile))
						{
							return true;
						}
					}
				}
				else if (this.n(pattern) && this.e(this.t(name), pattern))
				{
					return true;
				}
			}
			return false;
		}

		protected internal bool c(ipz71i first, ipz71i second)
		{
			if (!ipz71ao.cs)
			{
				first = ipz71i.a(first.f());
				second = ipz71i.a(second.f());
			}
			bool result = first.c(ipz71i.a(second));
			return result;
		}

		protected internal bool d(ipz71i first, ipz71i second)
		{
			if (!ipz71ao.cs)
			{
				first = ipz71i.a(first.f());
				second = ipz71i.a(second.f());
			}
			bool result = first.g(ipz71i.a(second));
			return result;
		}

		/// <summary>
		/// Folds case in the same way as c before wildcard matching.
		/// </summary>
		protected internal bool e(ipz71i text, ipz71i pattern)
		{
			if (!ipz71ao.cs)
			{
				text = ipz71i.a(text.f());
				pattern = ipz71i.a(pattern.f());
			}
			bool result = ipz71a9.a(text, pattern);
			return result;
		}

		/// <summary>
		/// '&lt;' counts as a wildcard because it opens a character set in ipz71a9.a.
		/// </summary>
		protected internal bool n(ipz71i path)
		{
			for (int num = 0; num < path.c(); num++)
			{
				char c = path.b(num);
				if (c == '?' || c == '*' || c == '<')
				{
					return true;
				}
			}
			return false;
		}

		protected internal bool g(ipz71i path)
		{
			bool result = new ipz71p(ipz71i.a(path)).d();
			return result;
		}

		/// <summary>
		/// Either separator counts, and an empty path gives false.
		/// </summary>
		protected internal bool j(ipz71i path)
		{
			bool result;
			if (path.c() == 0)
			{
				result = false;
			}
			else
			{
				char c = path.b(path.c() - 1);
				result = (c == '/' || c == '\\');
			}
			return result;
		}
	}
}
