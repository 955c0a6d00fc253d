/*
 * Reads, writes, appends to, deletes from and extracts a zip-style archive, and holds the settings
 * these operations use: password, encryption algorithm, compression method and its parameters,
 * starting offset and archive comment. bd opens the archive as an ipz82m from the stream kq, the
 * in-memory bytes or the file kt, and a(ipz82m) copies each entry's header into the entry list kv.
 * a8 picks an output writer, and for each entry selected in kw the two-argument a(int, output)
 * calls the long a(...), which fills an ipz82ea header, writes it, copies the data and finishes
 * the entry. km is 1 while an archive is open and 2 while writing. Loops stop when the cancel flag
 * ((ipz82b4)this).d is set.
 */
using nsoftware.core;
using nsoftware.core.j2cs;
using System;

namespace nsoftware.core
{
	internal class ipz82ci : ipz82bk , ipz82bu
	{
		/// <summary>
		/// The open archive. bd replaces it on each scan, s swaps in an ipz82de writer over the
		/// same file, and x releases it through i().
		/// </summary>
		protected internal ipz82m ms;

		/// <summary>
		/// In-memory archive bytes set by a(byte[]). When non-empty, bd reads them instead of kt,
		/// and append and delete refuse to run. ad(string) clears them so that a filename takes
		/// over again.
		/// </summary>
		private byte[] archiveData = null;
		/// <summary>
		/// Archive comment. It is written with b3 on every output and reloaded from the scanned
		/// archive's ui field.
		/// </summary>
		protected internal string mu = "";
		/// <summary>
		/// Passed to every written entry through ipzentryinfo.d(w()) and exposed as the
		/// "markastext" option.
		/// </summary>
		internal bool mv = false;
		/// <summary>
		/// Exposed as "enablestreamingencryption". When set, a8 allows a password while writing to
		/// a stream.
		/// </summary>
		internal bool e = false;
		/// <summary>
		/// Exposed as "aesgenerateuniquekeys". It is pushed into every entry, and it replaces the
		/// per-entry flag whenever the component password is non-empty.
		/// </summary>
		internal bool f = false;
		/// <summary>
		/// Handed to every ipz82m constructor in bd.
		/// </summary>
		private bool ignoreVersion = false;
		/// <summary>
		/// Used only for encrypted entries with algorithm 0. When set, the entry gets f(true) and
		/// no CRC pass is made over the source data.
		/// </summary>
		private bool useFileModifiedByte = false;
		private string password = "";
		/// <summary>
		/// Used in place of an entry's own algorithm only when the component password is non-empty.
		/// </summary>
		private int encryptionAlgorithm = 0;
		private long startingOffset = 0;
		private int compressionMethod = 0;
		/// <summary>
		/// subAllocSize and maxModelOrder reach the compressor only when compressionMethod is 1,
		/// through ipz82cq in j(). blockSize is used only by ipz82c7 when the method is 2.
		/// </summary>
		private int subAllocSize = 64;
		private int maxModelOrder = 16;
		private int blockSize = 9;

		//  Methods and Properties
		public void a5(byte[] buffer, int offset, int count)
		{
			// Reports write progress by forwarding the buffer, the count, the archive name kt and
			// the running byte total base.s to the four-argument a. The offset is not passed on.
			a(buffer, count, kt, base.s);
		}

		public void a(long value)
		{
			startingOffset = value;
		}

		public long o()
		{
			return startingOffset;
		}

		internal bool v()
		{
			return ((ipz82b4)this).d;
		}

		public string y()
		{
			return password;
		}

		public virtual void t(string value)
		{
			// A null password is stored as ipz82b3.d. The value is then copied into every existing
			// entry so that later reads and writes use it.
			password = value == null ? ipz82b3.d : value;
			for (int i = 0; i < kv.a(); i++)
				((ipz82bg)kv.c(i)).i(password);
		}

		public int t()
		{
			return compressionMethod;
		}

		public void d(int value)
		{
			compressionMethod = value;
		}

		public int m()
		{
			return subAllocSize;
		}

		public void c(int value)
		{
			subAllocSize = value;
		}

		public int p()
		{
			return maxModelOrder;
		}

		public void a(int value)
		{
			maxModelOrder = value;
		}

