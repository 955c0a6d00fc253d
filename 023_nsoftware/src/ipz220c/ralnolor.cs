/*
 * Writes archives in a block format with a fixed-size start header and a header at the end. DpH
 * builds the header byte by byte in a memory buffer. Entry data and packed streams go straight to
 * a file or stream output. Dpw builds a new archive entry by entry. DpX rewrites an existing
 * archive: it copies untouched folders as raw bytes, re-encodes changed folders, then adds the
 * remaining entries. DpJ links this work to the owning component for flags, passwords, progress
 * and abort, and Dpi caches key bytes per password; the order is placeholder, then entries, then
 * header, then close.
 */
using System;
using nsoftware.RalnoLor;
using ipz220c;
using System.Collections;

namespace ipz220c
{
	/// <summary>
	/// Builds a new archive through one DpH writer. V() writes the placeholder start, and each
	/// i(...) call adds one entry and encodes its data at once if it has any. Q() writes the
	/// closing header, and i() closes the output.
	/// </summary>
	internal sealed class Dpw {
		private DNO callback = null;
		private DpH writer = null;
		private string tempPath = "";

		public Dpw(DGS output, DNO listener, string path) {
			callback = listener;
			writer = new DpH(output, listener, path);
		}

		public Dpw(DGm output, DNO listener, string path) {
			callback = listener;
			writer = new DpH(output, listener, path);
		}

		public Dpw(DNO listener, string path) {
			callback = listener;
			writer = new DpH(listener, path);
		}

		public void i() {
			writer.L();
		}

		/// <summary>
		/// The listener supplies the header settings: MU() for compression, ME() for encryption and
		/// MY(-1) for the password. With DpJ, index -1 is out of range, so the component-wide
		/// password from owner.Q() is used.
		/// </summary>
		public void Q(){
			writer.t(callback.MU(), callback.ME(), callback.MY(-1));
		}

		/// <summary>
		/// Clearing the collections keeps entries from an earlier run out of the new header. This
		/// must run before any entry is added, because Q() writes the first 32 bytes.
		/// </summary>
		public void V() {
			writer.r();
			writer.Q();
		}

		public DNS i(DNO listener, bool isDirectory, int index, string name, int attributes, DGm source, long size, long time) {
			return i(writer, this.tempPath, listener, isDirectory, index, name, attributes, source, size, time);
		}

		/// <summary>
		/// Static so DpX can add entries through its own writer. Builds the entry record and hands
		/// it to writer.t, which appends it and, when entry.f() is true, encodes its data into a
		/// new folder before returning.
		/// </summary>
		public static DNS i(DpH writer, string path, DNO listener, bool isDirectory, int index, string name, int attributes, DGm source, long size, long time) {
			DNS entry = new DNS();
			entry.k = index;
			// For directories, a name ending in a slash or backslash is passed to ZG.H with bounds
			// 0 and length minus one.
			if (isDirectory) {
				if (name.EndsWith("\\", System.StringComparison.Ordinal) || name.EndsWith("/", System.StringComparison.Ordinal)) {
					name = ZG.H(name, 0, name.Length - 1);
				}
			}
			entry.T = name;
			entry.ekp = attributes;
			// Attributes are marked defined for every entry added here, so WriteHeader writes an
			// attribute value for each of them.
			entry.eko = true;
			// A nonnegative size is kept as given; with a negative size and no source, the size
			// becomes 0.
			if (size >= 0) {
				entry.a = size;
			}
			else if (source != null) {
				entry.a = source.Yp();
				if (entry.a > 0) {
					entry.a = size;
				}
			}
			else {
				entry.a = 0;
			}
			// A zero time stays 0, and WriteTimes later treats it as undefined; any other value
			// goes through DGD.MZ.
			entry.B = time == 0 ? 0 : DGD.MZ(time);
			entry.ekq = source;
			// A size that is still negative while a source is present becomes long.MaxValue.
			if (entry.a < 0 && entry.ekq != null) {
				entry.a = long.MaxValue;
			}
			entry.Q = isDirectory;
			writer.t(entry);
			return entry;
		}

	};

	/// <summary>
	/// Writes the archive bytes. Packed data goes straight to the stream or file output, while the
	/// header is built in headerBuffer. The lists a, eji and ejj collect the entries, folders and
	/// pack sizes that t(bool, bool, string) serializes at the end. Q() reserves 32 bytes at the
	/// start, and the start header at offset 8 is filled in once the header's offset, size and
	/// checksum are known.
	/// </summary>
	internal sealed class DpH {
		private byte majorVersion = 0;
		private byte minorVersion = 3;
		private byte[] signature = { 0x37, 0x7A, 0xBC, 0xAF, 0x27, 0x1C };

		/// <summary>
		/// Start header values set by t(bool, bool, string): bytes of packed data before the
		/// header, the header length and its checksum.
		/// </summary>
		private long nextHeaderOffset = 0;
		private long nextHeaderSize = 0;
		private int nextHeaderCrc = 0;

		private DGS fileOutput = null;
		private DGm streamOutput = null;
		/// <summary>
		/// Selects between streamOutput and fileOutput for every write, seek and close.
		/// </summary>
		private bool useStream = false;

		private DGC headerBuffer = null;
		private DNO callback = null;

		private string tempPath = null;
	
		/// <summary>
		/// Entries in the order added; the folder lists in eiz hold positions in this list.
		/// </summary>
		internal Dpp a = new Dpp();
		internal Dpk eji = new Dpk();
		internal DpN ejj = new DpN();

		public DpH(DGS output, DNO listener, string path) {
			fileOutput = output;
			useStream = false;
			this.callback = listener;
			this.tempPath = path;
		}

		public DpH(DGm output, DNO listener, string path) {
			this.streamOutput = output;
			this.useStream = true;
			this.callback = listener;
			this.tempPath = path;
		}

