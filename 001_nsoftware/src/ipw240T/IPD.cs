/*
 * Reads and writes tar archives made of 512-byte blocks. ReadEntries and ReadEntriesAsync walk the
 * header blocks and fill the header list a and the entry list lge, index for index; when C or T is
 * set they first decompress into a temp file. WriteEntry and WriteEntryAsync, driven by vj and vY,
 * build each header with BuildHeader and stream file data padded to a block boundary, wrapping the
 * output in IMP or IcK when C or T is set. J copies every entry that does not match a pattern into
 * a temp copy, and h appends one file after the last non-zero byte of an uncompressed archive. The
 * shared stream o, the flags lri and B, lrk and lhs coordinate when o is closed (vM, i), reopened
 * (vu, vL) and re-read.
 */
namespace ipw240T {
	using System;
	using System.IO;
	using System.ComponentModel;
	using nsoftware.IPWorks;
	
	

	internal sealed partial class IPD : IcL, IMo, IML, IMK
	{
		/// <summary>
		/// Runs ct with an empty string and ignores any exception so the loop still runs, then
		/// calls m on every temp file CreateTempFile registered in lrn and empties the list.
		/// </summary>
		public override void j(Boolean value) {
			try {
				this.ct("");
			}
			catch (Exception) {
			}
			foreach (IEs tempFile in lrn) tempFile.m();
			lrn.Clear();
		}
		/// <summary>
		/// Forwards bytes to the progress hook h together with the archive path lid and the running
		/// byte count ((Icq)this).k.
		/// </summary>
		public void sa(Byte[] buffer, Int32 offset, Int32 count) {
			h(buffer, count, lid, ((Icq) this).k);
		}
		/// <summary>
		/// Reads bytes from o up to the first zero byte, which is consumed but not stored, and
		/// decodes them with DecodeName. A read result of -1 before any zero means the stream ended
		/// inside the name and raises IOException. Only the low 8 bits of each read value are kept.
		/// </summary>
		private String ReadCString() {
			IEX buffer = new IEX();
			Int32 ch;
			while ((ch = this.o.C()) > 0) {
				buffer.V((Byte) (ch & 255));
			}
			if (ch == -1) throw new IOException("Expected null character not found.");
			return DecodeName(buffer.N());
		}
		/// <summary>
		/// Seeks to entryStart+fieldOffset and reads exactly length bytes. Digits '0'..'7'
		/// accumulate in base 8, while spaces and NULs are skipped wherever they fall. Any other
		/// byte raises IKZ 103, naming the entry position. Example: "0001750 " gives 1, 15, 125,
		/// then 1000.
		/// </summary>
		private Int64 ReadOctal(Int64 entryStart, Int64 fieldOffset, Int32 length) {
			Int64 result = 0L;
			Int64 position = entryStart + fieldOffset;
			this.o.V(position);
			for (Int32 index = 0; index < length; index++) {
				Byte digit = (Byte) this.o.C();
				if (digit >= 48 && !(digit > 55)) {
					result = result * 8L + (digit - 48);
				}
				else if (digit != 32 && digit != 0) {
					throw new IKZ(103, "A numeric field in the header contains non-numeric data. The file entry starts at pos:" + entryStart.ToString() + ", off=" + fieldOffset.ToString());
				}
			}
			return result;
		}
		/// <summary>
		/// Produces base-8 digits from least to most significant by repeated division. Zero returns
		/// "0" directly because the loop would otherwise yield an empty string. Example: 1000 gives
		/// remainders 0, 5, 7, 1, so the result is "1750".
		/// </summary>
		private String ToOctal(Int64 value) {
			if (value == 0L) return "0";
			else {
				String result = "";
				Int64 quotient;
				while (value != 0L) {
					quotient = value / 8L;
					result = (value - quotient*8).ToString() + result;
					value = quotient;
				}
				return result;
			}
		}
		/// <summary>
		/// Returns the offset of the next header after an entry whose header starts at entryStart
		/// with dataSize bytes of data, rounding header plus data up to a whole 512-byte block.
		/// Example: entryStart 0 and dataSize 1000 give end 1512, remainder 488, next 2048. It
		/// returns -1 when that offset is at or past the stream length, which ends the ReadEntries
		/// loop.
		/// </summary>
		private Int64 NextEntryOffset(Int64 entryStart, Int64 dataSize) {
			Int64 next;
			Int64 end = entryStart + 512L + dataSize;
			Int64 remainder = end % 512L;
			if (remainder == 0L) next = end;
			else next = end + (512L - remainder);
			if (!(next < this.o.x())) return -1L;
			else return next;
		}
		/// <summary>
		/// Fills the field with spaces, puts '0' third from the end and a NUL last. For length 8
		/// that is five spaces, '0', a space and a NUL, which ReadOctal reads as 0.
		/// </summary>
		private Byte[] EmptyOctalField(Int32 length) {
			Byte[] field = new Byte[length];
			for (Int32 index = 0; index < length; index++) field[index] = 32;
			field[length-3] = 48;
			field[length-1] = 0;
			return field;
		}
		/// <summary>
		/// Right-aligns the octal digits so the last digit sits at length-2 and the final byte
		/// stays a space. Example: 1000 in 12 bytes gives seven spaces, "1750", then a space. More
		/// than length-1 digits raises IOException.
		/// </summary>
		private Byte[] OctalField(Int64 value, Int32 length) {
			Byte[] field = new Byte[length];
			for (Int32 index = 0; index < length - 1; index++) field[index] = 32;
			field[length - 1] = 32;
			String octal = ToOctal(value);
			if (octal.Length > length - 1) throw new IOException("Value too large");
			Array.Copy(IKq.Vi(octal), 0, field, length - 1 - octal.Length, octal.Length);
			return field;
		}
		/// <summary>
		/// Writes six right-aligned octal digits, a NUL at 6 and a space at 7. Example: 4660 is
		/// octal 11064, giving a space, "11064", a NUL and a space.
		/// </summary>
		private Byte[] ChecksumField(Int64 checksum) {
			Byte[] field = new Byte[8];
			for (Int32 index = 0; index < 8; index++) field[index] = 32;
			field[6] = 0;
			String octal = ToOctal(checksum);
			if (octal.Length > 6) throw new IOException("Checksum too large");
			Array.Copy(IKq.Vi(octal), 0, field, 6 - octal.Length, octal.Length);
			return field;
		}
		/// <summary>
		/// Sums the header bytes as unsigned values and adds 256, the value of eight spaces (8 ×
		/// 32). The tar checksum counts its own field as spaces, while BuildHeader calls this with
		/// that field still zero. Example: other bytes summing to 4404 give 4660.
		/// </summary>
		internal Int64 U(Byte[] header) {
			Int64 sum = 0L;
			for (Int32 index = 0; index < header.Length; index++) sum += header[index];
			return sum + 256L;
		}
		/// <summary>
		/// Uses the 12-byte base-256 form for numbers too large for octal. Byte 0 is 128, bytes 1
		/// to 3 are zero and bytes 4 to 11 hold the 64-bit value big-endian. IsBinaryNumber and
		/// ReadBinaryNumber read back exactly this layout.
		/// </summary>
		private Byte[] BinaryNumberField(Int64 value) {
			Byte[] field = new Byte[12];
			field[0] = 128;
			field[1] = (Byte) (field[2] = (Byte) (field[3] = 0));
			for (Int32 index = 0; index < 8; index++) {
				field[11 - index] = (Byte) (value & 255L);
				value >>= 8;
			}
			return field;
		}
		/// <summary>
		/// When lht is empty, IKq.Vi encodes the name; otherwise IKq.PP encodes it with lht.
		/// DecodeName makes the same choice, so names read back the way they were written.
		/// </summary>
		private Byte[] EncodeName(String name) {
			return IKq.CV(lht) ? IKq.Vi(name) : IKq.PP(name, lht);
		}
		/// <summary>
		/// Fills a zeroed 512-byte block at the tar offsets: name at 0, entry.o at 100, '0' fields
		/// at 108 and 116, size at 124, seconds at 136, checksum at 148, type at 156 and link name
		/// at 157. The type byte stays 0 for a plain file, or becomes '2' for a symlink, '1' for a
		/// hard link or '5' for a directory. The symlink takes precedence when both link names are
		/// set.
		/// </summary>
		private Byte[] BuildHeader(IPj entry) {
			Byte[] header = new Byte[512];
			for (Int32 index = 0; index < 512; index++) header[index] = 0;
			Byte[] name = this.EncodeName(entry.a);
			// The name field spans bytes 0 to 99, so at most 99 bytes leave room for a terminating
			// NUL before the mode bytes at 100.
			if (name.Length > 99) {
				((Icq) this).F(103, "Compressed name of file is too long for tar header.");
			}
			Array.Copy(name, 0, header, 0, name.Length);
			Array.Copy(entry.o, 0, header, 100, 8);
			Array.Copy(EmptyOctalField(8), 0, header, 108, 8);
			Array.Copy(EmptyOctalField(8), 0, header, 116, 8);
			// 8589934592 is 8^11, the first value needing 12 octal digits. OctalField can hold
			// only 11 digits in 12 bytes, so values from here up switch to base-256.
			if (!(entry.s < 8589934592L)) {
				Byte[] size = BinaryNumberField(entry.s);
				Array.Copy(size, 0, header, 124, 12);
			}
			else {
				Array.Copy(OctalField(entry.s, 12), 0, header, 124, 12);
			}
			// entry.P holds milliseconds, while the header stores whole seconds; for example 5500
			// becomes 5.
			Int64 seconds = entry.P / 1000L;
			if (!(seconds < 8589934592L)) {
				Byte[] time = BinaryNumberField(seconds);
				Array.Copy(time, 0, header, 136, 12);
			}
			else {
				Array.Copy(OctalField(seconds, 12), 0, header, 136, 12);
			}
			if (!entry.y.Equals("")) {
				header[156] = 50;
				Byte[] symlink = this.EncodeName(entry.y);
				if (symlink.Length > 99) {
					((Icq) this).F(103, "SymLink name of file is too long for tar header.");
				}
				Array.Copy(symlink, 0, header, 157, symlink.Length);
			}
			else if (!entry.W.Equals("")) {
				header[156] = 49;
				Byte[] hardlink = this.EncodeName(entry.W);
				if (hardlink.Length > 99) {
					((Icq) this).F(103, "HardLink name of file is too long for tar header.");
				}
				Array.Copy(hardlink, 0, header, 157, hardlink.Length);
			}
			else if (entry.I) header[156] = 53;
			// The checksum is computed last, over the finished header with its checksum field
			// still zero, which U makes up for.
			Int64 checksum = U(header);
			Array.Copy(ChecksumField(checksum), 0, header, 148, 8);
			return header;
		}
		/// <summary>
		/// lge stays index-aligned with the header list a after ReadEntries.
		/// </summary>
		public override IEE vc() {
			return lge;
		}
		/// <summary>
		/// With C or T set, only lri is marked, so the stream over the decompressed temp file is
		/// kept. Otherwise, when no input stream e is set, it closes o, sets B and stores the
		/// archive's r() value in lrk for vu and ArchiveChanged to compare later.
		/// </summary>
		protected internal override void vM() {
			if (C || T) {
				lri = true;
			}
			else if (e == null) {
				this.o.A();
				B = true;
				lrk = new IEs(lid).r();
			}
		}
		/// <summary>
		/// Closes o unless vM already did so: when B is set and lri is not, only B is cleared. lrk
		/// is reset to 0 on both paths.
		/// </summary>
		protected internal void i() {
			if (B && !lri) B = false;
			else {
				this.o.A();
				lri = false;
			}
			lrk = 0L;
		}
		/// <summary>
		/// With lri set, the kept stream is reused. With an input stream e and neither C nor T set,
		/// o is rewound to 0. Otherwise a reader is opened on k (the path Decompress stores) when C
		/// or T is set, or on lid. When lhs is not 1 and the file's r() differs from lrk, the
		/// entries are read again, and on IOException the new reader is closed before rethrowing.
		/// </summary>
		protected internal override void vu() {
			IEs file;
			B = false;
			if (lri) {
			}
			else if (!C && !T && e != null) {
				this.o.V(0L);
			}
			else {
				file = new IEs(!(!C && !T) ? k : lid);
				this.o = new IKI(file, "r");
				Boolean modifying = lhs != 1;
				if (modifying) if (!(lrk == file.r())) {
					try {
						ReadEntries();
					}
					catch (IOException ex) {
						this.o.A();
						throw ex;
					}
				}
			}
		}
		/// <summary>
		/// Async twin of vu; it awaits ReadEntriesAsync in place of ReadEntries.
		/// </summary>
		protected internal override async System.Threading.Tasks.Task vL()
		{
			B = false;
			if (lri)
			{
			}
			else if (!C && !T && e != null)
			{
				this.o.V(0L);
			}
			else
			{
				IEs file = new IEs(!(!C && !T) ? k : lid);
				this.o = new IKI(file, "r");
				Boolean modifying = lhs != 1;
				if (modifying)
					if (!(lrk == file.r()))
					{
						try
						{
							await ReadEntriesAsync();
						}
						catch (IOException ex)
						{
							this.o.A();
							throw ex;
						}
					}
			}
		}
		/// <summary>
		/// Returns false while lri is set. Otherwise it compares lrk with the r() value of the file
		/// at lid, so after i resets lrk to 0 it reports true for any nonzero r().
		/// </summary>
		private Boolean ArchiveChanged()
		{
			if (lri) return false;
			else return !(lrk == new IEs(lid).r());
		}