		public int n()
		{
			return encryptionAlgorithm;
		}

		public void b(int value)
		{
			encryptionAlgorithm = value;
		}

		public string l()
		{
			return mu;
		}

		public void s(string value)
		{
			if (value == null)
				value = "";
			mu = value;
		}

		public ipz82i r()
		{
			return kv;
		}

		protected internal override void bb()
		{
			// Called once per scanned entry by a(ipz82m), right after kv is cleared, so the new
			// item's index matches the archive index.
			kv.Add(new ipz82k());
		}

		/// <summary>
		/// Converts a password to bytes. Empty text gives an empty array. Otherwise ipz82be.d is
		/// used when ((ipz82b4)this).c is empty, and ipz82be.a with c otherwise.
		/// </summary>
		private byte[] a(string text)
		{
			if (text.Equals(""))
				return new byte[0];
			if (((ipz82b4)this).c.Equals(""))
				return ipz82be.d(text);
			return ipz82be.a(text, ((ipz82b4)this).c);
		}

		public void c(bool value)
		{
			mv = value;
		}

		public bool w()
		{
			return mv;
		}

		public void b(bool value)
		{
			e = value;
		}

		public bool z()
		{
			return e;
		}

		public void a(bool value)
		{
			f = value;
			// Keeps every existing entry's unique-key flag in step with the component-wide value.
			for (int i = 0; i < kv.a(); i++)
				((ipz82bg)kv.c(i)).a(value);
		}

		public bool i()
		{
			return f;
		}

		public override void ad(string value)
		{
			base.ad(value);
			// Discards in-memory bytes so that bd reads the named file instead.
			archiveData = null;
		}

		public void a(byte[] data)
		{
			if (ai())
				((ipz82b4)this).a(125, "Component is busy.");
			// Clears the current state with ab and ak, then keeps the bytes and empties kt.
			// Because kt is empty, bd takes the in-memory branch.
			try
			{
				ab();
				ak();
				archiveData = data;
				kt = "";
			}
			catch (System.IO.IOException ex)
			{
				base.a(ex);
			}
		}

		/// <summary>
		/// Gets or sets one named option. When option.b() is true the current value is returned as
		/// text. Otherwise the value is parsed from the option and stored, and ipz82b3.d is
		/// returned. Names not matched here go to base.be.
		/// </summary>
		protected internal override string be(ipz82c3 option)
		{
			if (option.a("StartingOffset"))
			{
				if (option.b())
				{
					return "" + (object)o();
				}
				a(option.e());
			}
			else if (option.a("markastext"))
			{
				if (option.b())
				{
					return "" + (object)w();
				}
				c(option.h());
			}
			else if (option.a("writetoprogressevent"))
			{
				if (option.b())
				{
					return "" + (object)al();
				}
				i(option.h());
			}
			else if (option.a("enablestreamingencryption"))
			{
				if (option.b())
				{
					return "" + (object)z();
				}
				b(option.h());
			}
			else if (option.a("aesgenerateuniquekeys"))
			{
				if (option.b())
				{
					return "" + (object)i();
				}
				a(option.h());
			}
			else if (option.a("ignoreversion"))
			{
				if (option.b())
				{
					return "" + (object)ignoreVersion;
				}
				ignoreVersion = option.h();
			}
			else if (option.a("Files.CompressionLevel"))
			{
				// For Files.* options, option.d() is the entry index. The value is returned only
				// when that index is inside kv.
				if (option.b() && (option.d() < kv.a()))
				{
					return "" + ((ipz82k)kv.c(option.d())).k();
				}
				((ipz82k)kv.c(option.d())).b(option.g());
			}
			else if (option.a("Files.Salt"))
			{
				if (option.b() && (option.d() < kv.a()))
				{
					var saltBytes = ((ipz82k)kv.c(option.d())).m();
					// The read path formats the stored salt through ipz82be.a(8, ...) and then
					// ipz82be.a. The write path reverses this with ipz82be.c and then ipz82be.b(8,
					// ...).
					return ipz82be.a(ipz82be.a(8, saltBytes));
				}
				var bytes = ipz82be.b(8, ipz82be.c(option.f()));
				((ipz82k)kv.c(option.d())).c(bytes);
			}
			else if (option.a("UseFileModifiedByte"))
			{
				if (option.b())
				{
					return "" + useFileModifiedByte;
				}
				useFileModifiedByte = option.h();
			}
			else if (option.a("CompressionMethod"))
			{
				if (option.b())
				{
					return "" + t();
				}
				d(option.g());
			}
			else if (option.a("SubAllocSize"))
			{
				if (option.b())
				{
					return "" + m();
				}
				c(option.g());
			}
			else if (option.a("MaximumModelOrder"))
			{
				if (option.b())
				{
					return "" + p();
				}
				a(option.g());
			}
			else if (option.a("BlockSize"))
			{
				if (option.b())
				{
					return "" + blockSize;
				}
				blockSize = option.g();
			}
			else
			{
				return base.be(option);
			}
			return ipz82b3.d;

		}

