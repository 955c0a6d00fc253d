/*
 * Holds the parse state of a ZIP archive opened from a path, a byte array or a stream, together
 * with the synchronous parser and the helpers that both halves use. m, V and s build little-endian
 * 16, 32 and 64-bit values from byte reads through Q. Tp opens an entry: it checks the local
 * header against the central record, then stacks range, decryption and decompression streams. o,
 * t, q and z close Q and reopen it later, re-parsing only when the file has changed in between.
 */
using System;
using System.IO;
using ipw240P;

namespace ipw240P
{
	internal partial class dTy {
		internal dTB Q;
		/// <summary>
		/// Entries in central directory order. The array is null before parsing and after yD, and
		/// Tp reports that state as a closed file.
		/// </summary>
		internal dTr[] nng;
		private dkc owner;
		private byte[] copyBuffer;
		public virtual void Ca(byte[] password)	{
			nnj = password;
		}
		/// <summary>
		/// Zip64 mode. It is set when the file is larger than 4294967295 bytes, when the end record
		/// points to Zip64 records, or when any central field holds the all-ones marker.
		/// </summary>
		protected internal bool nne = false;
		/// <summary>
		/// When set, CI accepts a locator disk total other than 1 and Zip64 version numbers above
		/// 45.
		/// </summary>
		private bool lenient = false;
		internal dyS nnf = null;
		internal long nnh = 0L;
		/// <summary>
		/// Encoding name for names and comments. An empty value selects dxa's default both for
		/// decoding and in EncodeString.
		/// </summary>
		internal string U = "";
		internal string j = "";
		internal string M = "";
		private bool optionFlag = false;
		/// <summary>
		/// Password bytes set by Ca. An empty array means no password, and Tp then refuses
		/// encrypted entries.
		/// </summary>
		protected internal byte[] nnj = new byte[0];
		/// <summary>
		/// Entry count from the end record, replaced by the Zip64 count when present; it is -1
		/// before parsing.
		/// </summary>
		public int f = -1;
		/// <summary>
		/// Scratch slot for FindExtraField. It holds the input for TakeZip64Extra and, after a
		/// removal, the extra data without the removed field.
		/// </summary>
		internal byte[] nnl = null;
		private long lastModified = 0L;
		/// <summary>
		/// Set by o after it closes Q, so that yD and q do not close Q a second time.
		/// </summary>
		private bool detached = false;

		public dTy(dkc callback)
		{
			owner = callback;
		}

		/// <summary>
		/// A file larger than 4294967295 bytes starts in Zip64 mode before any record is read.
		/// </summary>
		public dTy(string path, string encoding, dkc callback, bool relaxed) : this(callback)
		{
			lenient = relaxed;
			U = encoding;
			M = path;
			dxL file = new dxL(path);
			if (file.o() > 4294967295L) {
				nne = true;
			}
			Q = new dTB(file, "r");
		}

		public dTy(byte[] data, string encoding, dkc callback, bool relaxed) : this(callback)
		{
			lenient = relaxed;
			U = encoding;
			M = "";
			Q = new dTB(data);
		}

		public dTy(dSy stream, string encoding, dkc callback, bool relaxed) : this(callback)
		{
			lenient = relaxed;
			U = encoding;
			M = "";
			Q = new dTB(stream);
		}

		public void Cf(bool value)	{
			optionFlag = value;
		}