		/// <summary>
		/// Stream mode with no stream: writes go nowhere, but the listener is still notified.
		/// </summary>
		public DpH (DNO listener, string path) {
			this.streamOutput = null;
			this.useStream = true;
			this.callback = listener;
			this.tempPath = path;
		}
		public bool t() {
			return this.useStream;
		}

		/// <summary>
		/// The header is packed only when encryption is asked for, or when compression is asked for
		/// and there is more than one entry. Packing writes the encoded header after the data, then
		/// a short header that describes only that stream, and moves nextHeaderOffset past it. For
		/// example, 1000 data bytes plus a 200-byte packed header give an offset of 1200.
		/// </summary>
		public void t(bool compressHeader, bool encryptHeader, string password) {
			DGC buffer = new DGC();
			this.SetHeaderBuffer(buffer);
			bool packHeader = false;
			if (compressHeader && this.a.k() > 1) {
				packHeader = true;
			}
			if (encryptHeader) {
				packHeader = true;
			}
			this.nextHeaderOffset = this.WriteHeader(this.a, this.eji, this.ejj);
			this.nextHeaderSize = 0;
			this.nextHeaderCrc = 0;
			if (packHeader) {
				// The raw header is taken out and the buffer cleared, because EncodeHeader writes
				// the packed bytes into the same buffer.
				byte[] rawHeader = this.headerBuffer.P();
				this.headerBuffer.o();
				DpN packSizes = new DpN();
				Dpk folders = new Dpk();
				Dpu coders = new Dpu();
				if (compressHeader | encryptHeader) {
					coders.x(new DNb());
					if (encryptHeader) {
						// With a null or empty password, an encryption request still packs the
						// header, with DNb as the only coder.
						if (password != null && password.Length > 0) {
							DNw aes = new DNw(true);
							aes.k(password);
							try {
								aes.t();
							} catch (System.Security.Cryptography.CryptographicException ex) { 
								throw new Zy(ex); 
							}
							coders.x(aes);
						}
					}
					
				}
				this.EncodeHeader(rawHeader, packSizes, folders, coders);
				if (folders.k() == 0) { 
					throw new Zy("encode header error");
				}

				byte[] packed = this.headerBuffer.P();
				// The packed header goes to the output right after the entry data; the buffer is
				// then reused for the short header.
				this.L(packed, 0, packed.Length, true);
				this.headerBuffer.o();
				this.WriteByte(0x17);
				this.WritePackInfo(this.nextHeaderOffset, packSizes);
				this.WriteUnpackInfo(folders);
				this.WriteByte(0);
				for (int i = 0; i < packSizes.k(); i++) {
					this.nextHeaderOffset += packSizes.k(i).J;
				}
			}
			// Whatever headerBuffer holds now, full header or short header, is written out; its
			// length and checksum go into the start header.
			byte[] header = this.headerBuffer.P();
			this.L(header, 0, header.Length, true);
			this.nextHeaderSize = header.Length;
			this.nextHeaderCrc = ComputeCrc(header, 0, header.Length);

			this.WriteStartHeader(this.nextHeaderOffset, this.nextHeaderSize, this.nextHeaderCrc);

		}

		/// <summary>
		/// Runs one encode pass in a fixed order: L(path), aP(), Q(folder, input, output), then
		/// i(). Entry data and the packed header both use it.
		/// </summary>
		public static void t(DpC folder, DbO input, string path, Dbk output) {
			DNe encoder = new DNe();
			encoder.L(path);
			encoder.aP();
			encoder.Q(folder, input, output);
			encoder.i();
		}

		/// <summary>
		/// Encodes the folder into a DbD around the current output and flushes it. It then records
		/// the folder in eji and its pack sizes in ejj so WriteHeader can describe them, and
		/// returns output.Mc(), which t(DNS) stores in entry.o.
		/// </summary>
		public long Q(DpC folder, DbO input, string path, DNO listener) {
			DbD output = null;
			if (this.t()) {
				output = new DbD(this.streamOutput, listener);
			} else {
				output = new DbD(fileOutput, listener);
			}
			t(folder, input, path, output);
			output.Flush();

			eji.x(folder);
			ejj.L(folder.e);

			return output.Mc();
		}

		/// <summary>
		/// The entry's position is read before it is added, so the folder's single eiz element
		/// points at it. Each entry with data gets a folder of its own, while entries without data
		/// are only listed. The input is closed even if encoding throws.
		/// </summary>
		public void t (DNS entry) {
			
			int index = this.a.k();
			this.a.x (entry);
			if (entry.f()) {
				DpC folder = new DpC();
				folder.eiz.x(index);

				DpZ.V(entry, this.callback, folder);
				DbV input = new DbV(folder, this.a, callback);
				try {
					entry.o = this.Q(folder, input, this.tempPath, callback);
				}
				finally {
					input.Close();
				}
			}
		}

		/// <summary>
		/// Signature, the two version bytes and 24 zero bytes, 32 in all. Bytes 8 to 31 stay zero
		/// until WriteStartHeader or DpX.Finish fills them.
		/// </summary>
		public void Q() { 
			byte[] version = { 0, 3 };
			byte[] startHeader = new byte[24];
			this.L(this.signature, 0, this.signature.Length, true);
			this.L(version, 0, version.Length, true);
			this.L(startHeader, 0, 24, true);
		}

		/// <summary>
		/// Flushes or closes the active output; in stream mode with no stream it does nothing.
		/// IOExceptions are rethrown as Zy.
		/// </summary>
		public void L() { 
			if (this.useStream) {
				if (this.streamOutput != null) {
					try { 
						this.streamOutput.Yb();
					} catch (System.IO.IOException ex) {
						throw new Zy(ex);
					}
				}
			} else {
				try {
					this.fileOutput.x();
				} catch (System.IO.IOException ex) {
					throw new Zy(ex);
				}
			}
		}