		public ipz82ci(Object owner, Object properties)
			: base(properties)
		{
			// The owner is kept only if it is an ipz82bs. a(int, String[]) relies on it to ask for
			// a replacement password.
			if (owner is ipz82bs)
			{
				((ipz82b4)this).k = (ipz82bs)owner;
			}
		}

		/// <summary>
		/// Computes the CRC of an entry's source before writing it. With no stream, the CRC is read
		/// from the file. With a stream, the method reads to the end, counting bytes, then moves
		/// back by that total so the data can be read again. For example, 5000 bytes read gives
		/// ao(-5000). A stream whose t() is false raises error 106.
		/// </summary>
		private long a(string fileName, ipz82g stream)
		{
			if (stream == null)
			{
				var input = new ipz82e(fileName);
				byte[] buffer = new byte[ipz82b4.j];
				int read;
				var crc = new ipz82cc();
				while ((read = input.a0(buffer, 0, ipz82b4.j)) != -1)
				{
					crc.ab(buffer, 0, read);
				}
				input.b2();
				return crc.aa();
			}
			long total = 0;
			byte[] streamBuffer = new byte[ipz82b4.j];
			int count = 0;
			var streamCrc = new ipz82cc();
			while ((count = stream.a0(streamBuffer, 0, ipz82b4.j)) != -1)
			{
				total += count;
				streamCrc.ab(streamBuffer, 0, count);
			}
			stream.ao(-total);
			if (!stream.t())
			{
				throw new ipz82b(106, "The input stream does not support seeking. Please use a stream that supports seeking.");
			}
			return streamCrc.aa();
		}