		/// <summary>
		/// Assembles count bytes starting at offset, lowest byte first, so bytes 0x34 0x12 give
		/// 0x1234. An offset that would read past the array throws before any byte is used.
		/// </summary>
		private static long ReadLittleEndian(byte[] data, int offset, int count)	{
			if (offset < 0 || offset > data.Length - count) {
				throw new System.IO.IOException("Internal out of bounds error in ParseLeShort.");
			}
			long value = 0;
			for (int i = count - 1; i >= 0; i--) {
				value = (value << 8) | data[offset + i];
			}
			return value;
		}
		public static int k(byte[] data, int offset)
		{
			return ((int)(ReadLittleEndian(data, offset, 2)));
		}
		public static long V(byte[] data, int offset)
		{
			return ReadLittleEndian(data, offset, 8);
		}
		internal int R()
		{
			return (Q.k() & 255);
		}
		/// <summary>
		/// R keeps only the low 8 bits of each read, and m, V and s each combine two smaller reads
		/// with the first read as the low half. s masks both halves, so a low word with its high
		/// bit set cannot sign-extend into the result.
		/// </summary>
		internal int m()
		{
			return (R() | (R() << 8));
		}
		internal int V()
		{
			return (m() | (m() << 16));
		}
		internal long s()
		{
			return (((long)V()) & 4294967295L) | ((V() & 4294967295L) << 32);
		}
		internal System.String A(int length, bool utf8 )
		{
			byte[] buffer = new byte[length];
			Q.b(buffer, 0, buffer.Length);
			if (utf8) {
				return dxa.sp(buffer);
			}
			else if (U.Equals(""))
				return dxa.sy(buffer);
			else
				return dxa.sh(buffer, U);
		}
		/// <summary>
		/// Scans backward from 20 bytes before endOffset for the Zip64 locator, under the same
		/// 65557-byte limit as the end record search. The locator yields the Zip64 end record's
		/// offset, and that record supplies f and nnh, replacing the 16 and 32-bit values.
		/// </summary>
		internal void CI(long endOffset)	{
			long position = endOffset - 20L + 1L;
			do {
				position--;
				if (position < 0L || (Q.X() - position) > 65557L) {
					throw new dxQ(101, "The central directory was not found.");
				}
				Q.CH(position);
			} while (V() != 117853008);
			if (V() != 0) {
				throw new dxQ(101, "Archives spanning multiple disks are not supported.");
			}
			long zip64EndOffset = s();
			if ( !lenient && V() != 1) {
				throw new dxQ(101, "Archives spanning multiple disks are not supported.");
			}
			Q.CH(zip64EndOffset);
			int signature = V();
			if (signature != 101075792) {
				throw new dxQ(101, "The Zip64 central directory was not found.");
			}
			// The record size and the version-made-by value are discarded. Only the version needed
			// is checked, against 45.
			s();
			m();
			int version = m();
			if ( !lenient && version > 45) {
				throw new dxQ(101, "The archive was created using an unsupported version of Zip.");
			}
			long disk = s();
			if (disk != 0) {
				throw new dxQ(101, "Archives spanning multiple disks are not supported.");
			}
			s();
			long entryCount = s();
			f = (int)entryCount;
			s();
			nnh = s();
		}
		private byte[] TakeZip64Extra()	{
			return FindExtraField(nnl, 1, true);
		}
		/// <summary>
		/// Walks id/length pairs from the start of extra and returns the payload of the first pair
		/// matching id. It returns an empty array when the block is empty or the id is absent, and
		/// throws when a header or the matched field runs past the end. With remove set, nnl gets
		/// the block without that field; removing a 16-byte field from a 24-byte block leaves 4
		/// bytes.
		/// </summary>
		private byte[] FindExtraField(byte[] extra, int id, bool remove)	{
			if ((extra).Length == 0)
				return new byte[0];
			if ((extra).Length < 4)
				throw new dxQ(101, "Invalid format for extra data.");
			int offset = 0;
			while (true) {
				if (offset == (extra).Length) {
					return new byte[0];
				}
				if ((extra).Length < offset + 4) {
					throw new dxQ(101, "Invalid format for extra data.");
				}

				int fieldId = k(extra, offset);
				int fieldLength = k(extra, offset + 2);
				if (fieldId != id) {
					offset = (offset + 4) + fieldLength;
				}
				else {
					byte[] field = new byte[fieldLength];
					if ((offset + 4 + fieldLength) > extra.Length )
					{
						throw new dxQ(101, "Unexpected end to extra data.");
					}
					System.Array.Copy(extra, offset + 4, field, 0, field.Length);
					if ( !remove) {
						return field;
					}
					nnl = new byte[extra.Length - (field.Length + 4)];
					System.Array.Copy(extra, 0, nnl, 0, offset);
					System.Array.Copy(extra, offset + 4 + field.Length, nnl, offset, nnl.Length - offset);
					return field;
				}
			}
		}
		/// <summary>
		/// Strips the Zip64 field from the entry's extra data and reads 8 bytes only for each
		/// 32-bit value that held all-ones, in the order X, then s, then Ql. A Zip64 field that
		/// carries only the offset therefore has it at position 0.
		/// </summary>
		private void ReadZip64Extra(dTr entry)	{
			byte[] extra = entry.Qe();
			nnl = extra;
			byte[] zip64 = TakeZip64Extra();
			extra = nnl;
			entry.gB(extra);
			if (zip64.Length != 0)
				entry.g(true);
			int offset = 0;
			if (entry.X() == 4294967295L) {
				entry.o(V(zip64, offset));
				offset += 8;
			}
			if (entry.s() == 4294967295L) {
				entry.A(V(zip64, offset));
				offset += 8;
			}
			if (entry.Ql() == 4294967295L) {
				entry.gH(V(zip64, offset));
			}
		}
		/// <summary>
		/// Reads the two 8-byte values from a local header's Zip64 field, which must be exactly 16
		/// bytes long; any other length throws.
		/// </summary>
		private dTr ParseLocalZip64Extra(byte[] extra)	{
			dTr entry = new dTr("dummy");
			nnl = extra;
			byte[] zip64 = TakeZip64Extra();
			int offset = 0;
			entry.o(V(zip64, offset));
			offset = offset + 8;
			entry.A(V(zip64, offset));
			offset = offset + 8;
			if (offset != (zip64).Length) {
				throw new dxQ(101, "Invalid Zip64 Local Extra Data Header. [" + offset.ToString() + "]");
			}
			return entry;
		}
		/// <summary>
		/// Walks backward one byte at a time from position until it finds a central header
		/// signature, and returns -1 if none exists down to offset 0.
		/// </summary>
		internal long CZ(long position)	{
			while (position >= 0L) {
				Q.CH(position);
				if (V() == 33639248) {
					return position;
				}
				position--;
			}
			return -1L;
		}
		/// <summary>
		/// Counts local header signatures from offset 0 and returns the offset of the index-th one,
		/// counting from zero. After each match the scan moves on 5 bytes, and it stops 4 bytes
		/// before limit; -1 means too few headers were found.
		/// </summary>
		internal long TU(int index)	{
			long limit = Q.V();
			int found = -1;
			for (long position = 0L; position < limit - 4L; position++) {
				Q.CH(position);
				if (V() == 67324752) {
					found++;
					if (found == index) {
						return position;
					}
					position = position + 4L;
				}
			}
			return -1L;
		}
		/// <summary>
		/// Synchronous twin of c, reading names and comments with A instead of u; t uses it to
		/// re-parse.
		/// </summary>
		internal void n()	{
			long position = Q.X() - 22L;
			do {
				if (position < 0L || (Q.X() - position) > 65557L) {
					throw new dxQ(101, "The central directory was not found.");
				}
				Q.CH(position--);
			} while (V() != 101010256);
			long endOffset = Q.V() - 4L;
			if (m() != 0) {
				throw new dxQ(101, "Archives spanning multiple disks are not supported.");
			}
			Q.CH(endOffset + 10L);
			f = m();
			Q.CH(endOffset + 16L);
			nnh = V() & 4294967295L;
			if (nnh == 4294967295L || f == 65535) {
				nne = true;
				CI(endOffset);
			}
			Q.CH(endOffset + 20L);
			int commentLength = m();
			if (commentLength > 0) {
				j = A(commentLength, false);
			}
			Q.CH(nnh);
			nng = new dTr[f];
			bool recovered = false;
			int index = 0;
			while (index < f) {
				long headerOffset = Q.V();
				if (V() != 33639248 ) {
					if (!recovered) {
						recovered = true;
						long found = CZ(position);
						if (found >= 0L) {
							nnh = found;
							Q.CH(nnh);
							continue;
						}
					}
					throw new dxQ(101, "Wrong central directory signature.");
				}
				Q.CH(headerOffset + 6L);
				int versionNeeded = m();
				Q.CH(headerOffset + 8L);
				int flags = m();
				bool encrypted = (flags & 1) == 1;
				bool utf8 = (flags & 2048) == 2048;
				int method = m();
				int dosTime = V();
				int crc = V();
				long compressedSize = V() & 4294967295L;
				long size = V() & 4294967295L;
				int nameLength = m();
				int extraLength = m();
				int entryCommentLength = m();
				m();
				m();
				int attributes = V();
				Q.CH(headerOffset + 42L);
				long localOffset = V() & 4294967295L;
				if ((localOffset == 4294967295L || compressedSize == 4294967295L)
					|| size == 4294967295L) {
					nne = true;
				}
				if (localOffset == 0 && (recovered || index > 0)) {
					long current = Q.V();
					long scanned = TU(index);
					if (scanned >= 0L) {
						localOffset = scanned;
					}
					Q.CH(current);
				}
				String name = A(nameLength, utf8);
				dTr entry = new dTr(name);
				if (method != 99) {
					entry.Y(method);
				}
				else {
					entry.gf(true);
				}
				entry.s(crc & 4294967295L);
				entry.o(size);
				entry.A(compressedSize);
				entry.gt(dosTime);
				entry.z(encrypted);
				entry.gN(flags);
				entry.gm(versionNeeded);
				entry.gX(attributes);
				entry.gE(index);
				entry.gH(localOffset);
				if (extraLength > 0) {
					byte[] extra = new byte[extraLength];
					Q.b(extra, 0, extraLength);
					entry.gB(extra);
					if (nne) {
						ReadZip64Extra(entry);
					}
					bool hasStrongEncryption = (flags & 64) != 0;
					if (hasStrongEncryption) {
						byte[] encryptionField = FindExtraField(extra, 23, false);
						if (encryptionField != null && (encryptionField).Length != 0) {
							entry.gV(encryptionField);
						}
					}
					if (entry.Y()) {
						byte[] aesField = FindExtraField(extra, 39169, false);
						entry.gr(aesField);
						if (nnf == null) {
							nnf = new dyS();
						}
					}
					ReadUnicodePath(entry);
				}
				if (entryCommentLength > 0) {
					entry.gD(A(entryCommentLength, utf8));
				}
				nng[index] = entry;
				index++;
			}
		}
		/// <summary>
		/// Finds the field whose payload is a 1-byte version, a 4-byte CRC and a UTF-8 name, and
		/// hands that name to entry.X in place of the header's name. Such a field shorter than 5
		/// bytes, or any field running past the block, throws.
		/// </summary>
		private void ReadUnicodePath(dTr entry)	{
			byte[] extra = entry.Qe();
			int offset = 0;
			while (offset < (extra).Length) {
				if (offset + 4 > (extra).Length) {
					throw new dxQ(101, "Invalid format for extra data.");
				}
				int id = ((extra[offset] & 255)) | ((extra[offset + 1] << 8) & 65280);
				offset = offset + 2;
				int length = ((extra[offset] & 255)) | ((extra[offset + 1] << 8) & 65280);
				offset = offset + 2;
				switch (id) {
					case 28789:
						int versionLength = 1;
						const int crcLength = 4;
						if (length < versionLength + crcLength || offset + length > (extra).Length) {
							throw new dxQ(101, "Unexpected end to extra data.");
						}
						byte[] nameBytes = dxa.s(extra, offset + versionLength + crcLength, length - (versionLength + crcLength));
						System.String name = dxa.sp(nameBytes);
						entry.X(name);
						break;
				}
				offset = offset + length;
			}
		}
		public dTr TM(int index)	{
			return nng[index];
		}
		/// <summary>
		/// Passes the error to the owner's jQ with an ignore flag preset to warning. The error is
		/// thrown unless the flag comes back true, so warnings pass by default and errors fail by
		/// default.
		/// </summary>
		protected internal void h(bool warning, dxQ error, int index)	{
			bool[] ignore = new bool[1];
			ignore[0] = warning;
			owner.jQ(error.J(), 0, index, M, ignore);
			if ( !ignore[0])
				throw error;
		}
		/// <summary>
		/// Compares the local header at the entry's offset with the central values and returns
		/// where its data starts: 30 bytes plus the name and extra lengths after the header. A zero
		/// time is not compared. With flag bit 3 set, the CRC and sizes are not checked; all-ones
		/// size fields are taken from the local Zip64 field.
		/// </summary>
		private long CheckLocalHeader(dTr entry, int index)	{
			long headerOffset = entry.Ql();
			Q.CH(headerOffset);
			if (V() != 67324752) {
				h(false, new dxQ(101, "Wrong local header signature"), index);
			}
			Q.CH(headerOffset + 6L);
			int flags = m();
			if (entry.i() != ((flags & 1) == 1)) {
				h(false, new dxQ(101, "Encryption bit mismatch"), index);
			}
			if (entry.V() != m()) {
				h(false, new dxQ(101, "Compression method mismatch"), index);
			}
			long dosTime = V();
			if (dosTime != 0L && entry.Qk() != dosTime) {
				h(true, new dxQ(101, "Dos time mismatch"), index);
			}
			Q.CH(headerOffset + 26L);
			int nameLength = m();
			int extraLength = m();
			long dataOffset = headerOffset + 30L + nameLength + extraLength;
			long size = 0L;
			long compressedSize = 0L;
			if ((flags & 8) == 8) {
				return dataOffset;
			}
			Q.CH(headerOffset + 14L);
			if (entry.l() != (V() & 4294967295L))
				h(false, new dxQ(101, "CRC mismatch"), index);
			long compressedField = V() & 4294967295L;
			long sizeField = V() & 4294967295L;
			if (compressedField != 4294967295L) {
				compressedSize = compressedField;
			}
			if (sizeField != 4294967295L) {
				size = sizeField;
			}
			if (compressedField == 4294967295L || sizeField == 4294967295L) {
				Q.CH(headerOffset + 30L + nameLength);
				byte[] extra = new byte[extraLength];
				for (int i = 0; i < extraLength ; i++)
					extra[i] = Q.k();
				dTr zip64 = ParseLocalZip64Extra(extra);
				compressedSize = zip64.s();
				size = zip64.X();
			}
			if (size != entry.X())
				h(false, new dxQ(101, "Decompressed size mismatch in local header"), index);
			if (compressedSize != entry.s()) {
				h(false, new dxQ(101, "Compressed size mismatch in local header"), index);
			}
			return dataOffset;
		}
		/// <summary>
		/// Writes the low count bytes of value, lowest first, so -1 with a count of 4 writes four
		/// 0xFF bytes.
		/// </summary>
		private void WriteLittleEndian(dSx output, long value, int count)	{
			for (int i = 0; i < count; i++) {
				output.yC((int)((byte)(value >> (8 * i))));
			}
		}
		/// <summary>
		/// Returns null when dxa.RR(path) is true and an existing directory as it is. Otherwise it
		/// creates the directory, and any failure comes back as a dxQ.
		/// </summary>
		private dxL GetTempDirectory(dkF progress)	{
			System.String path = progress.g();
			if (dxa.RR(path)) {
				return null;
			}
			dxL directory = new dxL(path);
			if (directory.n()) {
				return directory;
			}
			try {
				bool created = directory.LV();
				if ( !created) {
					throw new dxQ("Unable to create temp directory " + path + ".");
				}
				return directory;
			}
			catch (System.Exception ex) {
				throw new dxQ(ex);
			}
		}
		private void CopyEntryInfo(dkQ info, dTr entry)	{
			entry.s(info.V());
			entry.o(info.th());
			entry.A(info.b());
			entry.gs(dxI.i(info.m()));
			entry.X(info.s());
			entry.gX(info.g());
			entry.gD(info.i());
			entry.m(info.R());
			entry.gI(info.tt());
		}
		/// <summary>
		/// With copy set, the temp file is copied over target and then deleted; otherwise
		/// source.V(target) is used.
		/// </summary>
		private void MoveTempFile(dxL source, dxL target, bool copy)	{
			if (copy) {
				System.IO.File.Copy(source.Lm(), target.Lm(), true);
				System.IO.File.Delete(source.Lm());
			}
			else {
				source.V(target);
			}
		}
		/// <summary>
		/// Stored flags are used unless they are -1. Otherwise bit 0 follows entry.i(), and bit 3
		/// is set when QY() is positive.
		/// </summary>
		private int GetGeneralFlags(dTr entry)	{
			if (entry.QV() != -1) {
				return entry.QV();
			}
			int flags = 0;
			if (entry.i()) {
				flags |= 1;
			}
			if (entry.QY() > 0) {
				flags |= 8;
			}
			return flags;
		}
		/// <summary>
		/// c writes the low 16 bits of value and n writes the low 32, both lowest byte first.
		/// </summary>
		protected internal void c(int value, dSx output )	{
			output.yC((int)((byte)value));
			output.yC((int)((byte)(value >> 8)));
		}
		protected internal void n(int value, dSx output)	{
			c(value, output);
			c(value >> 16, output);
		}
		/// <summary>
		/// A dxQ from the conversion is rethrown as an IOException that names U.
		/// </summary>
		private byte[] EncodeString(System.String value)	{
			try {
				if (U.Equals("")) {
					return dxa.so(value);
				}
				return dxa.sg(value, U);
			}
			catch (dxQ) {
				throw new System.IO.IOException("Invalid encoding " + U + ".");
			}
		}
		/// <summary>
		/// Builds the read stream for one entry. A dTW covers s() bytes from the data offset, and
		/// encrypted entries wrap it in dyc when Y() holds, dWL when Qg() holds, or dTP otherwise.
		/// A decompressing stream chosen by method goes on top and gets the low 32 bits of l(), the
		/// value CheckLocalHeader compares as the CRC. Unknown methods throw.
		/// </summary>
		public dSy Tp(int index)	{
			if (nng == null) {
				throw new dxQ(199, "Zip file has closed");
			}
			dTr entry = TM(index);
			long dataOffset = CheckLocalHeader(entry, index);
			int method = entry.b();
			dSy stream = new dTW(Q, dataOffset, entry.s());
			if (entry.i()) {
				if ((nnj).Length == 0) {
					throw new dxQ(105, "A password is required, but was not supplied.");
				}
				if (entry.Y()) {
					stream = new dyc(stream, nnj, entry.Qf(), entry.s(), nnf);
				}
				else if (entry.Qg() ) {
					stream = new dWL(stream, nnj, entry.s(), entry.l(), entry.X());
				}
				else {
					stream = new dTP(stream, nnj, entry.l(), entry.Qk());
				}
			}
			bool checkCrc = !entry.k();
			switch (method) {
				case 0:
					return new dTk(stream, (int)(entry.l() & 4294967295L), checkCrc );
				case 8:
					return new dWB(stream, new dWV(), 4096, (int)(entry.l() & 4294967295L), checkCrc);
				case 9:
					return new dWB(stream, (dWV)new dWu(), 4096, (int)(entry.l() & 4294967295L), checkCrc);
				case 98:
					return new dWB(stream, (dWV)new dWr(entry.s()), 4096, (int)(entry.l() & 4294967295L), checkCrc);
				case 12:
					return new dWN(stream, new dWa(), 4096, (int)(entry.l() & 4294967295L), checkCrc);
				default:
					throw new dxQ(199, "Unsupported compression method");
			}
		}
		/// <summary>
		/// Closes Q unless o has already closed it, and always clears nng.
		/// </summary>
		public virtual void yD()	{
			if ( !detached) {
				Q.m();
			}
			nng = null;
		}