		public void r() {
			this.a.H();
			this.eji.H();
			this.ejj.H();
		}

		/// <summary>
		/// notify is false for the rewritten start header and for copied packed streams, so those
		/// bytes skip the listener's progress and abort check.
		/// </summary>
		public void L(byte[] buffer, int offset, int count, bool notify) {
			try { 
				if (this.useStream) {
					if (this.streamOutput != null) {
						this.streamOutput.Iq(buffer, offset, count);
					}
				} else {
					this.fileOutput.o(buffer, offset, count);
				}
				if (notify && this.callback != null) {
					this.callback.IS(buffer, offset, count);
				}
			} catch (System.IO.IOException ex) {
				throw new Zy(ex);
			}
		}

		/// <summary>
		/// DpX.Finish uses this when the start header could not be rewritten in place. It is valid
		/// only after t(bool, bool, string), and it clears headerBuffer.
		/// </summary>
		public byte[] H() {
			return this.BuildStartHeader(this.nextHeaderOffset, this.nextHeaderSize, this.nextHeaderCrc);
		}
		
		/// <summary>
		/// The packed bytes go into headerBuffer, not the output; the caller writes them out. The
		/// folder carries the checksum of the raw header and the single substream index 0.
		/// </summary>
		private void EncodeHeader(byte[] rawHeader, DpN packSizes, Dpk folders, Dpu coders) {
			DNA input = new DNA("");
			input.Write(rawHeader, 0, rawHeader.Length);

			DNA output = new DNA("");
			DpC folder = new DpC();
			folder.O.L (coders);
			try {
				t(folder, input, "", output);
			}
			finally {
				input.Close();
			}

			byte[] packed = output.i();
			this.WriteBytes(packed, 0, packed.Length);
			folder.eja = true;
			folder.L = ComputeCrc(rawHeader, 0, rawHeader.Length);
			folders.x(folder);
			folder.eiz.x(0);
			packSizes.L(folder.e);
		}

		private void SetHeaderBuffer (DGC buffer) {
			this.headerBuffer = buffer;
		}

		/// <summary>
		/// Returns 24 bytes: the checksum of the 20 field bytes first, then offset (8 bytes), size
		/// (8) and header checksum (4), all low byte first. If appending fails, it returns 24 zero
		/// bytes.
		/// </summary>
		private byte[] BuildStartHeader (long offset, long size, int crc) {
			this.headerBuffer.o();
			this.WriteUInt64(offset);
			this.WriteUInt64(size);
			this.WriteUInt32(crc);
			byte[] fields = this.headerBuffer.P();
			this.headerBuffer.o();
			int fieldsCrc = ComputeCrc(fields, 0, fields.Length);
			this.WriteUInt32(fieldsCrc);
			byte[] result;
			try {
				this.headerBuffer.YD(fields);
			}
			catch (System.IO.IOException) {
				return new byte[24];	
			}
			result = this.headerBuffer.P();
			this.headerBuffer.o();
			return result;
		}

		/// <summary>
		/// On a non-seekable stream, or if seeking to offset 8 fails, it returns silently and the
		/// zero placeholder stays. After a successful write, the output position is at byte 32, not
		/// at the end.
		/// </summary>
		private void WriteStartHeader (long offset, long size, int crc) {
			if (this.useStream) {
				if (this.streamOutput != null) {
					if (!this.streamOutput.I.CanSeek) {
						return;
					}
				}
			}
			byte[] startHeader;
			try {
				if (this.useStream) {
					if (this.streamOutput != null) {
						this.streamOutput.I.Seek(8, System.IO.SeekOrigin.Begin);
					}
				}
				else {
					this.fileOutput.Q(8);
				}
			}
			catch (System.Exception) {
				return;
			}

			startHeader = this.BuildStartHeader(offset, size, crc);
			this.L(startHeader, 0, startHeader.Length, false);
		}

		/// <summary>
		/// Returns CZ.o() over the range as a signed int; WriteUInt32 writes only the low four
		/// bytes, so the sign has no effect.
		/// </summary>
		private static int ComputeCrc (byte[] buffer, int offset, int count) {
			CZ crc = new CZ();
			crc.V(buffer, (uint)offset, (uint)count);
			return (int)crc.o();
		}

