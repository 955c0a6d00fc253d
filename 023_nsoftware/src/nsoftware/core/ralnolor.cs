/*
 * Reads and writes tar archives, either plain or as .tar.gz, and also provides ipz71bw, which
 * wraps streams and byte arrays for compression and decompression. o() scans the archive.
 * ReadArchive walks the 512-byte headers through ReadHeader and fills eg, plus the per-entry lists
 * db, dc, cy, cz, dd, permissions and linkNames, all kept at the same length da. p() rebuilds the
 * archive from the selected entries through WriteEntry and BuildHeader, wrapping the output in
 * ipz71t when compressed is set. A compressed archive is first expanded into a temporary file by
 * Decompress, and it cannot be appended to or deleted from. The stream ef, the state code cp and
 * the flag d are shared by every operation.
 */
using nsoftware.core.j2cs;
namespace nsoftware.core {
	internal class ipz71bg : ipz71bu, ipz71v, ipz71a5 {
		/// <summary>
		/// Archive stream for reading or writing; after a compressed read it points at the
		/// decompressed temporary file.
		/// </summary>
		internal j2cs.ipz71c ef = null;
		/// <summary>
		/// Parsed headers in archive order; index i matches index i of db, dc, permissions and
		/// linkNames.
		/// </summary>
		internal j2cs.ipz71a eg = null;
		private bool compressed = false;
		/// <summary>
		/// Set by b() for compressed archives so that e() and ArchiveChanged skip the timestamp
		/// re-read.
		/// </summary>
		private bool keepLoaded = false;
		private bool setPermissions = false;
		internal j2cs.ipz71i ek = j2cs.ipz71i.a("");
		private bool closed = false;
		/// <summary>
		/// Result of j() on the archive file, taken when it was closed; e() compares against it to
		/// detect outside changes.
		/// </summary>
		private long archiveTime = 0;

		/// <summary>
		/// Eight-byte mode fields per entry, as copied into header offset 100.
		/// </summary>
		private j2cs.ipz71a permissions = new j2cs.ipz71a();
		/// <summary>
		/// Per-entry link target; a non-empty value makes WriteEntry emit a header-only link entry.
		/// </summary>
		private j2cs.ipz71a linkNames = new j2cs.ipz71a();

		/// <summary>
		/// Number of zero bytes p() appends after the last entry.
		/// </summary>
		private int extraNullBytes = 0;