		public Boolean A() {
			return T;
		}

		/// <summary>
		/// Refused with error 125 while busy. T selects the IcK output in vj and vY and the Icg
		/// decompression in ReadEntries.
		/// </summary>
		public void x(Boolean value) {
			if (this.o()) ((Icq) this).F(125, "Component is busy.");
			T = value;
		}

		public Int32 l() {
			return s;
		}

		/// <summary>
		/// s is the value passed as the second IcK argument in vj and vY; like x, it is refused
		/// while busy.
		/// </summary>
		public void r(Int32 value) {
			if (this.o()) ((Icq) this).F(125, "Component is busy.");
			s = value;
		}

		public Boolean m() {
			return d;
		}

		/// <summary>
		/// Only false is accepted; true raises IKZ 131 before d is assigned.
		/// </summary>
		public void l(Boolean value) {
			if (value) throw new IKZ(131, "Tar permissions not supported in .NET.");
			d = value;
		}

		public String V() {
			return lrj;
		}

		/// <summary>
		/// lrj is the replacement text for ReplaceInvalidChars; an empty value turns replacement
		/// off.
		/// </summary>
		public void V(String value) {
			lrj = value;
		}
		/// <summary>
		/// An entry with a symlink (kT) or hard-link (kF) target gets a header with size 0 and time
		/// IEw.x(), and no data. Any other entry may be skipped. If it is not, a directory gets
		/// only a header, and a file gets its header, its bytes in Icq.lhy chunks, and NUL padding
		/// to a 512-byte boundary.
		/// </summary>
		private void WriteEntry(Int32 index, IoY output)
		{
			IPL entry = (IPL)lge[index];
			String path = entry.p();
			IPj header = new IPj();
			header.a = base.A(entry.r());
			if (!entry.kT().Equals("") || !entry.kF().Equals(""))
			{
				header.s = 0L;
				header.P = IEw.x();
				header.y = entry.kT();
				header.W = entry.kF();
				Byte[] linkHeader = BuildHeader(header);
				if (output != null)
				{
					output.sv(linkHeader);
				}
				if (((Icq)this).d)
				{
					h(linkHeader, linkHeader.Length, lid, ((Icq)this).k);
				}
			}
			else
			{
				// skip is a one-element array so the h(index, skip) handler can change the
				// decision; a path that q rejects is forced to skip and reported with error 136.
				Boolean[] skip = new Boolean[] { this.b(path, index) };
				if (!this.q(index))
				{
					skip[0] = true;
					this.b("File has relative path outside the root folder.", 136, index, ((IPI)lge[index]).r(), true);
				}
				h(index, skip);
				if (skip[0])
				{
					return;
				}
				IEs file = new IEs(path);
				IoY input = entry.ky();
				Byte[] mode = entry.kb();
				if (mode != null)
				{
					header.o = mode;
				}
				// A directory gets size 0 and flag I, which BuildHeader writes as type '5';
				// header.d() is called on it first.
				if (file.eS())
				{
					header.s = 0L;
					header.d();
					header.I = true;
					header.P = file.r();
				}
				else if (input != null)
				{
					// When the entry supplies its own input stream, the size comes from sB and the
					// time from entry.T() via IEc.F, not from the file at path.
					header.s = input.sB();
					header.P = IEc.F(entry.T());
				}
				else
				{
					header.s = file.x();
					header.P = file.r();
				}
				// Negative times are clamped to 0 before BuildHeader formats them as octal.
				if (header.P < 0L)
				{
					header.P = 0L;
				}
				entry.S(header.s);
				entry.z(header.s);
				// The file must exist only when no input stream supplies the data; a missing file
				// raises IKZ 111 after the entry sizes are already set.
				if (input == null && !file.b())
				{
					throw new IKZ(111, "File not found: " + path);
				}
				Byte[] headerBytes = BuildHeader(header);
				if (output != null)
				{
					output.sv(headerBytes);
				}
				// Header bytes go to the progress hook here only when neither C nor T is set and
				// ((Icq)this).d is true.
				if (!C && !T && ((Icq)this).d)
				{
					h(headerBytes, headerBytes.Length, lid, ((Icq)this).k);
				}
				if (file.eS())
				{
					return;
				}
				Byte[] buffer = new Byte[Icq.lhy];
				Int32 count = 0;
				if (input == null)
				{
					input = new IoN(path);
				}
				Int32 padding = 0;
				// The loop ends on a -1 read or when G is set. Either way the input is closed
				// afterwards and padding is written for the bytes sent so far.
				while ((count = input.O(buffer, 0, Icq.lhy)) != -1 && !G)
				{
					((Icq)this).k = ((Icq)this).k + count;
					if (!((Icq)this).d)
					{
						h((Byte[])null, 0, lid, ((Icq)this).k);
					}
					else if (!C && !T)
					{
						h(buffer, count, lid, ((Icq)this).k);
					}
					if (output != null)
					{
						output.f(buffer, 0, count);
					}
					// Keeps the distance to the next 512-byte boundary from the bytes written so
					// far. Example: chunks of 700 and 300 give 512-188=324, then
					// 512-(188+300)%512=24, and 1000+24 = 1024, a multiple of 512.
					padding = 512 - ((512 - padding + count) % 512);
					V(0);
				}
				input.se();
				// 512 means the data already ended exactly on a boundary, for example 1024 bytes,
				// so no NULs are added. With no data read, padding stays 0.
				if (padding == 512)
				{
					padding = 0;
				}
				Byte[] nulls = new Byte[padding];
				for (Int32 position = 0; position < padding; position++)
				{
					nulls[position] = 0;
				}
				if (output != null)
				{
					output.sv(nulls);
				}
				if (!C && !T && ((Icq)this).d)
				{
					h(nulls, padding, lid, ((Icq)this).k);
				}
				((Icq)this).l(index);
			}
		}
		/// <summary>
		/// Async twin of WriteEntry: it reads with input.b, writes with output.sZ and awaits tO(0)
		/// per chunk where WriteEntry calls V(0). Header and padding are still written with sv.
		/// </summary>
		private async System.Threading.Tasks.Task WriteEntryAsync(Int32 index, IoY output)
		{
			IPL entry = (IPL)lge[index];
			String path = entry.p();
			IPj header = new IPj();
			header.a = base.A(entry.r());
			if (!entry.kT().Equals("") || !entry.kF().Equals(""))
			{
				header.s = 0L;
				header.P = IEw.x();
				header.y = entry.kT();
				header.W = entry.kF();
				Byte[] linkHeader = BuildHeader(header);
				if (output != null)
				{
					output.sv(linkHeader);
				}
				if (((Icq)this).d)
				{
					h(linkHeader, linkHeader.Length, lid, ((Icq)this).k);
				}
			}
			else
			{
				Boolean[] skip = new Boolean[] { this.b(path, index) };
				if (!this.q(index))
				{
					skip[0] = true;
					this.b("File has relative path outside the root folder.", 136, index, ((IPI)lge[index]).r(), true);
				}
				h(index, skip);
				if (skip[0])
				{
					return;
				}
				IEs file = new IEs(path);
				IoY input = entry.ky();
				Byte[] mode = entry.kb();
				if (mode != null)
				{
					header.o = mode;
				}
				if (file.eS())
				{
					header.s = 0L;
					header.d();
					header.I = true;
					header.P = file.r();
				}
				else if (input != null)
				{
					header.s = input.sB();
					header.P = IEc.F(entry.T());
				}
				else
				{
					header.s = file.x();
					header.P = file.r();
				}
				if (header.P < 0L)
				{
					header.P = 0L;
				}
				entry.S(header.s);
				entry.z(header.s);
				if (input == null && !file.b())
				{
					throw new IKZ(111, "File not found: " + path);
				}
				Byte[] headerBytes = BuildHeader(header);
				if (output != null)
				{
					output.sv(headerBytes);
				}
				if (!C && !T && ((Icq)this).d)
				{
					h(headerBytes, headerBytes.Length, lid, ((Icq)this).k);
				}
				if (file.eS())
				{
					return;
				}
				Byte[] buffer = new Byte[Icq.lhy];
				Int32 count = 0;
				if (input == null)
				{
					input = new IoN(path);
				}
				Int32 padding = 0;
				while ((count = await input.b(buffer, 0, Icq.lhy)) != -1 && !G)
				{
					((Icq)this).k = ((Icq)this).k + count;
					if (!((Icq)this).d)
					{
						h((Byte[])null, 0, lid, ((Icq)this).k);
					}
					else if (!C && !T)
					{
						h(buffer, count, lid, ((Icq)this).k);
					}
					if (output != null)
					{
						await output.sZ(buffer, 0, count);
					}
					padding = 512 - ((512 - padding + count) % 512);
					await tO(0);
				}
				input.se();
				if (padding == 512)
				{
					padding = 0;
				}
				Byte[] nulls = new Byte[padding];
				for (Int32 position = 0; position < padding; position++)
				{
					nulls[position] = 0;
				}
				if (output != null)
				{
					output.sv(nulls);
				}
				if (!C && !T && ((Icq)this).d)
				{
					h(nulls, padding, lid, ((Icq)this).k);
				}
				((Icq)this).l(index);
			}
		}