		/// <summary>
		/// Writes nothing and returns 0 when there are no entries. Otherwise it returns the sum of
		/// all pack sizes, the data bytes after the 32-byte start, which the caller uses as the
		/// header offset.
		/// </summary>
		private long WriteHeader (Dpp entries, Dpk folders, DpN packSizes) {
			if (entries.k() == 0) {
				return 0;
			}
			long total = 0;
			for (int i = 0; i < packSizes.k(); i++) {
				total += packSizes.k(i).J;
			}
			long packedSize = total;
			this.WriteByte(0x01);
			if (folders.k() > 0) {
				this.WriteByte(0x04);
				this.WritePackInfo(0, packSizes);
				this.WriteUnpackInfo(folders);
				DpV sizes = new DpV();
				DpD digestDefined = new DpD();
				DkZ digests = new DkZ();
				// Only entries with data add digest slots, in entry order. WriteSubStreamsInfo
				// reads these slots in folder order, so the two orders must match.
				for (int i = 0; i < entries.k(); i++) {
					DNS entry = entries.i(i);
					if (!entry.f()) {
						continue;
					}
					sizes.x(entry.a);
					digestDefined.x(entry.h);
					digests.x(entry.l);
				}
				this.WriteSubStreamsInfo(entries, folders, digestDefined, digests);
				this.WriteByte(0);
			}
			if (entries.k() == 0) {
				this.WriteByte(0);
				return packedSize;
			}
			this.WriteByte(0x05);
			this.WriteNumber(entries.k());
			// Only when at least one entry has no data are the marker-14 vector and, if some of
			// those are not directories, the marker-15 vector written.
			DpD emptyStreams = new DpD();
			int emptyCount = 0;

			for (int i = 0; i < entries.k(); i++) {
				DNS entry = entries.i(i);
				if (entry.f()) {
					emptyStreams.x(false);
				}
				else {
					emptyStreams.x(true);
					emptyCount++;
				}
			}
			if (emptyCount > 0) {
				this.WriteByte(14);
				this.WriteNumber(this.GetBitVectorSize(emptyStreams));
				this.WriteBitVector(emptyStreams);
				DpD emptyFiles = new DpD();
				int emptyFileCount = 0;
				for (int i = 0; i < entries.k(); i++) {
					DNS entry = entries.i(i);
					if (!entry.f()) {
						emptyFiles.x(!entry.Q);
						if (!entry.Q) {
							emptyFileCount++;
						}
					}
				}
				if (emptyFileCount > 0) {
					this.WriteByte(15);
					this.WriteNumber(this.GetBitVectorSize(emptyFiles));
					this.WriteBitVector(emptyFiles);
				}
			}
			// Each name is UTF-16 plus a NUL, so it takes (length + 1) * 2 bytes, and one more
			// byte covers the 0 written after the size. Names "a" and "bc" give 4 + 6 + 1 = 11.
			long namesSize = 0;
			for (int i = 0; i < entries.k(); i++) {
				DNS entry = entries.i(i);
				string entryName = entry.T;
				namesSize += (entryName.Length + 1) * 2;
			}
			if (namesSize > 0) {
				namesSize++;
				this.WriteByte(17);
				this.WriteNumber(namesSize);
				this.WriteByte(0);
				for (int i = 0; i < entries.k(); i++) {
					string name = entries.i(i).T + "\0";
					byte[] nameBytes = null;
					nameBytes = System.Text.Encoding.Unicode.GetBytes(name);
					if (nameBytes != null) {
						this.WriteBytes(nameBytes, 0, nameBytes.Length);
					}
				}
			}
			DpV times = new DpV();
			for (int i = 0; i < entries.k(); i++) {
				DNS entry = entries.i(i);
				if (entry.B != 0) {
					times.x(DNS.r(entry.B));
				}
				else {
					times.x(0L);
				}
			}
			this.WriteTimes(times, 0x14);
			DpD attributesDefined = new DpD();
			int attributesCount = 0;
			for (int i = 0; i < entries.k(); i++) {
				bool defined = entries.i(i).eko;
				attributesDefined.x(defined);
				if (defined) attributesCount++;
			}
			if (attributesCount > 0) {
				this.WritePropertyHeader(attributesDefined, attributesCount, 0x15, 4);
				for (int i = 0; i < entries.k(); i++) {
					DNS entry = entries.i(i);
					if (entry.eko) this.WriteUInt32(entry.ekp);
				}
			}

			// The first zero ends the property list and the second ends the header.
			this.WriteByte(0);
			this.WriteByte(0);
			return packedSize;
		}

		/// <summary>
		/// The marker 0x0D and the per-folder counts appear only when some folder does not hold
		/// exactly one entry. Sizes go under a single 0x09 marker, for every entry of a folder
		/// except the last. Digests are listed for every entry except one that is alone in a folder
		/// whose own checksum is defined.
		/// </summary>
		private void WriteSubStreamsInfo(Dpp entries, Dpk folders, DpD digestDefined, DkZ digests) {
			this.WriteByte(0x08);
			for (int i = 0; i < folders.k(); i++) {
				DpC folder = folders.P(i);
				if (folder.eiz.k() != 1) {
					this.WriteByte(0x0D);
					for (int j = 0; j < folders.k(); j++) {
						folder = folders.P(j);
						this.WriteNumber(folder.eiz.k());
					} 
					break;
				}
			}
			bool first = true;
			for (int i = 0; i < folders.k(); i++) {
				DpC folder = folders.P(i);
				for (int j = 0; j < folder.eiz.k(); j++) {
					if (j == folder.eiz.k() - 1)
						continue;
					DNS entry = entries.i(folder.eiz.t(j));
					if (first) {
						this.WriteByte(0x09); 
						first = false;
					}
					this.WriteNumber(entry.a);
				}
			}
			DpD definedList = new DpD();
			DkZ digestList = new DkZ();
			int index = 0;
			for (int i = 0; i < folders.k(); i++) {
				DpC folder = folders.P(i);
				int count = folder.eiz.k();
				// Such a folder's entry still takes up one slot, so index must advance.
				if (count == 1 && folder.eja) index++;
				else {
					for (int j = 0; j < count; j++, index++) {
						definedList.x(digestDefined.i(index));
						digestList.x(digests.t(index));
					}
				}
			}
			this.WriteDigests(definedList, digestList);
			this.WriteByte(0);
		}

		/// <summary>
		/// Writes nothing when there are no folders. Unpack sizes are written from the last element
		/// of folder.o to the first, and CopyExistingFolders fills folder.o in reverse to match.
		/// </summary>
		private void WriteUnpackInfo (Dpk folders) {
			if (folders.k() == 0) 
				return;
			this.WriteByte(0x07);
			this.WriteByte(0x0B);
			this.WriteNumber(folders.k());
			this.WriteByte(0);
			for (int i = 0; i < folders.k(); i++) {
				this.WriteFolder(folders.P(i));
			}

			this.WriteByte(0x0C);
			for (int i = 0; i < folders.k(); i++) {
				DpC folder = folders.P(i);

				for(int j = folder.o.k() - 1; j >= 0; j--) {
					long size = folder.o.t(j);
					this.WriteNumber(size);
				}
			}
			DpD crcDefined = new DpD();
			DkZ crcs = new DkZ();
			
			for (int i = 0; i < folders.k(); i++) {
				DpC folder = folders.P (i);
				crcDefined.x(folder.eja);
				crcs.x(folder.L);
			}

			this.WriteDigests(crcDefined, crcs);
			this.WriteByte(0);
		}