		public ipz82ea a(string entryName, string fileName, int attributes, string extra, ipz82g input, long modified, ipz82ab output, int algorithm, string entryPassword, bool uniqueKeys, int level, byte[] salt)
		{
			// Only the file-backed writers ipz82d7 and ipz82de get a progress callback per buffer.
			bool flag = output is ipz82d7 || output is ipz82de;
			ipz82ea ipzentryinfo = new ipz82ea(entryName);
			if (input != null)
			{
				ipzentryinfo.d(modified);
			}
			else
			{
				ipzentryinfo.d(new ipz82f(fileName).k());
			}
			ipzentryinfo.c(attributes);
			ipzentryinfo.a(extra);
			ipzentryinfo.d(w());
			// For paths y accepts, the header is written with method 0, version 10 and zero sizes,
			// and no data is copied.
			if (y(fileName))
			{
				ipzentryinfo.h(0);
				ipzentryinfo.i(10);
				ipzentryinfo.e(0L);
				ipzentryinfo.a(0L);
				output.by(ipzentryinfo);
				return ipzentryinfo;
			}
			// A negative level means the default kr. Level 0 stores the data with method 0 no
			// matter what the component method is.
			if (level < 0)
			{
				level = kr;
			}
			ipzentryinfo.e(level);
			if (level == 0)
			{
				ipzentryinfo.h(0);
				ipzentryinfo.i(10);
			}
			else
			{
				// The method codes 8, 98 and 12 follow ZIP numbering for Deflate, PPMd and BZIP2,
				// matching the compressor j() builds for methods 0, 1 and 2. Only Deflate receives
				// the level through bw.
				switch (compressionMethod)
				{
				case 0:
					ipzentryinfo.h(8);
					output.bw(level);
					break;
				case 1:
					ipzentryinfo.h(98);
					break;
				case 2:
					ipzentryinfo.h(12);
					break;
				}
			}
			// The component password takes priority. When it is set, the component's unique-key
			// flag and algorithm override the values passed for the entry. For example, password
			// "" with entryPassword "x" encrypts with "x", uniqueKeys and the passed algorithm.
			if (!password.Equals("") || !entryPassword.Equals(""))
			{
				ipzentryinfo.b(((ipz82b4)this).c);
				ipzentryinfo.c((password.Equals("")) ? entryPassword : password);
				ipzentryinfo.c(true);
				ipzentryinfo.a((password.Equals("")) ? uniqueKeys : f);
				ipzentryinfo.c(salt);
				algorithm = (password.Equals("")) ? algorithm : encryptionAlgorithm;
				// Algorithm 0 needs the source CRC before the data is written. It is computed here
				// unless useFileModifiedByte is set.
				if (algorithm == 0)
				{
					if (!useFileModifiedByte)
					{
						ipzentryinfo.b(a(fileName, input));
					}
					else
					{
						ipzentryinfo.f(true);
					}
				}
				else
				{
					ipzentryinfo.b(algorithm);
				}
			}
			// Sources larger than ipz82bo.a set e(true) on the entry header.
			if (input != null && input.a2() > ipz82bo.a)
			{
				ipzentryinfo.e(true);
			}
			else if (new ipz82f(fileName).c() > ipz82bo.a)
			{
				ipzentryinfo.e(true);
			}
			// The header is written before any data, and a missing stream is replaced by the named
			// file.
			output.by(ipzentryinfo);
			if (input == null)
			{
				input = new ipz82e(fileName);
			}
			byte[] array = new byte[ipz82b4.j];
			int num;
			try
			{
				// Copies data in ipz82b4.j-sized chunks until end of input (-1) or cancellation.
				// Each chunk adds to base.s and calls i(0).
				while ((num = input.a0(array, 0, ipz82b4.j)) != -1 && !((ipz82b4)this).d)
				{
					base.s += num;
					if (flag)
					{
						a((byte[])null, 0, kt, base.s);
					}
					output.b5(array, 0, num);
					((ipz82dc)this).i(0);
				}
			}
			finally
			{
				// The source is closed even when a write throws.
				input.b2();
			}
			// A cancelled entry returns null without bz, so the entry is left unfinished.
			if (((ipz82b4)this).d)
			{
				return null;
			}
			output.bz();
			return ipzentryinfo;
		}

		/// <summary>
		/// Writes entry index to the output unless a(name, index) or base.a(index, skip) asks to
		/// skip it. The one-element array lets base.a change the decision.
		/// </summary>
		protected internal virtual void a(int index, ipz82ab output)
		{
			bool[] array = new bool[1];
			bool[] skip = array;
			array[0] = a(((ipz82bg)kv.b(index)).j(), index);
			base.a(index, skip);
			if (skip[0])
			{
				return;
			}
			// For a path with no stream that y accepts, attributes are read from the file system
			// and stored before n() is read as the attributes to write.
			if (((ipz82bg)kv.b(index)).e() == null && y(((ipz82bg)kv.b(index)).j()))
			{
				int num = a(new ipz82f(((ipz82bg)kv.b(index)).j()), true);
				((ipz82bg)kv.b(index)).a(num);
			}
			int num2 = ((ipz82bg)kv.b(index)).n();
			ipz82ea ipzentryinfo = a(((ipz82bg)kv.b(index)).f(), ((ipz82bg)kv.b(index)).j(), num2, ((ipz82bg)kv.b(index)).t(), ((ipz82bg)kv.b(index)).e(), nsoftware.core.j2cs.ipz82o.b(((ipz82bg)kv.b(index)).l()), output, ((ipz82bg)kv.b(index)).r(), ((ipz82bg)kv.b(index)).d(), ((ipz82bg)kv.c(index)).q(), ((ipz82bg)kv.c(index)).k(), ((ipz82bg)kv.c(index)).m());
			// On success, the resulting header values are copied back into the entry before
			// g(index) is called.
			if (!((ipz82b4)this).d)
			{
				((ipz82bg)kv.c(index)).b(ipzentryinfo.i());
				((ipz82bg)kv.b(index)).c(ipzentryinfo.e());
				((ipz82bg)kv.b(index)).d(ipzentryinfo.a());
				g(index);
			}
		}