		/// <summary>
		/// Closes Q but keeps nng. For a file-backed archive it records new dxL(M).q() so that t, z
		/// and LR can later tell whether the file changed.
		/// </summary>
		public void o()	{
			Q.m();
			detached = true;
			if ( !Q.b()) {
				return;
			}
			lastModified = new dxL(M).q();
		}

		/// <summary>
		/// Ends detachment without reopening Q, or closes Q when it was not detached, and clears
		/// the recorded value.
		/// </summary>
		public void q()	{
			if (detached) {
				detached = false;
			}
			else {
				Q.m();
			}
			lastModified = 0L;
		}

		/// <summary>
		/// Reopens a file-backed archive and parses it again only if the recorded value differs. If
		/// parsing fails, Q is closed and the exception is rethrown.
		/// </summary>
		public void t()	{
			if ( !Q.b()) {
				return;
			}
			detached = false;
			dxL file = new dxL(M);
			Q = new dTB(file, "r");
			if (lastModified != new dxL(M).q()) {
				nng = null;
				try {
					n();
				}
				catch (System.IO.IOException ex) {
					Q.m();
					throw ex;
				}
			}
		}

		/// <summary>
		/// True only for a file-backed archive whose current value differs from the one o recorded;
		/// an in-memory archive always gives false.
		/// </summary>
		public bool LR()	{
			if ( !Q.b()) return false;
			return lastModified != new dxL(M).q();
		}
	}
}