		/// <summary>
		/// Writes nothing when no digest is defined. Otherwise 0x01 means all are defined; if not,
		/// 0x00 and a bit vector follow. Only defined values are written, four bytes each, so both
		/// lists must be the same length.
		/// </summary>
		private void WriteDigests (DpD defined, DkZ digests) {
			int count = 0;
			for (int i = 0; i < defined.k(); i++)
				if (defined.i(i))
					count++;
			if (count == 0)
				return;
			this.WriteByte(0x0A);
			if (count == defined.k())
				this.WriteByte(0x01);
			else {
				this.WriteByte(0x00);
				this.WriteBitVector(defined);
			}
			for (int i = 0; i < digests.k(); i++) {
				if (defined.i(i))
					this.WriteUInt32(digests.t(i));
			}
		}

		/// <summary>
		/// Bytes needed for one bit per element: 9 elements need 2.
		/// </summary>
		private int GetBitVectorSize(DpD bits) {
			return (bits.k() + 7) / 8;
		}

		/// <summary>
		/// Low byte first; WriteByte keeps only the low 8 bits.
		/// </summary>
		private void WriteUInt32 (int value) {
			for (int i = 0; i < 4; i++) {
				this.WriteByte(value);
				value >>= 8;
			}
		}

		private void WriteUInt64(long value) {
			for (int i = 0; i < 8; i++) {
				this.WriteByte((int)(0xFF & value));
				value >>= 8;
			}
		}
		/// <summary>
		/// Skipped when every time is 0; otherwise eight bytes are written per defined time.
		/// </summary>
		private void WriteTimes(DpV times, int propertyId) {
			int count = 0;
			DpD defined = new DpD();
			for (int i = 0; i < times.k(); i++) {
				if (times.t(i) != 0) {
					count++;
					defined.x(true);
				}
				else defined.x(false);
			}
			if (count == 0)
				return;
			this.WritePropertyHeader(defined, count, propertyId, 8);
			for (int i = 0; i < defined.k(); i++) {
				if (defined.i(i))
					this.WriteUInt64(times.t(i));
			}
		}

		/// <summary>
		/// dataSize counts the items, the optional bit vector and two more bytes, the all-defined
		/// flag and the trailing 0. Three defined 4-byte attributes give 3*4 + 0 + 2 = 14.
		/// </summary>
		private void WritePropertyHeader (DpD defined, int definedCount, int propertyId, int itemSize) {
			int vectorSize = definedCount == defined.k() ? 0 : this.GetBitVectorSize(defined);
			long dataSize = (long)definedCount * itemSize + vectorSize + 2;
			this.ReserveSpace(3 + vectorSize + GetNumberSize(dataSize), itemSize);
			this.WriteByte(propertyId);
			this.WriteNumber(dataSize);
			if (definedCount == defined.k()) this.WriteByte(1);
			else {
				this.WriteByte(0);
				this.WriteBitVector(defined);
			}
			this.WriteByte(0);
		}

		/// <summary>
		/// Smallest n from 1 to 9 with value below 2^(7n); for example, 200 gives 2.
		/// </summary>
		private static int GetNumberSize (long value) {
			int size = 1;
			for (; size < 9; size++) if (value < 1L << size * 7) break;
			return size;
		}

		private void ReserveSpace (int size, int alignment) {

		}

		/// <summary>
		/// Most significant bit first, with a partial last byte padded with zeros: true, false,
		/// true gives 0xA0.
		/// </summary>
		private void WriteBitVector (DpD bits) {
			int current = 0;
			int mask = 0x80;
			for (int i = 0; i < bits.k(); i++) {
				if (bits.i(i)) current |= mask;
				
				mask >>= 1;
				if (mask == 0) {
					this.WriteByte(current);
					mask = 0x80;
					current = 0;
				}
			}
			if (mask != 0x80)
				this.WriteByte(current);
		}

		/// <summary>
		/// When folder.V is empty, infos are built from the coders in folder.O, each with its
		/// properties from MX(). Infos are written from last to first.
		/// </summary>
		private void WriteFolder (DpC folder) {
			if (folder.V.k() == 0) {
				for (int i = 0; i < folder.O.k(); i++) {
					DNp coder = folder.O.Q(i);
					DNk info = coder.V();
					info.ejr = folder.O.Q(i).MX();
					folder.V.x(info);
				}
			}
			this.WriteNumber(folder.V.k());
			for (int i = folder.V.k() - 1; i >= 0; i--) {
				DNk info = folder.V.Mv (i);
				byte[] properties = info.ejr;
				long propertiesSize = properties.Length;
				long methodId = info.Q;
				// idSize is the number of bytes needed for methodId, from 1 to 8, stored high byte
				// first: 0x030101 gives 03 01 01.
				int idSize = 1;
				for (; idSize < 8; idSize++) {
					if ((methodId >> (8 * idSize)) == 0) {
						break;
					}
				}
				byte[] idBytes = new byte[15];
				for (int j = idSize - 1; j >= 0; j--, methodId >>= 8) {
					idBytes[j] = (byte)(methodId & 0xFF);
				}
				// The flag byte holds the id size in the low nibble, 0x10 when info.L() is false
				// (info.g and info.r then follow) and 0x20 when properties follow.
				byte flags = (byte)(idSize & 0xF);
				bool complex = !info.L();
				flags |= (byte)(complex ? 0x10 : 0x00); 
				flags |= (byte)(propertiesSize != 0 ? 0x20 : 0x00);
				this.WriteByte(flags);
				this.WriteBytes(idBytes, 0, idSize);
				if (complex) {
					this.WriteNumber(info.g);
					this.WriteNumber(info.r);
				}
				if (propertiesSize == 0) {
					continue;
				}
				this.WriteNumber(propertiesSize);
				this.WriteBytes(properties, 0, (int)propertiesSize);
			}
			for (int i = 0; i < folder.E.k(); i++) {
				Dpr pair = folder.E.i(i);
				this.WriteNumber (pair.V);
				this.WriteNumber (pair.D);
			}
			// The ejb list is written only when it has more than one element.
			if (folder.ejb.k() > 1) {
				for (int i = 0; i < folder.ejb.k(); i++) {
					this.WriteNumber(folder.ejb.t(i));
				}
			}
		}