		/// <summary>
		/// Decompressor held only while Decompress runs, so that r() can forward to it.
		/// </summary>
		internal new ipz71bj n = null;
		private System.Collections.ArrayList tempFiles = new System.Collections.ArrayList();
		/// <summary>
		/// ipz71b0 caught during decompression progress; Decompress rethrows it once the
		/// decompressor has finished.
		/// </summary>
		internal ipz71b0 er = null;
		public ipz71bg(object events, object owner)
			: base(owner) {
			// Events are stored only when they implement ipz71w; any other object leaves f unset.
			if (events is ipz71w)
				((ipz71ao)this).f = (ipz71w)events;
		}
		internal override void j(bool value) {
			// Failures here are ignored so that the temporary files below are still deleted.
			try {
				e(j2cs.ipz71i.a(""));
			}
			catch (System.Exception){}
			foreach (j2cs.ipz71p file in tempFiles)
				file.c();
			tempFiles.Clear();
		}
		public void a(byte[] buffer, int offset, int count) {
			// Forwards the buffer and count with the archive name cw and running byte count cu;
			// offset is not passed on.
			a(buffer, count, cw, cu);
		}
		private j2cs.ipz71i ReadName()  {
			j2cs.ipz71i name;
			name = j2cs.ipz71i.a("");
			int value;
			// Reads bytes until the first NUL, so an all-zero block yields an empty name; that
			// empty name is what ReadHeader treats as no entry.
			while ((value = ef.d()) > 0)
				name = j2cs.ipz71i.a(string.Concat(j2cs.ipz71i.a(name), (char)(byte)value));
			if (value == -1)
				throw new  System.IO.IOException("Expected null character not found.");
			return name;
		}
		  private long ReadOctal(long position, int length) {
			long result = 0;
			ef.b(position);
			int i;
			byte digit;
			// Digits 0 to 7 accumulate in base 8, and spaces and NULs are skipped wherever they
			// fall. For example, the bytes " 17" followed by NUL give 1*8+7 = 15.
			for (i = 0; i < length; i++) {
				digit = (byte)ef.d();
				if (digit >= 48 && digit <= 55)
					result = result * 8 + (digit - 48);
				else if (digit != 32 && digit != 0)
					throw new ipz71aw(j2cs.ipz71i.a("A numeric field in the header contains non-numeric data."));
			}
			return result;
		}
		  private string ToOctal(long value) {
			string digits;
			long quotient;
			if (value == 0)
				return "0";
			else {
				digits = "";
				// Builds the digits least significant first. For 9: remainder 1, quotient 1; then
				// remainder 1, quotient 0; the result is "11".
				for (; value != 0; value = quotient) {
					quotient = value / 8;
					digits = (value - quotient * 8) + digits;
				}
			}
			return digits;
		}
		private long NextHeaderOffset(long headerOffset, long size) {
			long next;
			// Data is padded to a whole block. For example, header 0 with size 700 gives end 1212
			// and remainder 188, so next is 1536.
			long end = headerOffset + 512 + size;
			long remainder = end % 512;
			if (remainder == 0)
				next = end;
			else
				next = end + (512 - remainder);
			// A value of -1 means no further header fits inside the file and ends the scan.
			if (next >= ef.e())
				return -1;
			return next;
		}
		private byte[] EmptyOctalField(int length) {
			byte[] field = new byte[length];
			int i;
			for (i = 0; i < length; i++)
				field[i] = 32;
			// For length 8 the field becomes five spaces, '0', a space and a NUL.
			field[length - 3] = 48;
			field[length - 1] = 0;
			return field;
		}
		private byte[] OctalField(long value, int length)  {
			byte[] field = new byte[length];
			int i;
			for (i = 0; i < length - 1; i++)
				field[i] = 32;
			// Digits are right-aligned and end just before the final space. For example, 1000
			// becomes "1750" at indexes 7 to 10 of a 12-byte field.
			field[length - 1] = 32;
			string digits = ToOctal(value);
			// At most length-1 digits fit, so 11 octal digits for a 12-byte field.
			if (digits.Length > length - 1)
				throw new  System.IO.IOException("Value too large");
			j2cs.ipz71e.a(ipz71a0.b(j2cs.ipz71i.a(digits)), 0, field, length - 1 - digits.Length, digits.Length);
			return field;
		}
		private byte[] ChecksumField(long checksum)  {
			byte[] field = new byte[8];
			int i;
			for (i = 0; i < 8; i++)
				field[i] = 32;
			// Layout is up to six digits ending at index 5, then NUL, then a space.
			field[6] = 0;
			string digits = ToOctal(checksum);
			if (digits.Length > 6)
				throw new  System.IO.IOException("Checksum too large");
			j2cs.ipz71e.a(ipz71a0.b(j2cs.ipz71i.a(digits)), 0, field, 6 - digits.Length, digits.Length);
			return field;
		}
		internal long a(byte[] header) {
			long sum = 0;
			int i;
			for (i = 0; i < header.Length; i++)
				sum += header[i];
			// The checksum field is still zero when this runs, so 256 adds the eight spaces the
			// tar checksum counts in its place.
			long checksum = sum + 256;
			return checksum;
		}
		private byte[] BuildHeader(ipz71aj entry) {
			byte[] header = new byte[512];
			int i;
			for (i = 0; i < 512; i++)
				header[i] = 0;
			byte[] name = entry.ee.e();
			j2cs.ipz71e.a(name, 0, header, 0, name.Length);
			// Mode bytes come from entry.f unchanged; the uid and gid fields that follow are
			// written as "0".
			j2cs.ipz71e.a(entry.f, 0, header, 100, 8);
			j2cs.ipz71e.a(EmptyOctalField(8), 0, header, 108, 8);
			j2cs.ipz71e.a(EmptyOctalField(8), 0, header, 116, 8);
			j2cs.ipz71e.a(OctalField(entry.c, 12), 0, header, 124, 12);
			// Entry times are milliseconds and are stored as seconds.
			j2cs.ipz71e.a(OctalField(entry.d / 1000, 12), 0, header, 136, 12);
			if (!entry.g.c("")) {
				// Type flag '2' marks a symbolic link, and its target goes into the link-name
				// field at 157.
				header[156] = 50;
				byte[] link = entry.g.e();
				j2cs.ipz71e.a(link, 0, header, 157, link.Length);
			}
			  // Checksum has to be computed after every other field is in place, since it sums the
			  // whole block.
			  long checksum = a(header);
			j2cs.ipz71e.a(ChecksumField(checksum), 0, header, 148, 8);
			return header;
		}
		protected internal override void b()  {
			// A compressed archive is read from a temporary copy, so only a flag is set; a plain
			// archive is closed and its time recorded.
			if (compressed)
				keepLoaded = true;
			else {
				ef.b();
				closed = true;
				archiveTime = new j2cs.ipz71p(j2cs.ipz71i.a(cw)).j();
			}
		}
		protected internal void m()  {
			// After b() has closed a plain archive, only the flag is cleared; otherwise ef is
			// closed here.
			if (closed && !keepLoaded)
				closed = false;
			else {
				ef.b();
				keepLoaded = false;
			}
			archiveTime = 0;
		}
		protected internal override void e()  {
			closed = false;
			if (keepLoaded)
				return;
			else if (archiveTime != new j2cs.ipz71p(j2cs.ipz71i.a(cw)).j()) {
				try { 	ReadArchive(); } catch (System.IO.IOException ex) {
					ef.b();
					throw ex;
				}
			}
		}
		private bool ArchiveChanged() {
			bool changed;
			if (keepLoaded)
				changed = false;
			else
				changed = !(archiveTime == new j2cs.ipz71p(j2cs.ipz71i.a(cw)).j());
			return changed;
		}
		public bool l() {
			bool value = compressed;
			return value;
		}
		public void b(bool value) {
			if (ai())
				e(125, j2cs.ipz71i.a("Component is busy."));
			compressed = value;
		}
		public bool k() {
			bool value = setPermissions;
			return value;
		}
		public void a(bool value)
		{
		    if (value)
		        throw new ipz71bx(131, j2cs.ipz71i.a("Tar permissions not supported in .NET."));
		    setPermissions = value;
		}
		private void WriteEntry(int index, j2cs.ipz71g output)  {
			j2cs.ipz71i path = (j2cs.ipz71i)dc.c(index);
			p(index);
			// ipz71t reports its own progress through c(bytes, percent), so per-buffer events are
			// skipped when writing through it.
			bool notify = !(output is ipz71t);
			ipz71aj entry = new ipz71aj();
			entry.ee = (j2cs.ipz71i)db.c(index);
			// Link entries get size 0 and a header only, with no file data or padding.
			if (!((j2cs.ipz71i)linkNames.c(index)).c("")) {
				entry.c = 0;
				entry.d = j2cs.ipz71e.a();
				entry.g = (j2cs.ipz71i)linkNames.c(index);
				byte[] linkHeader = BuildHeader(entry);
				if (output != null)
					output.a(linkHeader);
				if (notify && ((ipz71ao)this).m)
					a(linkHeader, linkHeader.Length, cw, cu);
			}
			else {
				// When a(path, index) returns true the entry is left out entirely.
				if (a(path, index))
					return;
				j2cs.ipz71p file = new j2cs.ipz71p(j2cs.ipz71i.a(path));
				entry.d = file.j();
				byte[] mode = (byte[])permissions.c(index);
				if (mode != null)
					entry.f = mode;
				if (entry.d < 0)
					entry.d = 0;
				// For g(path) the size is 0 and entry.a() is applied; only the header is written,
				// as the return below shows.
				if (g(path)) {
					entry.c = 0;
					entry.a();
				}
				else
					entry.c = file.i();
				cy[index] = entry.c;
				cz[index] = entry.c;
				if (!new j2cs.ipz71p(j2cs.ipz71i.a(path)).e())
					throw new ipz71bx(111, j2cs.ipz71i.a(j2cs.ipz71i.a("File not found: "), path));
				byte[] header = BuildHeader(entry);
				if (output != null)
					output.a(header);
				if (notify && ((ipz71ao)this).m)
					a(header, header.Length, cw, cu);
				if (g(path))
					return;
				byte[] buffer = new byte[cq];
				int read = 0;
				j2cs.ipz71n reader = new j2cs.ipz71n(j2cs.ipz71i.a(path));
				// Copies in cq-sized chunks until end of input or until the flag d is set.
				while ((read = reader.a(buffer, 0, cq)) != -1 && !((ipz71ao)this).d) {
					cu = cu + read;
					if (notify) {
						if (((ipz71ao)this).m)
							a(buffer, read, cw, cu);
						else
							a((byte[])null, 0, cw, cu);
					}
					if (output != null)
						output.c(buffer, 0, read);
					r(0);
				}
				reader.f();
				// Pads the data to 512 bytes. For example, 700 bytes give 700%512 = 188, so 324
				// zero bytes; an exact multiple gives 512, which is reset to 0.
				int padding = (int)(512 - file.i() % 512);
				if (padding == 512)
					padding = 0;
				byte[] zeros = new byte[padding];
				for (int i = 0; i < padding; i++)
					zeros[i] = 0;
				if (output != null)
					output.a(zeros);
				if (notify && ((ipz71ao)this).m)
					a(zeros, padding, cw, cu);
				o(index);
			}
		}
		private j2cs.ipz71i TempTarName(j2cs.ipz71i fileName) {
			j2cs.ipz71i tarName;
			if (fileName.c(""))
				tarName = j2cs.ipz71i.a("temp.tar");
			else {
				// Maps "a.tar.gz" to "a.tar" and "a.tgz" to "a.tar"; any other name gets
				// ".temp.tar" appended.
				fileName = t(fileName);
				if (fileName.b(".tar.gz"))
					tarName = j2cs.ipz71i.a(fileName.a(0, fileName.c() - 3));
				else if (fileName.b(".tgz"))
					tarName = j2cs.ipz71i.a(fileName.a(0, fileName.c() - 4) + ".tar");
				else
					tarName = j2cs.ipz71i.a(fileName, j2cs.ipz71i.a(".temp.tar"));
			}
			return tarName;
		}
		public void b(j2cs.ipz71i files)  {
			if (ai())
				e(125, j2cs.ipz71i.a("Component is busy."));
			if (compressed)
				e(122, j2cs.ipz71i.a(".tar.gz files cannot be deleted from."));
			try {
				((ipz71ao)this).d = false;
				o();
				// The archive is rescanned and reopened so that eg and ef match the current file
				// before copying.
				e();
				cp = 2;
				j2cs.ipz71p tempFile = j2cs.ipz71p.a("ipwz", "tmp");
				j2cs.ipz71d writer = new j2cs.ipz71d(tempFile);
				ef.b(0L);
				byte[] buffer = new byte[1024];
				for (int i = 0; i < da; i++) {
					long length;
					// Spans are measured from header to header, using each entry's data offset b.
					// The last entry runs to the end of the file, so 512 is added back for its own
					// header.
					if (i == eg.a() - 1)
						length = ef.e() - ((ipz71aj)eg.c(i)).b + 512;
					else
						length = ((ipz71aj)eg.c(i + 1)).b - ((ipz71aj)eg.c(i)).b;
					j2cs.ipz71i name = (j2cs.ipz71i)db.c(i);
					// An entry is dropped when it matches files and does not match df; every other
					// entry is copied as is.
					bool remove = a(name, files, false) && !a(name, df, false);
					if (remove)
						ef.b((int)length);
					else {
						int remaining = (int)length;
						while (remaining > 0 && !((ipz71ao)this).d) {
							int count = remaining < 1024 ? remaining : 1024;
							ef.b(buffer, 0, count);
							writer.c(buffer, 0, count);
							remaining = remaining - count;
							r(0);
						}
						// On abort the partial copy is deleted and the original archive is left
						// untouched.
						if (((ipz71ao)this).d) {
							writer.f();
							tempFile.c();
							((ipz71ao)this).d = false;
							cp = 1;
							return;
						}
					}
				}
				writer.f();
				m();
				// Deletes the original, moves the copy into its place, then reopens and rescans it
				// through o().
				new j2cs.ipz71p(j2cs.ipz71i.a(cw)).c();
				tempFile.a(new j2cs.ipz71p(j2cs.ipz71i.a(cw)));
				ef = new j2cs.ipz71c(cw, j2cs.ipz71i.a("r"));
				cp = 1;
				o();
			}
			catch (System.IO.IOException ex) {
				a(ex);
			}
		}
		public void b(j2cs.ipz71i sourceFile, j2cs.ipz71i entryName)  {
			if (ai())
				e(125, j2cs.ipz71i.a("Component is busy."));
			if (compressed)
				e(121, j2cs.ipz71i.a(".tar.gz files cannot be appended to."));
			((ipz71ao)this).d = false;
			try {
				cu = 0;
				cv = (int)new j2cs.ipz71p(j2cs.ipz71i.a(sourceFile)).i();
				// Rescans unless the archive is already open with cp 1 and unchanged on disk, so
				// that eg locates the true last entry.
				if (cp != 1 || ArchiveChanged())
					o();
				cp = 2;
				ef = new j2cs.ipz71c(cw, j2cs.ipz71i.a("rw"));
				ipz71aj entry = new ipz71aj();
				entry.ee = entryName;
				j2cs.ipz71p file = new j2cs.ipz71p(j2cs.ipz71i.a(sourceFile));
				entry.d = file.j();
				if (entry.d < 0)
					entry.d = 0;
				if (g(sourceFile))
					entry.c = 0;
				else
					entry.c = file.i();
				if (!new j2cs.ipz71p(j2cs.ipz71i.a(sourceFile)).e())
					throw new ipz71bx(111, j2cs.ipz71i.a(j2cs.ipz71i.a("File not found: "), sourceFile));
				byte[] header = BuildHeader(entry);
				// The header goes just after the last entry's padded data, over any trailing zero
				// blocks.
				long start = ef.e();
				if (eg != null) {
					start = 0;
					if (eg.a() > 0) {
						ipz71aj last = (ipz71aj)eg.c(eg.a() - 1);
						// For example, last.b 1024 and last.c 700 give 1024 + 2*512 = 2048.
						start = last.b + (last.c + 511) / 512 * 512;
					}
				}
				ef.b(start);
				ef.a(header);
				if (((ipz71ao)this).m)
					a(header, header.Length, cw, cu);
				// Entries for which g returns true consist of the header only.
				if (g(sourceFile)) {
					m();
					cp = 0;
					o();
					return;
				}
				j2cs.ipz71n reader = new j2cs.ipz71n(j2cs.ipz71i.a(sourceFile));
				byte[] buffer = new byte[cq];
				int read = 0;
				while ((read = reader.a(buffer, 0, cq)) != -1 && !((ipz71ao)this).d) {
					cu = cu + read;
					if (((ipz71ao)this).m)
						a(buffer, read, cw, cu);
					else
						a((byte[])null, 0, cw, cu);
					ef.a(buffer, 0, read);
					r(0);
				}
				reader.f();
				if (((ipz71ao)this).d) {
					// On abort ef.a is given the header offset, and the state is reset without a
					// rescan.
					ef.a(start);
					m();
					cp = 0;
					return;
				}
				int padding = (int)(512 - file.i() % 512);
				if (padding == 512)
					padding = 0;
				byte[] zeros = new byte[padding];
				for (int i = 0; i < padding; i++)
					zeros[i] = 0;
				ef.a(zeros);
				if (((ipz71ao)this).m)
					a(zeros, padding, cw, cu);
				m();
				cp = 0;
				o();
			}
			catch (System.IO.IOException ex) {
				a(ex);
			}
			finally {
				// Any path that does not end in the open state 1 leaves cp at 0.
				if (cp != 1)
					cp = 0;
			}
		}
		public override void p()  {
			if (ai())
				e(125, j2cs.ipz71i.a("Component is busy."));
			j2cs.ipz71g output = null;
			try {
				// Nothing is written unless s() returns true.
				if (!s())
					return;
				cp = 2;
				j2cs.ipz71g file = cw.c("") ? null : new j2cs.ipz71d(j2cs.ipz71i.a(cw));
				if (compressed) {
					// The compressed writer is given the inner tar name and a(true) before any
					// entry is written.
					output = new ipz71t(file, ((ipz71ao)this).c, (ipz71v)this);
					((ipz71t)output).a(TempTarName(cw));
					((ipz71bo)output).a(true);
				}
				else
					output = file;
				for (int i = 0; i < da; i++)
					if (de[i] && !((ipz71ao)this).d)
						WriteEntry(i, output);
				if (extraNullBytes > 0) {
					byte[] zeros = new byte[extraNullBytes];
					for (int j = 0; j < extraNullBytes; j++)
						zeros[j] = 0;
					if (output != null)
						output.c(zeros, 0, extraNullBytes);
				}
				if (output != null)
					output.f();
			}
			catch (System.IO.IOException ex) {
				try {
					if (output != null)
						output.f();
				}
				catch (System.Exception){}
				a(ex);
			}
			finally {
				cp = 0;
			}
			// An aborted write deletes the partly written archive file, and x() is then called.
			if (((ipz71ao)this).d) {
				try {
					new j2cs.ipz71p(j2cs.ipz71i.a(cw)).c();
				}
				catch (System.Exception){}
				x();
			}
		}
		public void c(long bytes, int percent) {
			if (((ipz71ao)this).f != null)
				((ipz71ao)this).f.a((byte[])null, j2cs.ipz71i.a(""), bytes, percent);
			try {
				// Exceptions of type ipz71b0 from r(0) are kept in er instead of being thrown
				// through the decompressor; Decompress rethrows them afterwards.
				r(0);
			}
			catch (ipz71b0 ex) {
				er = ex;
			}
		}
		void ipz71a5.a(long bytes, int percent)
		{
		    this.c(bytes, percent);
		}
		private j2cs.ipz71p CreateTempFile(j2cs.ipz71i prefix, j2cs.ipz71i suffix) {
			j2cs.ipz71p file = j2cs.ipz71p.a(j2cs.ipz71i.a(prefix), j2cs.ipz71i.a(suffix));
			// Recorded so that j() deletes the file later.
			tempFiles.Add(file);
			j2cs.ipz71p result = file;
			return result;
		}
		private void Decompress() {
			j2cs.ipz71p tempFile = null;
			tempFile = CreateTempFile(j2cs.ipz71i.a("tmp"), j2cs.ipz71i.a(".tmp"));
			// ek receives the temporary path, which ReadArchive then opens as the tar to parse.
			ek = tempFile.f();
			// The listener sends decompression progress back to c(bytes, percent) on this object.
			ipz71bs listener = new ipz71bs(this);
			n = new ipz71bj(listener, this);
			er = null;
			n.e(cw);
			n.j();
			n.c(ek);
			n.m();
			n.e(j2cs.ipz71i.a(""));
			n = null;
			if (er != null)
				throw er;
		}
		public override void r()
		{
		    base.r();
		    if (n != null)
		        n.r();
		}
		private void ReadArchive()  {
			long offset = 0;
			if (compressed) {
				Decompress();
				if (((ipz71ao)this).d)
					return;
				ef = new j2cs.ipz71c(ek, j2cs.ipz71i.a("r"));
			}
			else
				ef = new j2cs.ipz71c(cw, j2cs.ipz71i.a("r"));
			eg = new j2cs.ipz71a();
			if (ef.e() == 0)
				offset = -1;
			while (offset != -1) {
				ipz71aj entry = ReadHeader(offset);
				// One empty block is skipped, and a header is tried in the next block; two empty
				// blocks in a row end the scan.
				if (entry == null) {
					offset = NextHeaderOffset(offset, 0);
					if (offset == -1)
						break;
					entry = ReadHeader(offset);
					if (entry == null)
						break;
				}
				eg.c(entry);
				offset = NextHeaderOffset(offset, entry.c);
			}
			// Resizes every parallel list to the entry count before filling them, so an index is
			// valid in all of them.
			da = eg.a();
			db.b(da);
			dc.b(da);
			cy = new long[da];
			cz = new long[da];
			dd.b(da);
			permissions.b(da);
			linkNames.b(da);
			for (int i = 0; i < da; i++) {
				ipz71aj item = (ipz71aj)eg.a(i);
				db.a(i, s(item.ee));
				dc.a(i, q(item.ee));
				cy[i] = item.c;
				cz[i] = cy[i];
				dd.a(i, new ipz71b3(0));
				permissions.a(i, item.f);
				// Link names read from the archive start empty, so a later p() writes these
				// entries as regular files.
				linkNames.a(i, j2cs.ipz71i.a(""));
			}
		}
		private ipz71aj ReadHeader(long offset) {
			ef.b(offset);
			ipz71aj entry = new ipz71aj();
			// b holds the data offset, 512 bytes past the header.
			entry.b = offset + 512;
			entry.ee = ReadName();
			ipz71aj result;
			if (entry.ee.c(""))
				result = null;
			else {
				entry.c = ReadOctal(offset + 124, 12);
				entry.d = ReadOctal(offset + 136, 12);
				entry.e = ReadOctal(offset + 148, 8);
				ef.b(offset + 100);
				// Fewer than 8 mode bytes means a truncated header, which is reported as an
				// ipz71aw.
				if (ef.b(entry.f, 0, 8) < 8)
					throw new ipz71aw(j2cs.ipz71i.a("Unable to read Tar headers."));
				result = entry;
			}
			return result;
		}
		public override void o()  {
			((ipz71ao)this).d = false;
			if (ai())
				e(125, j2cs.ipz71i.a("Component is busy."));
			if (cw.c(""))
				e(119, j2cs.ipz71i.a("A valid archive filename must be specified."));
			if (!new j2cs.ipz71p(j2cs.ipz71i.a(cw)).e())
				e(119, j2cs.ipz71i.a("Archive does not exist. Please specify a valid archive filename."));
			try {
				// A previously open stream is closed first, and ReadArchive replaces ef.
				if (ef != null)
					m();
				cp = 1;
				((ipz71ao)this).d = false;
				ReadArchive();
				m();
			}
			catch (System.IO.IOException ex) {
				// On failure the entry lists are cleared to 0 before the error is reported.
				c(0);
				ah();
				a(ex);
			}
		}
		public override void c(int count)  {
			base.c(count);
			int previous = linkNames.a();
			permissions.b(count);
			linkNames.b(count);
			// When the lists grow, the new slots get empty link names so that WriteEntry can read
			// them.
			if (count > previous)
				for (int i = previous; i < da; i++)
					linkNames.a(i, new j2cs.ipz71i(""));
		}
		public override long b(int index)  {
			ipz71aj entry;
			long result;
			// A value is returned only in states 1 and 3; any failure, such as a bad index, yields
			// 0.
			if (cp != 1 && cp != 3)
				result = 0;
			else {
				try {
					entry = (ipz71aj)eg.c(index);
					// Seconds from the header are turned back into milliseconds before the
					// conversion.
					result = j2cs.ipz71b.a(entry.d * 1000);
				}
				catch (System.Exception){
					result = 0;
				}
			}
			return result;
		}
		public void b(int index, j2cs.ipz71i link)  {
			if (index < 0 || index >= da)
				e(117, j2cs.ipz71i.a("Index out of range."));
			linkNames.a(index, link);
		}
		public j2cs.ipz71i f(int index) {
			j2cs.ipz71i link;
			if (index < 0 || index >= da)
				link = j2cs.ipz71i.a("");
			else
				link = (j2cs.ipz71i)linkNames.c(index);
			return link;
		}
		public void a(int index, j2cs.ipz71i value)  {
			if (index < 0 || index >= da)
				e(117, j2cs.ipz71i.a("Index out of range."));
			// Accepts exactly three octal digit characters, such as "644"; anything else raises
			// error 129.
			byte[] mode = ipz71a0.b(value);
			if (mode.Length != 3)
				e(129, j2cs.ipz71i.a("Invalid tar permissions format. Must be three digits from 0 to 7."));
			int i;
			for (i = 0; i < 3; i++) {
				if (mode[i] < 48 || mode[i] > 55)
					e(129, j2cs.ipz71i.a("Invalid tar permissions format. Must be three digits from 0 to 7."));
			}
			ipz71aj entry = new ipz71aj();
			entry.a(mode);
			permissions.a(index, entry.f);
		}
		public j2cs.ipz71i g(int index) {
			j2cs.ipz71i mode;
			if (index < 0 || index >= da)
				mode = j2cs.ipz71i.a("");
			else
				mode = new j2cs.ipz71i((byte[])permissions.c(index), 4, 3);
			return mode;
		}
		  protected internal override j2cs.ipz71i i(ipz71ah setting)  {
			j2cs.ipz71i result;
			// setting.a() true means a query, which returns the current value; otherwise the value
			// from setting is applied and "" is returned.
			if (setting.a(j2cs.ipz71i.a("setfilepermissions"))) {
				if (setting.a())
					result = j2cs.ipz71i.a("" + k());
				else {
					a(setting.d());
					result = j2cs.ipz71i.a("");
				}
			}
			else if (setting.a(j2cs.ipz71i.a("extranullbytes"))) {
				  if (setting.a())
					result = j2cs.ipz71i.a("" + extraNullBytes);
				else {
					extraNullBytes = setting.b();
					result = j2cs.ipz71i.a("");
				}
			}
			else
				result = base.i(setting);
			return result;
		}
		private void ApplyPermissions(int index)
		{
		    throw new ipz71bx(131, j2cs.ipz71i.a("Tar permissions are not supported in .NET."));
		}
		protected internal override void e(int index)  {
			ipz71aj entry = (ipz71aj)eg.c(index);
			// Reads the entry's c bytes straight from ef, starting at its data offset b.
			j2cs.ipz71g input = new ipz71bi(ef, entry.b, entry.c);
			a((j2cs.ipz71i)dc.c(index), (j2cs.ipz71i)db.c(index), input, entry.d * 1000, index);
			if (setPermissions)
				ApplyPermissions(index);
		}
		protected internal override void g()  {
			if (ef != null)
				m();
			eg = null;
		}
	}
	internal class ipz71bs : ipz71o {
		/// <summary>
		/// Receives only progress counts; the other callbacks below do nothing.
		/// </summary>
		internal ipz71a5 es;
		public ipz71bs(ipz71a5 target) {
			es = target;
		}
		public void a(byte[] data, j2cs.ipz71i name, long bytes, int percent) {
			if (es != null)
				es.a(bytes, percent);
		}
		public void a(j2cs.ipz71i[] names, bool[] flags) {
		}
		public void a(j2cs.ipz71i name, int index, int count, j2cs.ipz71i text, bool[] flags) {
		}
		public void b(int value) {
		}
		void ipz71a2.a(int value) {
			b(value);
		}
	}
	internal class ipz71bw : ipz71a4 {
		/// <summary>
		/// Selects the format: c (2), eu (1) or et (0). Any other value leaves the reader or writer
		/// null.
		/// </summary>
		public int d = 0;
		public static int et = 0;
		public static int eu = 1;
		public static int c = 2;
		/// <summary>
		/// Compression level is applied only when writing, through writer.c.
		/// </summary>
		private int compressionLevel = 4;
		private bool leaveOpen = false;