		/// <summary>
		/// The empty check runs before ew; otherwise the path after ew maps "x.tar.gz" to "x.tar",
		/// "x.tgz" to "x.tar", and anything else to the path plus ".temp.tar". The result is the
		/// name given to IMP.
		/// </summary>
		private String TempArchiveName(String archive) {
			if (archive.Equals("")) return "temp.tar";
			else {
				archive = ew(archive);
				if (archive.EndsWith(".tar.gz", StringComparison.Ordinal)) return IKq.si(archive, 0, archive.Length - 3);
				else if (archive.EndsWith(".tgz", StringComparison.Ordinal)) return IKq.si(archive, 0, archive.Length - 4) + ".tar";
				else return archive + ".temp.tar";
			}
		}

		/// <summary>
		/// Removes the entries whose names match pattern, unless they also match ((IcL)this).k.
		/// Every other entry is copied byte for byte into a temp file, which then takes the
		/// archive's place at lid. Compressed archives are refused. Entries are reloaded with vG
		/// and the reader reopened with vL first, and vG runs again at the end so lge shows the new
		/// contents.
		/// </summary>
		public async System.Threading.Tasks.Task J(String pattern) {
			if (this.o()) ((Icq) this).F(125, "Component is busy.");
			if (C) ((Icq) this).F(122, ".tar.gz files cannot be deleted from.");
			if (T) ((Icq) this).F(122, ".bz2 files cannot be deleted from.");
			try {
				G = false;
				await vG();
				await vL();
				lhs = 2;
				IEs tempFile = IEs.V("ipwz", "tmp");
				IoH output = new IoH(tempFile);
				this.o.V(0L);
				Byte[] buffer = new Byte[1024];
				Int64 entryLength;
				String name;
				for (Int32 index = 0; index < lge.Count; index++) {
					// An entry's header starts at G-512, so consecutive G values differ by one
					// whole entry; for example, G values 512 and 2560 give 2048. The last entry
					// runs to the end of the stream, including the trailing zero blocks.
					if (index == a.Count - 1) entryLength = this.o.x() - ((IPj) a[index]).G + 512L;
					else entryLength = ((IPj) a[index + 1]).G - ((IPj) a[index]).G;
					name = ((IPL) lge[index]).r();
					Boolean remove = d(name, pattern, false) && !d(name, ((IcL) this).k, false);
					if (remove) {
						// Skipping with E keeps o positioned at the start of the next entry.
						this.o.E((Int32) entryLength);
					}
					else {
						Int32 remaining = (Int32) entryLength;
						while (remaining > 0 && !G) {
							Int32 count = remaining < 1024 ? remaining : 1024;
							await this.o.V(buffer, 0, count);
							await output.sZ(buffer, 0, count);
							remaining -= count;
							await tO(0);
						}
						// On cancellation the partial copy is closed and m is called on it, G is
						// cleared, lhs returns to 1 and the archive at lid is not touched.
						if (G) {
							output.se();
							tempFile.m();
							G = false;
							lhs = 1;
							return;
						}
					}
				}
				// i closes o before the file at lid is removed and replaced by the copy; o is then
				// reopened on lid.
				output.se();
				i();
				new IEs(lid).m();
				tempFile.m(new IEs(lid));
				this.o = new IKI(lid, "r");
				lhs = 1;
				await vG();
			}
			catch (IOException ex) {
				p(ex);
			}
		}