		/// <summary>
		/// Nothing is written when packSizes.n() is true. offset is where the first pack stream
		/// starts.
		/// </summary>
		private void WritePackInfo (long offset, DpN packSizes) {
			if (packSizes.n()) {
				return;
			}
			this.WriteByte(0x06);
			this.WriteNumber(offset);
			this.WriteNumber(packSizes.k());
			this.WriteByte(0x09);
			for (int i = 0; i < packSizes.k(); i++) {
				this.WriteNumber(packSizes.k(i).J);
			}
			this.WriteByte(0x00);
		}

		/// <summary>
		/// Writes a variable-length number. The first byte has one leading 1 bit per extra byte,
		/// with the value's high bits in the rest, and the extra bytes follow low byte first. 5
		/// gives 05, 300 gives 81 2C, and 2^56 or more gives FF plus 8 bytes.
		/// </summary>
		private void WriteNumber (long value) { 
			int first = 0;
			int mask = 0x80;
			int i = 0;
			for (; i < 8; i++) {
				if (value < (1L << (7 * (i + 1)))) {
					first |= (int)((value >> 8 * i) & 0xFF);
					break;
				}
				first |= mask;
				mask >>= 1;
			}
			this.WriteByte(first);
			for (; i > 0; i--) {
				this.WriteByte((int)(value & 0xFF));
				value >>= 8;
			}
		}

		/// <summary>
		/// Header bytes go only to headerBuffer; the output is reached only through L().
		/// </summary>
		private void WriteByte (int value) { 
			this.headerBuffer.YD(value & 0xFF);
		}
		private void WriteBytes (byte[] buffer, int offset, int count) { 
			this.headerBuffer.Iq(buffer, offset, count);
		}

	};
	
	/// <summary>
	/// Rewrites an archive read by DpG into a temp file at tempPath. Old folders are copied as raw
	/// bytes when untouched, re-encoded when entries were deleted or replaced, and dropped when all
	/// their entries were deleted. Entries without data follow, then the header. V() does the whole
	/// run; k() and P() split it so T() can add new entries in between.
	/// </summary>
	internal sealed class DpX {
		private DkS owner;
		private DpG reader = null;
		private DpJ options = null;

		private string tempPath = "";
		private DpH writer = null;
		private DNA tempFile = null;
		private DGS appendOutput = null;

		public DpX(DkS component, string path) {
			this.owner = component;
			this.reader = new DpG(component, path);
			this.reader.m();

		}

		public void V (DpJ settings, string path) {
			options = settings;
			tempPath = path;
			OpenOutput();
			CopyExistingFolders();
			AddChangedEntries();
			Finish();
		}
		
		/// <summary>
		/// Needs the writer from OpenOutput, so call it only between k() and P().
		/// </summary>
		public DNS T (bool isDirectory, int index, string name, int attributes, DGm source, long size, long time, int option) {
			return Dpw.i(writer, tempPath, (DNO)options, isDirectory, index, name, attributes, source, size, time);
		}

		public void k (DpJ settings, string path) {
			options = settings;
			tempPath = path;
			OpenOutput();
			CopyExistingFolders();
		}

		public void P() {
			AddChangedEntries();
			Finish();
		}

		public void A (DpJ settings, string path) {
			V(settings, path);
		}

		/// <summary>
		/// Uses the temp file's append output when tempFile.f() returns one, otherwise the stream
		/// from MN(). Either way, the 32-byte placeholder is written first.
		/// </summary>
		private void OpenOutput() { 
			tempFile = new DNA (tempPath);
			appendOutput = tempFile.f();

			if (appendOutput != null) {
				writer = new DpH(appendOutput, options, tempPath);
			}
			else { 
				writer = new DpH(tempFile.MN(), options, tempPath);
			}	
			writer.Q();
		}