		/// <summary>
		/// Linear, exact (ordinal) match on each entry's f() name.
		/// </summary>
		public bool r(string name)
		{
			for (int i = 0; i < kv.a(); i++)
			{
				if (((ipz82bg)kv.b(i)).f().Equals(name))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Appends the entries in kv to the existing archive file kt. Streams and in-memory
		/// archives are rejected. A second ipz82ci loads the current contents through ms so that
		/// names already present can be detected.
		/// </summary>
		public void s()
		{
			bool skip;
			if (ai())
				((ipz82b4)this).a(125, "Component is busy.");
			if (archiveData != null && archiveData.Length != 0)
				((ipz82b4)this).a(121, "Append not supported for in-memory archives.");
			if (kq != null)
				((ipz82b4)this).a(121, "Append not supported for streamed archives.");
			if (kt.Length == 0)
				((ipz82b4)this).a(121, "Append not supported for in-memory archives.");
			if (!new ipz82f(kt).i())
				((ipz82b4)this).a(119, "A valid archive filename must be specified."); 
			bool flag = false;
			try
			{
				ipz82ci existing = new ipz82ci(((ipz82b4)this).k, new object());
				existing.f(ac());
				existing.ad(q());
				if (ai())
					((ipz82b4)this).a(125, "Component is busy.");
				if (km == 1 && !ms.g())
				{
					ms = new ipz82de(kt, j(), ((ipz82b4)this).c, ((ipz82b4)this).k);
					existing.a(ms);
				}
				else
				{
					km = 1;
					ms = new ipz82de(kt, j(), ((ipz82b4)this).c, ((ipz82b4)this).k);
					existing.a(ms);
				}
				// Marks the entries to add. An entry is marked only if it is not excluded by e(i),
				// not skipped by a(name, i), and not already in the archive. Duplicates are
				// reported with code 133.
				bool[] array = new bool[kv.a()];
				int num = 0;
				for (int i = 0; i < kv.a(); i++)
				{
					array[i] = false;
					if (!base.e(i))
					{
						ipz82bg entry = (ipz82bg)kv.b(i);
						skip = a(entry.j(), i);
						if (!skip)
						{
							skip = existing.r(entry.f());
							if (!skip)
							{
								array[i] = true;
								num++;
							}
							else
							{
								a("File already exists in the archive.", 133, i, entry.f());
							}
						}
					}
				}
				if (num > 0)
				{
					((ipz82de)ms).b3(l());
					// bu(true) is set when the existing file size plus base.t exceeds ipz82bo.a,
					// or when twice kv's count exceeds 65534.
					if (new ipz82f(kt).c() + base.t > ipz82bo.a)
					{
						((ipz82de)ms).bu(true);
					}
					if (kv.a() + kv.a() > 65534)
					{
						((ipz82de)ms).bu(true);
					}
					km = 2;
					for (int i = 0; i < kv.a(); i++)
					{
						skip = array[i];
						if (skip)
						{
							bool[] flags = new bool[1];
							bool[] array2 = flags;
							base.a(i, array2);
							skip = array2[0];
							if (skip)
							{
								continue;
							}
							ipz82bg entry = (ipz82bg)kv.b(i);
							int num2 = entry.n();
							a(entry.f(), entry.j(), num2, "", entry.e(), nsoftware.core.j2cs.ipz82o.b(entry.l()), (ipz82de)ms, entry.r(), entry.d(), entry.q(), entry.k(), entry.m());
							if (!((ipz82b4)this).d)
							{
								g(i);
							}
						}
					}
					// The writer is finished with a() normally, or with b1() after a cancel.
					if (!((ipz82b4)this).d)
					{
						((ipz82de)ms).a();
					}
					else
					{
						((ipz82de)ms).b1();
					}
				}
				// The file is released and, unless cancelled, rescanned so that kv shows the full
				// archive. flag stops the finally block from releasing the file twice.
				x();
				flag = true;
				km = 0;
				if (!((ipz82b4)this).d)
				{
					bd();
				}
				((ipz82b4)this).d = false;
			}
			catch (System.IO.IOException exception)
			{
				a(exception);
			}
			finally
			{
				// km is left at 1 only when the archive is still open.
				if (km != 1)
				{
					km = 0;
				}
				if (!flag)
				{
					try
					{
						x();
					}
					catch (System.IO.IOException exception)
					{
						a(exception);
					}
				}
			}
		}

		/// <summary>
		/// Deletes the entries whose names match pattern but not the exclusion pattern kx. The
		/// archive is rescanned first so the flags line up with its indexes, and rescanned again
		/// afterwards unless the operation is cancelled.
		/// </summary>
		public void p(string pattern)
		{
			if (ai())
				((ipz82b4)this).a(125, "Component is busy.");

			if (archiveData != null && archiveData.Length != 0)
				((ipz82b4)this).a(122, "Delete not supported for in-memory archives.");

			try
			{
				bd();
				ms.f();
				km = 2;
				bool[] array = new bool[kv.a()];
				for (int i = 0; i < kv.a(); i++)
				{
					array[i] = (a(((ipz82bg)kv.b(i)).f(), pattern, false) && !a(((ipz82bg)kv.b(i)).f(), kx, false));
				}
				ms.a(array, this);
				km = 1;
				if (!((ipz82b4)this).d)
					bd();
				((ipz82b4)this).d = false;
			}
			catch (System.IO.IOException exception)
			{
				a(exception);
			}
			finally
			{
				if (km != 1)
					km = 0;
			}
		}

		/// <summary>
		/// Works like p, but also passes ms a list of copies of the current entries (p(), or the
		/// entry itself if copying throws). The copies are taken before bd because bd clears kv and
		/// refills it.
		/// </summary>
		public void o(string pattern)
		{
			if (ai())
				((ipz82b4)this).a(125, "Component is busy.");

			if (archiveData != null && archiveData.Length != 0)
				((ipz82b4)this).a(122, "Delete not supported for in-memory archives.");

			try
			{
				ipz82i entries = new ipz82i();
				for (int i = 0; i < kv.a(); i++)
				{
					try
					{
						entries.Add(((ipz82bg)kv.c(i)).p());
					}
					catch (System.Exception)
					{
						entries.Add((ipz82bg)kv.c(i));
					}
				}
				bd();
				ms.f();
				km = 2;
				bool[] array = new bool[kv.a()];
				for (int i = 0; i < kv.a(); i++)
				{
					array[i] = (a(((ipz82bg)kv.b(i)).f(), pattern, false) && !a(((ipz82bg)kv.b(i)).f(), kx, false));
				}
				ms.a(array, entries, this);
				km = 1;
				if (!((ipz82b4)this).d)
					bd();
				((ipz82b4)this).d = false;
			}
			catch (System.IO.IOException exception)
			{
				a(exception);
			}
		}

		public void b(ipz82g stream)
		{
			// Input stream. When set, bd reads the archive from it, and append is refused.
			kq = stream;
		}

		public void a(ipz82g stream)
		{
			// Output stream. When set, a8 writes to it instead of the file.
			kp = stream;
		}

		/// <summary>
		/// Builds the compressor for the current method. Unknown values fall back to the same
		/// ipz82b7 as method 0.
		/// </summary>
		public ipz82y j()
		{
			switch (compressionMethod)
			{
				case 1:
					return new ipz82cq(p(), m());
				case 0:
					return new ipz82b7();
				case 2:
					return new ipz82c7(blockSize);
				default:
					return new ipz82b7();
			}
		}

		/// <summary>
		/// Writes every entry flagged in kw. The writer depends on the destination: ipz82cl for the
		/// stream kp or for streaming mode ks (given this only when ks is set), or ipz82d7 over kt
		/// opened "rw". A password is refused for stream output unless e is set.
		/// </summary>
		public override void a8()
		{
			ipz82ab ipzoutputinterface = null;
			try
			{
				if (!u())
					return;
				km = 2;
				var ipf = (!kt.Equals("")) ? new ipz82f(kt) : null;
				ipz82y compObj = j();
				if (ks && kp != null)
				{
					ipzoutputinterface = new ipz82cl(kp, compObj, ((ipz82b4)this).c, this);
				}
				else if (kp != null)
				{
					ipzoutputinterface = new ipz82cl(kp, compObj, ((ipz82b4)this).c, null);
				}
				else if (ks && ipf == null)
				{
					ipzoutputinterface = new ipz82cl(null, compObj, ((ipz82b4)this).c, this);
				}
				else if (ks)
				{
					ipzoutputinterface = new ipz82cl(new ipz82j(ipf), compObj, ((ipz82b4)this).c, this);
				}
				else
				{
					ipzoutputinterface = new ipz82d7(new nsoftware.core.j2cs.ipz82b(ipf, "rw"), compObj, ((ipz82b4)this).c);
				}
				ipzoutputinterface.bv(o());
				ipzoutputinterface.bx(true);
				ipzoutputinterface.b3(mu);
				// bu(true) is set when base.t exceeds ipz82bo.a or when there are 65534 or more
				// entries.
				if (base.t > ipz82bo.a)
				{
					ipzoutputinterface.bu(true);
				}
				if (kv.a() >= 65534)
				{
					ipzoutputinterface.bu(true);
				}
				if (!password.Equals("") && (ks || kp != null) && !e)
				{
					((ipz82b4)this).a(106, "Streaming not supported while encrypting zip files.");
				}
				for (int i = 0; i < kv.a(); i++)
				{
					if (kw[i] && !((ipz82b4)this).d)
						a(i, ipzoutputinterface);
				}
				if (!((ipz82b4)this).d)
					ipzoutputinterface.b1();
				// A caller-supplied stream kp is closed only when kn is set.
				if (kp == null || kn)
				{
					ipzoutputinterface.b2();
				}
			} catch (System.Exception ex)
			{
				try
				{
					if ((kp == null || kn) && (ipzoutputinterface != null))
					{
						ipzoutputinterface.b2();
					}
				} catch (System.Exception)
				{
				}
				km = 0;
				if (ex is System.IO.IOException)
				{
					a((System.IO.IOException)ex);
				}
				else if (ex is ipz82b)
				{
					throw (ipz82b)ex;
				}
				else
				{
					String exType = ex.GetType().Name;
					String msg = "Unknown exception type (" + exType + "): " + ipz82b.c(ex);
					throw new ipz82b(700, msg);
				}
			}
			km = 0;
			// After a run that was not cancelled, a failure from j() on kt is ignored, and af()
			// resets the password, comment, markastext flag and starting offset.
			if (!((ipz82b4)this).d)
			{
				try
				{
					new ipz82f(kt).j();
				}
				catch (System.Exception)
				{
				}
				af();
			}
		}

		/// <summary>
		/// Rebuilds kv from the scanned archive, one ipz82k per entry in order. The name-derived
		/// fields have U+00A0 replaced by 'á'. Every entry gets the current password, and the last
		/// field is v() only when r() is true, otherwise 0.
		/// </summary>
		private void a(ipz82m archive)
		{
			kv.Clear();
			for (int i = 0; i < archive.l; i++)
			{
				ipz82ea ipzentryinfo = archive.c(i);
				bb();
				((ipz82bg)kv.b(i)).a(nsoftware.core.j2cs.ipz82o.a(ipzentryinfo.ac()));
				((ipz82bg)kv.b(i)).h(aa(ipzentryinfo.m()).Replace('\u00A0', 'á'));
				((ipz82bg)kv.b(i)).d(ac(ipzentryinfo.m()).Replace('\u00A0', 'á'));
				((ipz82bg)kv.b(i)).c(ipzentryinfo.e());
				((ipz82bg)kv.b(i)).d(ipzentryinfo.a());
				((ipz82bg)kv.b(i)).a(ipzentryinfo.j());
				((ipz82bg)kv.b(i)).c(ipzentryinfo.ad());
				((ipz82bg)kv.b(i)).i(password);
				((ipz82bg)kv.b(i)).b(ipzentryinfo.w());
				((ipz82bg)kv.b(i)).b(ipzentryinfo.i());
				((ipz82bg)kv.b(i)).c((ipzentryinfo.r()) ? ipzentryinfo.v() : 0);
			}
			mu = archive.ui;
		}

		/// <summary>
		/// Opens the archive and fills kv. The source is chosen in order: stream kq, then non-empty
		/// archiveData, then file kt, with error 119 when kt is empty. On any failure kv is
		/// emptied, ak() runs and the error is reported.
		/// </summary>
		public override void bd()
		{
			if (ai())
				((ipz82b4)this).a(125, "Component is busy.");
			km = 1;
			try
			{
				if (ms != null)
					x();
				if (kq != null)
				{
					ms = new ipz82m(kq, ((ipz82b4)this).c, ((ipz82b4)this).k, ignoreVersion);
				}
				else
				{
					if (archiveData == null || archiveData.Length == 0)
					{
						if (kt.Equals(""))
							((ipz82b4)this).a(119, "A valid archive filename must be specified.");
						ms = new ipz82m(kt, ((ipz82b4)this).c, ((ipz82b4)this).k, ignoreVersion);
					}
					else
					{
						ms = new ipz82m(archiveData, ((ipz82b4)this).c, ((ipz82b4)this).k, ignoreVersion);
					}
				}
				a(ms);
				ms.d();
			}
			catch (Exception exception)
			{
				kv.Clear();
				ak();
				base.a(exception);
			}
		}

		protected internal override void ae(int index)
		{
			// Passes the entry's password to ms as bytes through a(string), unless it is empty.
			string name = ((ipz82bg)kv.c(index)).d();
			if (!name.Equals(""))
				ms.b(a(name));
		}

		protected internal override void a7()
		{
			ms.f();
		}

		protected internal override void a6()
		{
			ms.d();
		}

		protected internal void x()
		{
			ms.i();
		}

		/// <summary>
		/// Extracts entry index. Entries with attribute bit 16 become directories under ku when ko
		/// is set, and error 113 is raised if creation fails. Other entries are written out, and
		/// when ko is set the saved attributes n() are applied to the written file.
		/// </summary>
		protected internal override void bf(int index)
		{
			ipz82ea ipzentryinfo;
			try
			{
				ipzentryinfo = ms.c(index);
				if ((ipzentryinfo.j() & 16) != 0)
				{
					if (((ipz82bg)kv.b(index)).j().Length > 0 && ko)
					{
						string fname = ku + ((ipz82bg)kv.b(index)).j();
						if (!new ipz82f(fname).i())
						{
							bool flag = new ipz82f(fname).d();
							if (!flag)
								((ipz82b4)this).a(113, "Failed to create necessary directories.");
						}
					}
				}
				else
				{
					bool flag = a(((ipz82bg)kv.b(index)).j(), ((ipz82bg)kv.b(index)).f(), ms.b(index), ms.c(index).ac(), index);
					if (flag && !((ipz82b4)this).d && ko && !((ipz82bg)kv.b(index)).j().Equals("")) {
                        a(new ipz82f(ku + ((ipz82bg)kv.b(index)).j()), ((ipz82bg)kv.b(index)).n());
                    }
				}
			}
			catch (System.IO.IOException exception)
			{
				a(exception);
			}
			catch (ipz82b iocException)
			{
				// On error 105 the owner is asked for a password. An empty reply rethrows.
				// Otherwise the password is stored, passed to ms, and extraction retried, which
				// repeats until it succeeds or the reply is empty.
				if (iocException.a() == 105)
				{
					string[] left = new string[]{ipz82b3.d};
					a(index, left);
					if (left[0].Length == 0) {
					throw iocException;
            } else {
                ((ipz82bg)kv.c(index)).i(left[0]);
                        ae(index);
                        bf(index);
            }
				}
				else
				{
					throw iocException;
				}
			}
		}

		protected internal override void bg()
		{
			if (ms != null)
				x();
		}

		public override void af()
		{
			base.af();
			// Besides the base reset, clears the password in every entry, the comment and the
			// markastext flag, and sets the starting offset back to 0.
			t("");
			s("");
			c(false);
			startingOffset = 0;
		}

		/// <summary>
		/// Without an ipz82bs owner, result is left unchanged, so bf sees its initial ipz82b3.d.
		/// </summary>
		public void a(int index, String[] result)
		{
			if (((ipz82b4)this).k != null && ((ipz82b4)this).k is ipz82bs) {
                ((ipz82bs)((ipz82b4)this).k).b(index, result);
        }
		}
	}
}