		/// <summary>
		/// Appends one file as a new entry to an uncompressed archive, in place. Entries are
		/// reloaded when lhs is not 1 or ArchiveChanged reports a change, and the archive is opened
		/// read-write. The header goes over the trailing zero bytes, followed by the file's data,
		/// NUL padding and lrl extra zeros; vG then reloads the list. When ij holds for fileName,
		/// only the header is written.
		/// </summary>
		public async System.Threading.Tasks.Task h(String fileName, String entryName) {
			if (this.o()) ((Icq) this).F(125, "Component is busy.");
			if (C) ((Icq) this).F(121, ".tar.gz files cannot be appended to.");
			if (T) ((Icq) this).F(121, ".bz2 files cannot be appended to.");
			G = false;
			try {
				try {
					((Icq) this).k = 0L;
					((Icq) this).D = new IEs(fileName).x();
					if (lhs != 1 || ArchiveChanged()) {
						await vG();
					}
					lhs = 2;
					this.o = new IKI(lid, "rw");
					IPj header = new IPj();
					header.a = entryName;
					IEs file = new IEs(fileName);
					header.P = file.r();
					if (header.P < 0L) header.P = 0L;
					if (ij(fileName)) header.s = 0L;
					else header.s = file.x();
					if (!new IEs(fileName).b()) throw new IKZ(111, "File not found: " + fileName);
					Byte[] headerBytes = this.BuildHeader(header);
					Int64 position = this.o.x();
					// Scans backward to the last non-zero byte, so the trailing zero blocks are
					// overwritten by the new entry. For an empty or all-zero archive, position
					// ends at -1 and the rounding below gives 0.
					while (--position >= 0) {
						this.o.V(position);
						Int32 value = this.o.K();
						if (value != 0) break;
					}
					// Rounds up to the block after the last data byte. Example: a last non-zero
					// byte at 1500 gives (1500+512)/512*512 = 1536.
					position = (position + 512) / 512 * 512;
					// On cancellation, N is called again with this same position to cut the
					// archive back to where the new header began.
					this.o.N(position);
					this.o.V(position);
					this.o.J(headerBytes);
					if (((Icq)this).d) this.h(headerBytes, headerBytes.Length, this.lid, ((Icq)this).k);
					if (ij(fileName)) return;
					IoN input = new IoN(fileName);
					Byte[] buffer = new Byte[Icq.lhy];
					Int32 count = 0;
					while ((count = await input.b(buffer, 0, Icq.lhy)) != -1 && !G) {
						((Icq) this).k = ((Icq) this).k + count;
						if (((Icq) this).d) h(buffer, count, this.lid, ((Icq) this).k);
						else h((Byte[]) null, 0, this.lid, ((Icq) this).k);
						await this.o.C(buffer, 0, count);
						await tO(0);
					}
					input.se();
					if (G) {
						this.o.N(position);
						i();
						this.lhs = 0;
						return;
					}
					// Uses the file's length: 1000 bytes gives 512 - 488 = 24, and an exact
					// multiple gives 512, which is reset to 0. The lrl extra zeros go out in the
					// same write.
					Int32 padding = (Int32) (512 - file.x() % 512);
					if (padding == 512) padding = 0;
					Byte[] nulls = new Byte[padding + lrl];
					for (Int32 index = 0; index < padding + lrl; index++) nulls[index] = 0;
					this.o.J(nulls);
					if (((Icq) this).d) h(nulls, padding, this.lid, ((Icq) this).k);
					i();
					this.lhs = 0;
					await vG();
				}
				catch (IOException ex) {
					p(ex);
				}
			}
			finally {
				// lhs stays 1 only if it is already 1; every other exit, including errors, resets
				// it to 0.
				if (!(lhs == 1)) lhs = 0;
			}
		}