		/// <summary>
		/// For each old folder, deleted entries are dropped and kept entries are cloned into
		/// writer.a with their new positions listed. Replaced entries are also updated through
		/// options.Q.
		/// </summary>
		private void CopyExistingFolders() { 
			for (int folderIndex = 0; folderIndex < reader.E.k(); folderIndex++) {
				DpC folder = new DpC();
				DpC source = reader.E.P(folderIndex);

				int removedCount = 0;
				int replacedCount = 0;
				long replacedSize = 0;

				for (int i = 0; i < source.eiz.k(); i++) {
					int entryIndex = source.eiz.t(i);
					bool removed = !options.Mv(entryIndex);

					if (removed) {
						removedCount++;
					}
					else {
						DNS existing = reader.eiw.i(entryIndex);

						DNS copy = (DNS)existing.i();

						writer.a.x(copy);

						folder.eiz.x(writer.a.k() - 1);
						
						if (options.y(entryIndex)) { 
							replacedCount++;
							options.Q(copy);
							replacedSize += copy.a;
						}
					}
				}
				
				// A folder whose entries are all deleted is skipped entirely.
				if (removedCount == source.eiz.k()) continue;
				// Infos are added in reverse, and WriteFolder reverses them again.
				for (int i = source.V.k() - 1; i >= 0; i--) {
					folder.V.x(source.V.Mv(i));
				}

				folder.E.L(source.E);
				// The source folder is decoded with output set as the options target, so Ip gives
				// output's stream only to entries neither deleted nor replaced. The result is then
				// encoded as a new folder.
				if (removedCount != 0 || replacedCount != 0) {
					DNA output = new DNA(tempPath);
					options.k(output);
						
					DNZ overrides = new DNZ(source, reader.eiw, options);

					DpG.o(source, folderIndex, options, false, "");
					DpG.G(source, source.e, tempPath, owner, overrides);

					options.k(null);
					output.MD(output.Mh() + replacedSize);

					// When output.Mh() is zero, the folder is neither re-encoded nor added to the
					// writer's folders.
					if (output.Mh() == 0) continue;
						
					for (int i = 0; i < folder.V.k(); i++) {
						DNp coder = DNp.G(folder.V.Mv(i), true);
						folder.O.x(coder);
						// For DNw coders, the password comes from options.MY(folderIndex), and the
						// bytes from aes.L() are cached per password. A later folder with the same
						// password gets them through aes.o instead of another aes.t().
						if (coder is DNw) {
							DNw aes = (DNw)coder; 
							string password = options.MY(folderIndex);
							aes.k (password); 
							byte[] key = options.Mj (password); 
							if (key == null) {
								try {
									aes.t();
								} catch (System.Security.Cryptography.CryptographicException ex) {
									throw new Zy(ex);
								}
								options.IU (password, aes.L());
							}
							else {
								aes.o(key);
							}
						}
					}
					// While encoding, Mb serves data from output, except for replaced entries,
					// which come from the owner.
					options.A (output);

					DbV input = new DbV (folder, writer.a, options);
					try {
						writer.Q (folder, input, tempPath, null);
					}
					finally {
						input.Close();					
					}
					options.A (null);
				}

				else if (removedCount == 0) {
					try {
						CopyPackedStreams (reader, writer, source.e);
					} catch (System.IO.IOException ex) {
						throw new Zy(ex);
					}		
					for (int i = source.o.k() - 1; i >= 0; i--) {
						folder.o.x(source.o.t(i));
					}
					folder.L = source.L;
					folder.eja = source.eja;
					folder.e.L(source.e);
					writer.eji.x(folder);
					writer.ejj.L(folder.e);
				}	
			}
		}

		/// <summary>
		/// Adds the old archive's entries that have no data and were not deleted, updated through
		/// options.Q.
		/// </summary>
		private void AddChangedEntries() { 
			for (int i = 0; i < reader.eiw.k(); i++) {
				DNS existing = reader.eiw.i(i);
				if (existing.f()) 
					continue;
				if (!options.Mv(i)) 
					continue;
				DNS copy = (DNS)existing.i();
				options.Q(copy);

				writer.t(copy);
			}
		}

		/// <summary>
		/// Writes the header with the old archive's settings. Without append output, the start
		/// header goes with the temp data to DGV.e for offset 8, for outputs that could not be
		/// rewritten in place. options.r then copies the result out; the writer is closed and
		/// dropped, so V or k must run before another update.
		/// </summary>
		private void Finish() {
			writer.t (reader.eix, reader.g, this.reader.f());
			reader.y();

			if (appendOutput == null) {
				byte[] data = tempFile.y();
				byte[] startHeader = writer.H();
				DGV.e (startHeader, 0, data, 8, startHeader.Length);
			}

			if (appendOutput != null) {
				try {					
					tempFile.MD(appendOutput.s());
				}
				catch (System.IO.IOException ex) {
					throw new Zy(ex); 
				}
				appendOutput = null;
			}
			options.r(tempFile);

			tempFile.Close();
			tempFile = null;
			writer.L();
			writer = null;
		}

		/// <summary>
		/// Reads each packed stream in 1024-byte pieces until Read returns 0 or less, writing with
		/// notify false.
		/// </summary>
		private static void CopyPackedStreams (DpG source, DpH target, DpN streams) {
			byte[] buffer = new byte[1024];
			for (int i = 0; i < streams.k(); i++) {
				Dpy stream = streams.k(i);
				DNt input = source.Q (stream);
				while (true) {
					int read = input.Read (buffer, 0, buffer.Length);
					if (!(read > 0)) break;
					target.L (buffer, 0, read, false); 
				}
			}
		}
	};

	/// <summary>
	/// Maps a password to key bytes. Hashtable.Add throws for a password already stored; DpX stores
	/// one only after P returned null.
	/// </summary>
	internal sealed class Dpi { 
		private System.Collections.Hashtable entries = new System.Collections.Hashtable();

		public void C (string password, byte[] key) {
			this.entries.Add (password, key);
		}

		public byte[] P (string password) {
			if (this.entries.ContainsKey (password)) 
				return (byte[])this.entries[password]; 
			else return null;
		}
	};

	/// <summary>
	/// Links archive work to the owning component: deletion and replacement flags, per-entry
	/// settings with component defaults, data sources, progress with abort, and the final copy to
	/// the output path.
	/// </summary>
	internal sealed class DpJ : DND, DNV, DNO {
		private Dpi keys = new Dpi();
		private DDA owner = null;
		private bool[] deleted = null;
		private Dbk output = null;
		private bool[] replaced = null;
		private DbO source = null;

		public DpJ (DDA component) {
			this.owner = component;
		}

		public void V (bool[] flags) {
			this.deleted = flags;
		}

		public void k (Dbk target) {
			this.output = target;
		}