		public ipz71bw(object events, object owner) : base(owner) {
		}
		public int a() {
			int value = compressionLevel;
			return value;
		}
		public void a(int value) {
			compressionLevel = value;
		}
		public bool e() {
			bool value = leaveOpen;
			return value;
		}
		public void a(bool value) {
			leaveOpen = value;
		}
		public int b() {
			int value = d;
			return value;
		}
		public void b(int value) {
			d = value;
		}
		public System.IO.Stream b(System.IO.Stream input) {
			j2cs.ipz71g source = new j2cs.ipz71g(input);
			try {
				ipz71ab reader = null;
				// Each reader receives leaveOpen, which decides whether closing it closes input.
				// IOException during setup is wrapped in ipz71bx.
				if (d == c) {
					reader = new ipz71e(source);
					((ipz71e)reader).l();
				}
				else if (d == eu)
					reader = new ipz71ak(source);
				else if (d == et)
					reader = new ipz71ab(source);
				if (reader != null)
					reader.a(leaveOpen);
				return new j2cs.ipz71k(reader);
			}
			catch (System.IO.IOException ex) {
				throw new ipz71bx(ex);
			}
		}
		public System.IO.Stream a(System.IO.Stream output) {
			j2cs.ipz71g target = new j2cs.ipz71g(output);
			ipz71bo writer = null;
			if (d == c)
				writer = new ipz71t(target);
			else if (d == eu)
				writer = new ipz71d(target);
			else if (d == et)
				writer = new ipz71bo(target);
			if (writer != null) {
				writer.a(leaveOpen);
				writer.c(compressionLevel);
			}
			System.IO.Stream stream = new j2cs.ipz71j(writer);
			return stream;
		}
		public byte[] b(byte[] data) {
			try {
				System.IO.MemoryStream memory = new System.IO.MemoryStream();
				System.IO.Stream stream = a(memory);
				stream.Write(data, 0, data.Length);
				// Closing the stream finishes the compressed data. ToArray still returns the bytes
				// after the MemoryStream is closed.
				stream.Close();
				if (!leaveOpen)
					memory.Close();
				byte[] result = memory.ToArray();
				return result;
			}
			catch (System.IO.IOException ex) {
				throw new ipz71bx(ex);
			}
		}
		public byte[] a(byte[] data) {
			try {
				System.IO.MemoryStream memory = new System.IO.MemoryStream(data);
				System.IO.Stream stream = b(memory);
				byte[] buffer = new byte[2000];
				ipz71b1 result = new ipz71b1();
				int read;
				// Reads in 2000-byte chunks until Read returns 0, and collects the bytes in
				// ipz71b1.
				while ((read = stream.Read(buffer, 0, buffer.Length)) != 0) {
					if (read > 0)
						result.a(buffer, 0, read);
				}
				stream.Close();
				if (!leaveOpen)
					memory.Close();
				return result.a();
			}
			catch (System.IO.IOException ex) {
				throw new ipz71bx(ex);
			}
		}
	}
}