		public override async System.Threading.Tasks.Task vY() {
			if (this.o()) ((Icq) this).F(125, "Component is busy.");
			IoY output = null;
			try {
				try {
					if (!this.vD()) return;
					lhs = 2;
					IoY target;
					if (this.I != null) target = this.I;
					else target = lid.Equals("") ? null : new IoH(lid);
					if (C) {
						output = new IMP(target, lht, (IMo) (((Icq) this).d ? this : null));
						((IMP) output).p(TempArchiveName(lid));
						((IMP) output).h(((Icq) this).l());
						((IMP) output).N(this.I == null || this.P);
					}
					else if (T) {
						output = new IcK(target, s, ((Icq) this).d ? this : null);
						((IcK) output).N(this.I == null || this.P);
					}
					else output = target;
					for (Int32 index = 0; index < lge.Count; index++) {
						if (lgf[index] && !G) await WriteEntryAsync(index, output);
					}
					if (lrl > 0) {
						Byte[] nulls = new Byte[lrl];
						for (Int32 index = 0; index < lrl; index++) nulls[index] = 0;
						if (output != null) {
							await output.sZ(nulls, 0, lrl);
						}
						if (!C && !T && ((Icq) this).d) h(nulls, lrl, ((Icq) this).F(), ((Icq) this).k);
					}
					if ((C || T || this.I == null || this.P) && output != null) output.se();
				}
				catch (Exception ex) {
					try {
						if ((C || T || this.I == null || this.P) && output != null) output.se();
					}
					catch (Exception) {
					}
					p(ex);
				}
			}
			finally {
				lhs = 0;
			}
			if (G) {
				try {
					new IEs(lid).m();
				}
				catch (Exception) {
				}
				await vO();
			}
		}

		/// <summary>
		/// Synchronous twin of vY using WriteEntry and output.f; on cancellation it calls vn
		/// instead of vO.
		/// </summary>
		public override void vj() {
			if (this.o()) ((Icq) this).F(125, "Component is busy.");
			IoY output = null;
			try {
				try {
					if (!this.vD()) return;
					lhs = 2;
					IoY target;
					if (this.I != null) target = this.I;
					else target = lid.Equals("") ? null : new IoH(lid);
					if (C) {
						output = new IMP(target, lht, (IMo) (((Icq) this).d ? this : null));
						((IMP) output).p(TempArchiveName(lid));
						((IMP) output).h(base.l());
						((IMP) output).N(this.I == null || this.P);
					}
					else if (T) {
						output = new IcK(target, s, ((Icq) this).d ? this : null);
						((IcK) output).N(this.I == null || this.P);
					}
					else output = target;
					for (Int32 index = 0; index < lge.Count; index++) {
						if (lgf[index] && !G) WriteEntry(index, output);
					}
					if (lrl > 0) {
						Byte[] nulls = new Byte[lrl];
						for (Int32 index = 0; index < lrl; index++) nulls[index] = 0;
						if (output != null) {
							output.f(nulls, 0, lrl);
						}
						if (!C && !T && ((Icq) this).d) h(nulls, lrl, ((Icq) this).F(), ((Icq) this).k);
					}
					if ((C || T || this.I == null || this.P) && output != null) output.se();
				}
				catch (Exception ex) {
					try {
						if ((C || T || this.I == null || this.P) && output != null) output.se();
					}
					catch (Exception) {
					}
					p(ex);
				}
			}
			finally {
				lhs = 0;
			}
			if (G) {
				try {
					new IEs(lid).m();
				}
				catch (Exception) {
				}
				vn();
			}
		}

		/// <summary>
		/// Forwards position and percent to base.c.RH, then calls V(0). An IKZ from V(0) is stored
		/// in n rather than thrown here; Decompress rethrows it once the helper returns.
		/// </summary>
		public void vM(Int64 position, Int32 percent) {
			if (base.c != null) base.c.RH(null, "", position, percent);
			try {
				V(0);
			}
			catch (IKZ ex) {
				n = ex;
			}
		}