		/// <summary>
		/// Returns null, meaning no stream, when skip is set, when the entry is deleted or
		/// replaced, or when no target is set.
		/// </summary>
		public DGm Ip (int index, bool skip) {
			if (skip) {
				return null;
			}
			if (deleted != null && index >= 0 && index < deleted.Length) {
				if (deleted[index]) {
					return null;
				}
			}
			if (replaced != null && index >= 0 && index < replaced.Length) {
				if (replaced[index]) {
					return null;
				}
			}
			if (output != null) {
				return this.output.MN();
			}
			return null;
		}

		public void h (int index, byte[] buffer, int offset, int count) { }
		public void ID (int index, int value) { }

		public void Ig (int index, bool exists) {
			if (deleted != null && index >= 0 && index < deleted.Length) {
				deleted[index] = !exists;
			}
		}

		/// <summary>
		/// Entries outside the flag array, or any entry when no array is set, count as kept.
		/// </summary>
		public bool Mv (int index) {
			if (deleted != null && index >= 0 && index < deleted.Length) {
				return !deleted[index];
			}
			return true;
		}

		/// <summary>
		/// A non-empty per-entry password wins; otherwise owner.Q() is returned, which also covers
		/// index -1.
		/// </summary>
		public string MY(int index) {
			if (index >= 0 && index < owner.Ya().Count){
				DDQ entry = (DDQ)owner.Ya()[index];
				if (entry != null) {
					string password = entry.f();
					if (password != null && password.Length > 0) {
						return password;
					}
				}
			}
			return owner.Q();
		}

		public int MM(int index) {
			if (index >= 0 && index < owner.Ya().Count) {
				DDQ entry = (DDQ)owner.Ya()[index];
				if (entry != null) {
					int value = entry.i();
					// Only values from 1 to 5 are taken from the entry; anything else falls back
					// to owner.f().
					if (value > 0 && value <= 5) {
						return value;
					}
				}
			}
			return owner.f();
		}

		public void IU (string password, byte[] key) {
			this.keys.C (password, key);
		}

		public byte[] Mj (string password) {
			return this.keys.P (password);
		}

		public void A (DNA input) {
			this.source = input;
		}
		
		public void G (bool[] flags) {
			this.replaced = flags;
		}

		/// <summary>
		/// entry.k indexes owner.Ya(). Size, name and time are copied from there when info.u() is
		/// true or the entry is replaced.
		/// </summary>
		public void Q (DNS entry) {
			if (owner != null) {
				DVS info = (DVS)owner.Ya()[entry.k];

				if (info.u() || y(entry.k)) {
					entry.a = info.d();
					entry.T = info.r();
					entry.B = DGD.MZ(info.V());
				}
			}
		}

		public bool y (int index) {
			if (replaced != null && index >= 0 && index < replaced.Length)
				return replaced[index];
			return false;
		}

		/// <summary>
		/// -1 from the entry means unset and yields owner.i(); with no owner the result is 0.
		/// </summary>
		public int MF (int index) {
			if (owner != null) {
				if (index >= 0 && index < owner.Ya().Count) {
					DDQ entry = (DDQ)owner.Ya()[index];
					int value = entry.r();
					if (value != -1) return value;
				}
				return owner.i();
			}
			return 0;
		}

		/// <summary>
		/// Without an owner, Mg and MU return true and ME false; MU and ME pick header compression
		/// and encryption in Dpw.Q.
		/// </summary>
		public bool Mg() { 
			if (owner != null) return owner.P();
			return true;
		}

		public bool MU() {
			if (owner != null) return owner.L();
			return true;
		}

		public bool ME() {
			if (owner != null) return owner.m();
			return false;
		}

		/// <summary>
		/// Called for each notified write. It reports progress, then throws DDG if owner.A()
		/// signals abort, which stops the write in progress.
		/// </summary>
		public void IS (byte[] buffer, int offset, int count) { 
			if (owner != null) {
				owner.IM(null, 0, 0);
				((ZH)this.owner).V(0);
				if (owner.A()) {
					throw new DDG("User aborted.");
				}
			}
		}

		public void Ip (byte[] buffer, int offset, int count) {
			if (owner != null) {
				owner.IM(null, 0, 0);
				((ZH)this.owner).V(0);
				if (owner.A()) {
					throw new DDG("User aborted.");
				}
			}
		}
		
		/// <summary>
		/// Replaced entries read from owner.NY, and others from the source set by A, or from
		/// owner.NY when none is set.
		/// </summary>
		public DGm Mb (int index) { 
			if (this.replaced != null && index >= 0 && index < this.replaced.Length) {
				if (this.replaced[index]) {
					if (owner != null) return owner.NY(index);
				}
			}
			if (this.source != null) return this.source.MR();
			else if (owner != null)
				return owner.NY(index);
			return null;
		}

		public bool MS (int index) {
			string password = this.MY(index);
			return (password != null && password.Length > 0); 
		}

		/// <summary>
		/// Copies the finished archive to ((DVi)owner).C() in 2048-byte pieces, resetting and
		/// advancing the component's byte count. Data goes to IM only when m() is true. An empty
		/// path makes it a no-op; abort throws DDG between pieces.
		/// </summary>
		public void r (DbO input) {
			string path = ((DVi)owner).C();
			if (path == null || path.Length == 0) return;
			owner.d(input.Mh());
			((DVi)owner).e(0L);
			byte[] buffer = new byte[2048];
			try {
				DGi target = new DGi(path);
				while (true) {
					int read = input.Read(buffer, 0, buffer.Length);
					if (!(read > 0)) break;
					target.Iq(buffer, 0, read);
					((DVi)owner).e(((DVi)owner).L() + read);
					if (((DVi)owner).m()) {
						owner.IM (buffer, 0, read);
					}
					else {
						owner.IM(null, 0, 0);
					}
					((ZH)owner).V(0);
					if (owner.A()) {
						throw new DDG("User aborted.");
					}
				}
				target.Yb();
			}
			catch (System.IO.IOException ex) {
				throw new Zy(ex);
			}
		}
	}
}