		/// <summary>
		/// Same forwarding and IKZ capture as vM(Int64, Int32).
		/// </summary>
		public void va(Int64 position, Int32 percent) {
			if (base.c != null) base.c.RH(null, "", position, percent);
			try {
				V(0);
			}
			catch (IKZ ex) {
				n = ex;
			}
		}

		/// <summary>
		/// With q() (the TempPath setting) empty, IEs.V chooses the location; otherwise the file
		/// goes in that directory. Every file is recorded in lrn so that j can release it.
		/// </summary>
		private IEs CreateTempFile(String prefix, String suffix) {
			IEs tempFile = null;
			if (IKq.CV(this.q())) {
				tempFile = IEs.V(prefix, suffix);
			}
			else {
				IEs directory = new IEs(this.q());
				tempFile = IEs.y(prefix, suffix, directory);
			}
			lrn.Add(tempFile);
			return tempFile;
		}

		protected internal override void va() {
			lge.Add(new IPL());
		}

		/// <summary>
		/// Unpacks stream e, or the file at lid, into a new temp file whose path g() is stored in
		/// k, using IPU when C is set and Icg when T is set. The helper is held in lro or c only
		/// while it runs, which is when vX and vZ can reach it.
		/// </summary>
		private void Decompress()
		{
			IEs tempFile = CreateTempFile("tmp", ".tmp");
			k = tempFile.g();
			n = null;
			IoY input = e;
			if (input == null)
			{
				input = new IoN(lid);
			}
			if (C)
			{
				IPq handler = new IPq(this);
				lro = new IPU(handler, this);
				lro.cB(input);
				lro.p();
				lro.i(k);
				lro.q();
				lro.ct("");
				lro = null;
			}
			else if (T)
			{
				IPg handler = new IPg(this);
				c = new Icg(handler, this);
				c.cB(input);
				c.r();
				c.o(k);
				c.F();
				c.ct("");
				c = null;
			}
			if (n != null)
			{
				throw n;
			}
		}
		/// <summary>
		/// Async twin of Decompress using the helpers' awaitable calls.
		/// </summary>
		private async System.Threading.Tasks.Task DecompressAsync()
		{
			IEs tempFile = CreateTempFile("tmp", ".tmp");
			k = tempFile.g();
			n = null;
			IoY input = e;
			if (input == null)
			{
				input = new IoN(lid);
			}
			if (C)
			{
				IPq handler = new IPq(this);
				lro = new IPU(handler, this);
				await lro.ck(input);
				await lro.w();
				lro.i(k);
				await lro.y();
				lro.ct("");
				lro = null;
			}
			else if (T)
			{
				IPg handler = new IPg(this);
				c = new Icg(handler, this);
				await c.ck(input);
				await c.x();
				c.o(k);
				await c.U();
				c.ct("");
				c = null;
			}
			if (n != null)
			{
				throw n;
			}
		}
		/// <summary>
		/// After the base call, passes vX on to whichever decompression helper is currently
		/// running.
		/// </summary>
		public override async System.Threading.Tasks.Task vX()
		{
			await base.vX();
			if (lro != null) await lro.vX();
			if (c != null) await c.vX();
		}
		/// <summary>
		/// Same as vX for vZ.
		/// </summary>
		public override void vZ() {
			base.vZ();
			if (lro != null)
				lro.vZ();
			if (c != null)
				c.vZ();
		}
		/// <summary>
		/// The reader o is the decompressed temp file k when C or T is set (returning early if G
		/// was set during decompression), the stream e when given, or the file at lid. An empty
		/// stream yields no entries. A header that fails to parse is reported through N with the
		/// current entry count and treated as missing.
		/// </summary>
		private void ReadEntries() {
			Int64 position = 0L;
			String longName = null;
			if (C || T) {
				Decompress();
				if (G) {
					return;
				}
				this.o = new IKI(k, "r");
			}
			else if (e != null) {
				this.o = new IKI(e);
			}
			else {
				this.o = new IKI(lid, "r");
			}
			a = new IEE();
			if (this.o.x() == 0L) {
				position = -1L;
			}
			while (position != -1L) {
				IPj header = null;
				try {
					header = ReadHeader(position);
				}
				catch (IKZ ex) {
					N(ex.g(), ex.b(), a.Count, "");
				}
				// A missing header is retried once at the next block, so a single unreadable or
				// empty block is passed over, while two in a row stop the loop. Example: nothing
				// at 2048 tries 2560.
				if (header == null && (position = this.NextEntryOffset(position, 0L)) != -1L) {
					try {
						header = ReadHeader(position);
					}
					catch (IKZ ex) {
						N(ex.g(), ex.b(), a.Count, "");
					}
				}
				if (header == null) {
					break;
				}
				// A long-name header (type 'L') is not an entry: its name is held and replaces the
				// name of the next real header.
				if (header.e) {
					longName = header.a;
				}
				else {
					if (!IKq.CV(longName)) {
						header.a = longName;
						longName = null;
					}
					a.Add(header);
				}
				// For a long-name header, s is its data length, so the name's data blocks are
				// stepped over.
				position = this.NextEntryOffset(position, header.s);
			}
			// lge is rebuilt so lge[i] always describes a[i], which cR, cI and J rely on. Times go
			// from seconds back to milliseconds.
			lge.Clear();
			for (Int32 index = 0; index < a.Count; index++) {
				IPj entry = (IPj) a[index];
				lge.Add(new IPL());
				((IPL) lge.J(index)).V(IEc.E(entry.P * 1000L));
				((IPL) lge[index]).h(base.A(entry.a));
				((IPL) lge[index]).q(((Icq) this).V(entry.a));
				((IPL) lge[index]).S(entry.s);
				((IPL) lge[index]).z(((IPL) lge[index]).y());
				((IPL) lge[index]).l(0);
				((IPL) lge[index]).iN(entry.o);
				((IPL) lge[index]).im(entry.y);
				((IPL) lge[index]).ii(entry.W);
			}
		}

		private async System.Threading.Tasks.Task ReadEntriesAsync() {
			Int64 position = 0L;
			String longName = null;
			if (C || T) {
				await DecompressAsync();
				if (G) {
					return;
				}
				this.o = new IKI(k, "r");
			}
			else if (e != null) {
				this.o = new IKI(e);
			}
			else {
				this.o = new IKI(lid, "r");
			}
			a = new IEE();
			if (this.o.x() == 0L) {
				position = -1L;
			}
			while (position != -1L) {
				IPj header = null;
				try {
					header = await ReadHeaderAsync(position);
				}
				catch (IKZ ex) {
					N(ex.g(), ex.b(), a.Count, "");
				}
				if (header == null && (position = this.NextEntryOffset(position, 0L)) != -1L) {
					try {
						header = await ReadHeaderAsync(position);
					}
					catch (IKZ ex) {
						N(ex.g(), ex.b(), a.Count, "");
					}
				}
				if (header == null) {
					break;
				}
				if (header.e) {
					longName = header.a;
				}
				else {
					if (!IKq.CV(longName)) {
						header.a = longName;
						longName = null;
					}
					a.Add(header);
				}
				position = this.NextEntryOffset(position, header.s);
			}
			lge.Clear();
			for (Int32 index = 0; index < a.Count; index++) {
				IPj entry = (IPj) a[index];
				lge.Add(new IPL());
				((IPL) lge.J(index)).V(IEc.E(entry.P * 1000L));
				((IPL) lge[index]).h(((Icq) this).A(entry.a));
				((IPL) lge[index]).q(((Icq) this).V(entry.a));
				((IPL) lge[index]).S(entry.s);
				((IPL) lge[index]).z(((IPL) lge[index]).y());
				((IPL) lge[index]).l(0);
				((IPL) lge[index]).iN(entry.o);
				((IPL) lge[index]).im(entry.y);
				((IPL) lge[index]).ii(entry.W);
			}
		}

		/// <summary>
		/// Tests for the 128,0,0,0 prefix that BinaryNumberField writes. The &amp;&amp; chain stops
		/// at the first mismatch, and ReadOctal seeks again on its own.
		/// </summary>
		private Boolean IsBinaryNumber(Int64 position) {
			this.o.V(position);
			if ((this.o.C() == 128 && this.o.C() == 0 && this.o.C() == 0 && this.o.C() == 0))
			{
				return true;
			}
			else return false;
		}

		/// <summary>
		/// Reads 8 bytes big-endian; callers pass the field start plus 4. Example: 00 00 00 02 00
		/// 00 00 00 gives 8589934592.
		/// </summary>
		private Int64 ReadBinaryNumber(Int64 position) {
			this.o.V(position);
			Int64 value = 0L;
			for (Int32 index = 0; index < 8; index++) {
				value <<= 8;
				value |= this.o.C();
			}
			return value;
		}

		private String DecodeName(Byte[] bytes) {
			return IKq.CV(lht) ? IKq.VF(bytes) : IKq.PG(bytes, lht);
		}

		/// <summary>
		/// Returns the name unchanged when V() is empty; otherwise '*' and each of \ / : ? " &lt;
		/// &gt; | are replaced with V(). Since '/' is in the set, folder separators are replaced
		/// too: "a/b:c" with "_" gives "a_b_c".
		/// </summary>
		private String ReplaceInvalidChars(String name) {
			if (IKq.CV(V())) {
				return name;
			}
			else {
				name = name.Replace("*", V());
				String invalid = "\\/:?\"<>|";
				for (Int32 index = 0; index < invalid.Length; index++) {
					name = name.Replace(invalid[index].ToString(), V());
				}
				return name;
			}
		}

		/// <summary>
		/// G is set to position+512, where the entry's data begins, and an empty name (as in a zero
		/// block) returns null. Size and time accept either base-256 or octal, and the checksum is
		/// kept in i as read. For types '2' and '1' the link name is read from 157 up to a NUL and
		/// the mode bytes are not read. For any other type, '5' marks a directory and 'L' a long
		/// name, and fewer than 8 mode bytes at 100 raise IKZ 103.
		/// </summary>
		private IPj ReadHeader(Int64 position) {
			this.o.V(position);
			IPj header = new IPj();
			header.G = position + 512L;
			header.a = ReplaceInvalidChars(ReadCString());
			if (header.a.Equals("")) {
				return null;
			}
			if (this.IsBinaryNumber(position + 124L)) {
				header.s = ReadBinaryNumber(position + 124L + 4L);
			}
			else {
				header.s = ReadOctal(position, 124, 12);
			}
			if (this.IsBinaryNumber(position + 136L)) {
				header.P = ReadBinaryNumber(position + 136L + 4L);
			}
			else {
				header.P = ReadOctal(position, 136, 12);
			}
			header.i = ReadOctal(position, 148, 8);
			this.o.V(position + 156L);
			Byte type = this.o.K();
			if (type == 50) {
				IEX symlink = new IEX();
				while ((type = this.o.K()) > 0) {
					symlink.r(type);
				}
				header.y = this.DecodeName(symlink.N());
			}
			else if (type == 49) {
				IEX hardlink = new IEX();
				while ((type = this.o.K()) > 0) {
					hardlink.r(type);
				}
				header.W = this.DecodeName(hardlink.N());
			}
			else {
				header.I = type == 53;
				header.e = type == 76;
				this.o.V(position + 100L);
				if (this.o.o(header.o, 0, 8) < 8) throw new IKZ(103, "Unable to read Tar headers.");
				if (type == 76) {
					this.o.V(header.G);
					// s-1 drops the NUL that ends the stored long name.
					Byte[] name = new Byte[(Int32) header.s - 1];
					Int32 read = this.o.y(name);
					if (read > 0) {
						header.a = this.DecodeName(name);
					}
				}
			}
			return header;
		}

		/// <summary>
		/// Async twin of ReadHeader; it awaits the reads of the mode bytes and the long name.
		/// </summary>
		private async System.Threading.Tasks.Task<IPj> ReadHeaderAsync(Int64 position) {
			this.o.V(position);
			IPj header = new IPj();
			header.G = position + 512L;
			header.a = ReplaceInvalidChars(ReadCString());
			if (header.a.Equals("")) {
				return null;
			}
			if (this.IsBinaryNumber(position + 124L)) {
				header.s = ReadBinaryNumber(position + 124L + 4L);
			}
			else {
				header.s = ReadOctal(position, 124, 12);
			}
			if (this.IsBinaryNumber(position + 136L)) {
				header.P = ReadBinaryNumber(position + 136L + 4L);
			}
			else {
				header.P = ReadOctal(position, 136, 12);
			}
			header.i = ReadOctal(position, 148, 8);
			this.o.V(position + 156L);
			Byte type = this.o.K();
			if (type == 50) {
				IEX symlink = new IEX();
				while ((type = this.o.K() ) > 0) {
					symlink.r(type);
				}
				header.y = this.DecodeName(symlink.N());
			}
			else if (type == 49) {
				IEX hardlink = new IEX();
				while ((type = this.o.K()) > 0) {
					hardlink.r(type);
				}
				header.W = this.DecodeName(hardlink.N());
			}
			else {
				header.I = type == 53;
				header.e = type == 76;
				this.o.V(position + 100L);
				Int32 modeRead = await this.o.V(header.o, 0, 8);
				if (modeRead < 8) throw new IKZ(103, "Unable to read Tar headers.");
				if (type == 76) {
					this.o.V(header.G);
					Byte[] name = new Byte[(Int32) header.s - 1];
					Int32 read = await this.o.g(name);
					if (read > 0) {
						header.a = this.DecodeName(name);
					}
				}
			}
			return header;
		}

		/// <summary>
		/// Refused while busy, when neither e nor lid is given, or when the file at lid does not
		/// exist. Any open reader is closed, lhs is set to 1, entries are read and the reader is
		/// closed again. An IOException empties lge, calls K and goes to p.
		/// </summary>
		public override async System.Threading.Tasks.Task vG()
		{
			G = false;
			if (this.o()) {
				((Icq) this).F(125, "Component is busy.");
			}
			if (e == null && lid.Equals("")) {
				((Icq) this).F(119, "A valid archive filename must be specified.");
			}
			if (e == null && !new IEs(lid).b()) {
				((Icq) this).F(119, "Archive does not exist. Please specify a valid archive filename.");
			}
			try {
				if (this.o != null) {
					i();
				}
				lhs = 1;
				G = false;
				await ReadEntriesAsync();
				i();
			}
			catch (IOException ex) {
				lge.Clear();
				this.K();
				p(ex);
			}
		}

		/// <summary>
		/// Synchronous twin of vG using ReadEntries.
		/// </summary>
		public override void vH() {
			G = false;
			if (this.o()) {
				((Icq) this).F(125, "Component is busy.");
			}
			if (e == null && lid.Equals("")) {
				((Icq) this).F(119, "A valid archive filename must be specified.");
			}
			if (e == null && !new IEs(lid).b()) {
				((Icq) this).F(119, "Archive does not exist. Please specify a valid archive filename.");
			}
			try {
				if (this.o != null) {
					i();
				}
				lhs = 1;
				G = false;
				ReadEntries();
				i();
			}
			catch (IOException ex) {
				lge.Clear();
				this.K();
				p(ex);
			}
		}

		/// <summary>
		/// For each tar setting, setting.F() true means a query that returns the current value as
		/// text; otherwise the value is applied and "" is returned. Unknown names go to base.L.
		/// UseBzip2Compression and BlockSize go through x and r, so changing them is refused while
		/// busy.
		/// </summary>
		protected internal override async System.Threading.Tasks.Task<String> L(IKL setting)
		{
			if (setting.y("setfilepermissions"))
			{
				if (setting.F())
				{
					return m().ToString();
				}
				l(setting.x());
				return "";
			}
			else if (setting.y("writetoprogressevent"))
			{
				if (setting.F())
				{
					return ((Icq)this).m().ToString();
				}
				b(setting.x());
				return "";
			}
			else if (setting.y("extranullbytes"))
			{
				if (setting.F())
				{
					return lrl.ToString();
				}
				lrl = setting.C();
				return "";
			}
			else if (setting.y("UseBzip2Compression"))
			{
				if (setting.F())
				{
					return A().ToString();
				}
				x(setting.x());
				return "";
			}
			else if (setting.y("BlockSize"))
			{
				if (setting.F())
				{
					return l().ToString();
				}
				r(setting.C());
				return "";
			}
			else if (setting.y("TempPath"))
			{
				if (setting.F())
				{
					return q();
				}
				em(setting.r());
				return "";
			}
			else if (setting.y("SymlinkAction"))
			{
				if (setting.F())
				{
					return z().ToString();
				}
				ex(setting.C());
				return "";
			}
			else if (setting.y("CompressionLevel"))
			{
				if (setting.F())
				{
					return ((Icq)this).l().ToString();
				}
				((Icq)this).U(setting.C());
				return "";
			}
			else if (setting.y("InvalidCharReplacement"))
			{
				if (setting.F())
				{
					return V();
				}
				V(setting.r());
				return "";
			}
			else
			{
				return await base.L(setting);
			}
		}

		/// <summary>
		/// Always raises IKZ 131.
		/// </summary>
		private void ApplyPermissions(Int32 index) {
			throw new IKZ(131, "Tar permissions are not supported in .NET.");
		}

		/// <summary>
		/// A directory is created under lgd and must exist afterwards, otherwise error 113 is
		/// reported. A symlink is reported through b with 134, passing whether lrm is 0. A hard
		/// link is reported through N with 135. A plain file is exposed as an IKF view of o from G
		/// for s bytes and passed on with its time in milliseconds.
		/// </summary>
		protected internal override void cR(Int32 index)
		{
			IPj header = (IPj)a[index];
			if (header.I)
			{
				String path = lgd + ((IPL)lge[index]).p();
				IEs directory = new IEs(path);
				directory.eF();
				if (!directory.eS()) ((Icq)this).F(113, "Failed to create necessary directories.");
			}
			else if (header.y.Length > 0)
			{
				this.b("The current file is a symlink, and extracting symlinked files is not supported on the current platform.", 134, index, header.a, lrm == 0);
			}
			else if (header.W.Length > 0)
			{
				N("The current file is a hardlink, and extracting hardlinked files is not supported on the current platform.", 135, index, header.a);
			}
			else
			{
				IoY input = new IKF(this.o, header.G, header.s);
				this.o(((IPL)lge[index]).p(), ((IPL)lge[index]).r(), input, header.P * 1000L, index, null);
			}

			if (d) ApplyPermissions(index);
		}

		/// <summary>
		/// Async twin of cR; the file branch awaits V with the same arguments.
		/// </summary>
		protected internal override async System.Threading.Tasks.Task cI(Int32 index)
		{
			IPj header = (IPj)a[index];
			if (header.I)
			{
				String path = lgd + ((IPL)lge[index]).p();
				IEs directory = new IEs(path);
				directory.eF();
				if (!directory.eS()) ((Icq)this).F(113, "Failed to create necessary directories.");
			}
			else if (header.y.Length > 0)
			{
				this.b("The current file is a symlink, and extracting symlinked files is not supported on the current platform.", 134, index, header.a, lrm == 0);
			}
			else if (header.W.Length > 0)
			{
				N("The current file is a hardlink, and extracting hardlinked files is not supported on the current platform.", 135, index, header.a);
			}
			else
			{
				IoY input = new IKF(this.o, header.G, header.s);
				await V(((IPL)lge[index]).p(), ((IPL)lge[index]).r(), input, header.P * 1000L, index, (IoY)null);
			}

			if (d) ApplyPermissions(index);
		}

		/// <summary>
		/// Closes any open reader and drops a, so cR and cI have no headers until ReadEntries
		/// rebuilds them.
		/// </summary>
		protected internal override void vQ()
		{
			if (this.o != null) i();
			a = null;
		}

		/// <summary>
		/// D is the TempPath value CreateTempFile uses.
		/// </summary>
		public String q() {
			return this.D;
		}

		public void em(String value) {
			this.D = value;
		}

		/// <summary>
		/// lrm feeds the last argument of the symlink report in cR and cI.
		/// </summary>
		public void ex(Int32 value) {
			lrm = value;
		}

		public Int32 z() {
			return lrm;
		}
	}
}
