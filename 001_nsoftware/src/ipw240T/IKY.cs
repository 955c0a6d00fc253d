/*
 * Reads a Zip archive from a file path, a byte array or a stream, and can rewrite it in place. N
 * (or its async twin q) finds the end of central directory record by scanning backward from the
 * end, follows the Zip64 locator when 32-bit fields are saturated, and fills c with one entry per
 * central directory record, repairing a wrong directory offset or zero entry offsets where it can.
 * p checks an entry's local header against its directory entry, then layers decryption and
 * decompression streams over a bounded view of the entry data. vZ and m copy the archive into a
 * temporary file with some entries dropped or replaced, recompute offsets, move the copy over the
 * original and reread the directory. Every helper reads through the one positioned reader I, so
 * each read depends on the seek made just before it.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace ipw240T {
	/// <summary>
	/// This class represents a Zip archive.  You can ask for the contained
	/// entries, or get an input stream for a file entry.  The entry is
	/// automatically decompressed.
	/// </summary>
	internal class IKY {
		/// <summary>
		/// Every read helper below advances this shared position, which is why methods seek
		/// explicitly before reading a field.
		/// </summary>
		internal IKI I; //the path, bytes, or itemstream of the zipfile
		/// <summary>
		/// Filled by N or q in directory order and indexed by entry number; se sets it to null,
		/// after which p refuses to open entries.
		/// </summary>
		internal IKR[] c; //the opened central directorys

		/// <summary>
		/// Receives error reports from V(bool, IKZ, int) and may flip the ignore decision through a
		/// one-element array.
		/// </summary>
		private IMM zf;

		/// <summary>
		/// Created on the first copy and reused by every later ZfCopyAsync call, so each copy moves
		/// at most 2000 bytes per step.
		/// </summary>
		private byte[] copyBuffer;

		public virtual void F(byte[] password) {
			// Only consulted in p, and only for entries whose encryption flag is set; an empty
			// array there raises error 105.
			mbs = password;
		}

		/// <summary>
		/// Turned on when the file exceeds 4294967295 bytes, when the end record or any entry holds
		/// a saturated field, or when deletion meets a Zip64 record; no shown code turns it off, so
		/// later entries also run through ReadZip64.
		/// </summary>
		protected internal bool mbn = false;
		/// <summary>
		/// Taken from the lenient constructor argument; when true, the Zip64 disk count and the
		/// version-needed limit are not checked.
		/// </summary>
		private bool szip64 = false;
		/// <summary>
		/// Created on the first entry whose A() is true, then shared by every IcM stream that p
		/// builds.
		/// </summary>
		internal Icc n = null;
		/// <summary>
		/// Start of the central directory, taken from the end record, the Zip64 record or the
		/// backward search in N; delete and replace also treat it as the end of the last entry's
		/// data.
		/// </summary>
		internal long mbp = 0L;
		/// <summary>
		/// An empty name selects IKq.VF and IKq.Vi; any other value is passed to IKq.PG and IKq.PP.
		/// </summary>
		internal string mbq = "";
		internal string mbr = "";
		internal string K = "";
		private bool bEntireArchive = false;
		protected internal byte[] mbs = new byte[0];
		/// <summary>
		/// Stays -1 until N or q reads the entry count.
		/// </summary>
		public int mbt = -1;
		/// <summary>
		/// Scratch extra-field buffer shared with ReadEF: when a block is removed, ReadEF replaces
		/// it with a copy that lacks that block.
		/// </summary>
		internal byte[] k = null;
		/// <summary>
		/// Captured by x and compared by i, C and m to tell whether the file changed in the
		/// meantime.
		/// </summary>
		private long mnExistingArchiveFileLastModified = 0;

		/// <summary>
		/// True from x until i, C or h; while it is true, se leaves the reader open.
		/// </summary>
		private bool bRandomAccessStreamOpened = false;

		public IKY(IMM w) {
			zf = w;
		}

		// Opens a Zip file with the given name for reading.
		public IKY(string path, string encoding, IMM w, bool lenient) : this(w) {
			szip64 = lenient;
			mbq = encoding;
			K = path;

			IEs signIEs = new IEs(path);
			// A size above the largest unsigned 32-bit value turns on Zip64 handling before any
			// record is read.
			if (signIEs.x() > 4294967295L) {
				mbn = true;
			}

			I = new IKI(signIEs, "r");
		}

		// Opens a Zip file from a byte array for reading.
		public IKY(byte[] bytes, string encoding, IMM w, bool lenient) : this(w) {
			szip64 = lenient;
			mbq = encoding;
			K = "";

			I = new IKI(bytes);
		}

		public IKY(IoY stream, string encoding, IMM w, bool lenient) : this(w) {
			szip64 = lenient;
			mbq = encoding;
			K = "";

			I = new IKI(stream);
		}

		public void E(bool val) {
			bEntireArchive = val;
		}

		/// <summary>
		/// Builds the value by walking from the highest byte down, shifting left 8 bits each time:
		/// bytes 0x34 0x12 give 0x1234.
		/// </summary>
		private static long ParseLeShort(byte[] data, int offset, int count) {
			if (offset > data.Length - (count - 1)) {
				throw new IOException("Internal out of bounds error in ParseLeShort.");
			}

			long ret = 0;
			for (int i = count-1; i >= 0; i--) {
				ret <<= 8;
				ret |= (data[offset+i] & (System.Byte.MaxValue));
			}
			return ret;
		}

		public static int vO(byte[] data, int offset) {
			return (int) ParseLeShort(data, offset, 2);
		}

		public static long vn(byte[] data, int offset) {
			return ParseLeShort(data, offset, 8);
		}

		/// <summary>
		/// Reads 1 byte from the stream
		/// </summary>
		/// <returns>The byte at the current position in the stream</returns>
		internal int y() {
			// Masks to 0..255 so later shifts never carry a sign.
			return (I.K() & (System.Byte.MaxValue));
		}

		/// <summary>
		/// Reads 2 bytes from the stream
		/// </summary>
		/// <returns>The short starting at the current position in the stream</returns>
		internal int g() {
			// C# evaluates left to right, so the first byte read is the low byte: 0x50 then 0x4b
			// gives 0x4b50.
			return y() | y() << 8;
		}

		/// <summary>
		/// Reads 4 bytes from the stream
		/// </summary>
		/// <returns>The int starting at the current position in the stream</returns>
		internal int E() {
			// Values of 2^31 and above come back negative, which is why callers mask the result
			// with uint.MaxValue.
			return g() | g() << 16;
		}

		// Read a stationary length long
		internal long J() {
			// Each half is masked to unsigned before combining, so a set top bit in the low word
			// cannot spread into the high word.
			return (E() & uint.MaxValue) | ((E() & uint.MaxValue) << 32);
		}

		/// <summary>
		/// Consumes exactly size bytes at the current position; UTF-8 is used when the entry's bit
		/// 11 is set, otherwise the archive encoding mbq.
		/// </summary>
		internal string vf(int size, bool utf8) {
			byte[] b = new byte[size];
			I.o(b, 0, b.Length);

			if (utf8) {
				return IKq.VW(b);
			} else if (mbq.Equals("")) {
				return IKq.VF(b);
			} else {
				return IKq.PG(b, mbq);
			}
		}

		/// <summary>
		/// Same decoding as vf, but the bytes are read with an awaited I.V call.
		/// </summary>
		internal async Task<string> vQ(int size, bool utf8) {
			byte[] b = new byte[size];
			await I.V(b, 0, b.Length);
			if (utf8) {
				return IKq.VW(b);
			} else if (mbq.Equals("")) {
				return IKq.VF(b);
			} else {
				return IKq.PG(b, mbq);
			}
		}

		/// <summary>
		/// Reads the Zip64 end of central directory locator and record.
		/// </summary>
		/// <param name="lpEos">End of central directory location</param>
		internal void V(long lpEos) {
			// The locator is 20 bytes and normally ends where the end record begins; because the
			// loop decrements before probing, the first probe is exactly lpEos - 20, and later
			// probes move backward one byte.
			long lpLocator = lpEos - 20 + 1;
			do {
				lpLocator--;
				// 65557 is the 22-byte end record plus the largest possible 65535-byte comment,
				// the furthest from the end a valid record can start.
				if (lpLocator < 0 || I.x() - lpLocator > 65557) {
					throw new IKZ(101, "The central directory was not found.");
				}
				I.V(lpLocator);
			} while (E() != 0x07064b50);

			//number of the disk with the zip64 end of central directory
			if (E() != 0) {
				throw new IKZ(101, "Archives spanning multiple disks are not supported.");
			}

			long lpZip64Eos = J();

			//total number of disks
			if (!szip64 && E() != 1) {
				throw new IKZ(101, "Archives spanning multiple disks are not supported.");
			}

			I.V(lpZip64Eos);
			int signature = E();
			if (signature != 0x06064b50) {
				throw new IKZ(101, "The Zip64 central directory was not found.");
			}

			J();	//size of record
			g();	//version made by
			int versionNeeded = g();
			// 45 is the version-needed value that Zip64 archives record.
			if (!szip64 && versionNeeded > 45) {
				throw new IKZ(101, "The archive was created using an unsupported version of Zip.");
			}

			//number of this disk and of the disk with the central directory
			long diskNumbers = J();
			if (diskNumbers != 0) {
				throw new IKZ(101, "Archives spanning multiple disks are not supported.");
			}

			J();	//entries on this disk
			long numEntries = J();
			//each central directory entry takes at least 46 bytes of the archive
			if (numEntries < 0 || numEntries > int.MaxValue || numEntries > I.x() / 46) {
				throw new IKZ(101, "Invalid number of entries in the Zip64 central directory.");
			}
			mbt = (int)numEntries;
			J();	//central directory size
			// Zip64 offset of the central directory; it replaces the saturated 32-bit value read
			// in N.
			mbp = J();
		}

		private byte[] ReadZip64ExtraField() {
			// Header ID 1 is the Zip64 extended-information block; the block is removed from k, so
			// only the other blocks remain.
			return ReadEF(k, 1, true);
		}

		/// <summary>
		/// Returns the extra field block that contains the user defined data from the blocks
		/// </summary>
		/// <param name="b">byte array where data exists that contains an EF</param>
		/// <param name="headerID">type of data we are interested in</param>
		/// <param name="remove">if true remove from the byte array</param>
		/// <returns>bytes that have the retreived value</returns>
		private byte[] ReadEF(byte[] b, int headerID, bool remove) {
			// Walks blocks laid out as a 2-byte ID, a 2-byte length and then the data. It returns
			// an empty array for empty input or when no block matches, and throws when a header or
			// a block's data runs past the end.
			if (b.Length == 0) {
				return new byte[0];
			}
			if (b.Length < 4) {
				throw new IKZ(101, "Invalid format for extra data.");
			}

			int pos = 0;
			while (true) {
				if (pos == b.Length) {
					return new byte[0];
				}
				if (b.Length < (pos + 4)) {
					throw new IKZ(101, "Invalid format for extra data.");
				}

				int eheaderID = vO(b, pos);
				int len = vO(b, pos + 2);

				if (eheaderID != headerID) {
					pos += (4 + len);
					continue;
				}

				byte[] resData = new byte[len];
				if (pos + 4 + len > b.Length) {
					throw new IKZ(101, "Unexpected end to extra data.");
				}
				Array.Copy(b, pos + 4, resData, 0, resData.Length);
				if (remove) {
					//we will remove data (4+la -> sz0-sz3)
					k = new byte[b.Length - (resData.Length + 4)];
					Array.Copy(b, 0, k, 0, pos);
					Array.Copy(b, pos + 4 + resData.Length, k, pos, k.Length - pos);
				}
				return resData;
			}
		}

		/// <summary>
		/// Read out the information from ZIP64 structures.
		/// This is nessesary to show the real file size for large files.
		/// </summary>
		/// <param name="exr">Central Directory Entry read</param>
		private void ReadZip64(IKR exr) {
			// The Zip64 block is taken out of the stored extra data, so a rewrite that adds a
			// fresh block does not write two of them.
			byte[] extra = exr.eH();
			k = extra;
			byte[] EfData = ReadZip64ExtraField();
			extra = k;
			exr.iA(extra);
			if (EfData.Length != 0) {
				// The mark is read back in m, where w() adds 20 bytes to the estimated local
				// header size.
				exr.w(true);
			}

			// Only the fields whose 32-bit value is saturated appear in the block, always in the
			// order uncompressed, compressed, offset, so iCurr advances only for those present.
			int iCurr = 0;
			if (exr.r() == uint.MaxValue) {
				exr.h(vn(EfData, iCurr));	//uncompressed size
				iCurr += 8;
			}
			if (exr.l() == uint.MaxValue) {
				exr.S(vn(EfData, iCurr));	//compressed size
				iCurr += 8;
			}
			if (exr.eb() == uint.MaxValue) {
				exr.im(vn(EfData, iCurr));	//local header offset
				iCurr += 8;
			}
		}

		/// <summary>
		/// Reads the Zip64 extra field of a local header
		/// </summary>
		/// <param name="extra">the extra field of the local header</param>
		/// <returns>an entry holding the sizes</returns>
		private IKR Zip64LocalHeader(byte[] extra) {
			// A local Zip64 block must hold exactly both 8-byte sizes; any other length throws,
			// naming the number of bytes consumed.
			IKR localEnt = new IKR("dummy");
			k = extra;
			byte[] EfData = ReadZip64ExtraField();
			int iCurr = 0;

			localEnt.h(vn(EfData, iCurr));	//uncompressed size
			iCurr += 8;
			localEnt.S(vn(EfData, iCurr));	//compressed size
			iCurr += 8;
			if (iCurr != EfData.Length) {
				throw new IKZ(101, "Invalid Zip64 Local Extra Data Header. [" + iCurr.ToString() + "]");
			}
			return localEnt;
		}

		/// <summary>
		/// Searches backwards for the start of a central directory entry
		/// </summary>
		/// <param name="lpSearch">location to start the search at</param>
		/// <returns>The location of the entry, or -1</returns>
		internal long T(long lpSearch) {
			// Moves backward one byte at a time and returns the first position holding the
			// directory-entry signature; N uses it to find a directory when the stored offset is
			// wrong.
			while (lpSearch >= 0) {
				I.V(lpSearch);
				if (E() == 0x02014b50) {
					return lpSearch;
				}
				lpSearch--;
			}
			return -1;
		}

		/// <summary>
		/// Finds the local header of the entry with the given index.
		/// This is useful for corrupt archives/files
		/// </summary>
		/// <param name="entryCount">Current entry location</param>
		/// <returns>The location of the file local header, or -1</returns>
		internal long r(int entryCount) {
			// Counts local-header signatures from offset 0 up to the reader's current position and
			// returns the start of the entryCount-th one, counting from 0; entryCount 2 returns
			// the third header found.
			long lpEnd = I.N();
			int found = -1;
			for (long pos = 0; pos < lpEnd - 4; pos++) {
				I.V(pos);
				if (E() == 0x04034b50) {
					found++;
					if (found == entryCount) {
						return pos;
					}
					// Jumps past the matched signature so its bytes are not probed again.
					pos += 4;
				}
			}
			return -1;
		}

		internal void N() {
			//Start of Zip EOF
			long lpStartEOS = I.x() - 22;
			do {
				if (lpStartEOS < 0 || I.x() - lpStartEOS > 65557) {
					throw new IKZ(101, "The central directory was not found.");
				}

				// Post-decrement leaves lpStartEOS one byte below the record once the loop ends;
				// that value later starts the backward search in T.
				I.V(lpStartEOS--);
			} while (E() != 0x06054b50);  //find the signature

			long lpEos = I.N() - 4;  //move back to the start of the EOS

			// number of disk
			if (g() != 0) {
				throw new IKZ(101, "Archives spanning multiple disks are not supported.");
			}

			//number of entries
			I.V(lpEos + 10);
			// End record layout: signature, two 2-byte disk fields, entries on this disk, total
			// entries at +10, directory size at +12, directory offset at +16, comment length at
			// +20.
			mbt = g();

			//read offset
			I.V(lpEos + 16);
			mbp = E() & uint.MaxValue;
			// A saturated offset (0xFFFFFFFF) or count (0xFFFF) means the real values live in the
			// Zip64 record, and V overwrites mbp and mbt.
			if (mbp == uint.MaxValue || mbt == System.UInt16.MaxValue) {
				mbn = true;
				V(lpEos);
			}

			//Just the archive comment
			I.V(lpEos + 20);
			int comment_length = g();
			if (comment_length > 0) {
				mbr = vf(comment_length, false);
			}

			I.V(mbp);

			//Central Directory Structure
			c = new IKR[mbt];
			// Allows one recovery attempt: on the first bad signature the directory is searched
			// for again, the same index is retried there, and zero offsets are afterwards repaired
			// even for entry 0.
			Boolean bLookForFixer = false;
			for (int iEntryCount = 0; iEntryCount < mbt; iEntryCount++) {

				long lpstart = I.N();

				//read signature
				if (E() != 0x02014b50) {
					if (!bLookForFixer) {
						bLookForFixer = true;
						long potentialEosStart = T(lpStartEOS);
						if (potentialEosStart >= 0) {
							mbp = potentialEosStart;
							I.V(mbp);
							iEntryCount--;
							continue;
						}
					}
					throw new IKZ(101, "Wrong central directory signature.");
				}

				//version needed to extract
				I.V(lpstart + 6);
				int version_needed = g();

				//general purpose bit flag
				I.V(lpstart + 8);
				int general_purpose_bit_flag = g();

				// Bit 0 marks an encrypted entry and bit 11 marks UTF-8 names and comments.
				bool isBitSet0 = ((general_purpose_bit_flag & 1) == 1);
				bool isBitSet11 = ((general_purpose_bit_flag & 2048) == 2048); // bit 11 //utf-8 for file and coment

				int method = g();
				int dos_time = E();
				int crc_32 = E();
				long compressed_size = E() & uint.MaxValue;
				long uncompressed_size = E() & uint.MaxValue;
				int name_length = g();
				int extra_length = g();
				int entry_comment_length = g();
				// Disk start and internal attributes are read only to move the position past them.
				g();
				g();
				int external_file_attributes = E();

				I.V(lpstart + 42);
				long external_file_pointer = E() & uint.MaxValue;
				// Any saturated field turns on Zip64 handling, so ReadZip64 runs for this entry
				// and for every later one.
				if (external_file_pointer == uint.MaxValue || compressed_size == uint.MaxValue || uncompressed_size == uint.MaxValue) {
					mbn = true;
				}

				// Offset 0 is only plausible for the first entry, so a later zero is treated as
				// damage: r scans the local headers for this index, and the saved position is
				// restored so the name can still be read from the directory.
				if (external_file_pointer == 0 && (bLookForFixer || iEntryCount > 0)) {
					long pos = I.N();
					long nextEntry = r(iEntryCount);
					if (nextEntry >= 0) {
						external_file_pointer = nextEntry;
					}
					I.V(pos);
				}

				//Read File name
				string name = vf(name_length, isBitSet11);
				IKR entry = new IKR(name);

				// Method 99 is not recorded as the method; the entry is flagged through E(true)
				// instead.
				if (method != 99) {
					entry.N(method);
				} else {
					entry.E(true);
				}
				entry.m(crc_32 & uint.MaxValue);
				entry.h(uncompressed_size);
				entry.S(compressed_size);
				entry.iG(dos_time);
				entry.U(isBitSet0);
				entry.iN(general_purpose_bit_flag);
				entry.ic(version_needed);
				entry.iY(external_file_attributes);
				entry.il(iEntryCount);
				entry.im(external_file_pointer);
				// Name, extra field and comment follow one another directly, so they have to be
				// read in this order.
				if (extra_length > 0) {
					byte[] extra = new byte[extra_length];
					I.o(extra, 0, extra_length);
					entry.iA(extra);

					if (mbn) {
						ReadZip64(entry); //translate offsets
					}

					// Bit 6 marks strong encryption; its data is taken from the block with header
					// ID 23.
					bool isBitSet6 = (general_purpose_bit_flag & 64) != 0; // strong encryption
					if (isBitSet6) {
						byte[] byteOut = ReadEF(extra, 23, false);
						if (byteOut != null && byteOut.Length > 0) {
							entry.iD(byteOut);
						}
					}

					if (entry.A()) {
						// Entries with A() true carry their parameters in the block with header ID
						// 39169 (0x9901).
						byte[] woutWOp = ReadEF(extra, 39169, false);
						entry.iP(woutWOp);
						if (n == null) {
							n = new Icc();
						}
					}
				}
				if (entry_comment_length > 0) {
					entry.iX(vf(entry_comment_length, isBitSet11));
				}

				c[iEntryCount] = entry;
			}
		}

		/// <summary>
		/// Does the same work as N with awaited reads for names, extra fields and comments; any
		/// change to one has to be made to the other.
		/// </summary>
		internal async Task q() {
			//Start of Zip EOF
			long lpStartEOS = I.x() - 22;
			do {
				if (lpStartEOS < 0 || I.x() - lpStartEOS > 65557) {
					throw new IKZ(101, "The central directory was not found.");
				}

				I.V(lpStartEOS--);
			} while (E() != 0x06054b50);  //find the signature

			long lpEos = I.N() - 4;  //move back to the start of the EOS

			// number of disk
			if (g() != 0) {
				throw new IKZ(101, "Archives spanning multiple disks are not supported.");
			}

			//number of entries
			I.V(lpEos + 10);
			mbt = g();

			//read offset
			I.V(lpEos + 16);
			mbp = E() & uint.MaxValue;
			if (mbp == uint.MaxValue || mbt == System.UInt16.MaxValue) {
				mbn = true;
				V(lpEos);
			}

			//Just the archive comment
			I.V(lpEos + 20);
			int comment_length = g();
			if (comment_length > 0) {
				mbr = await vQ(comment_length, false);
			}

			I.V(mbp);

			//Central Directory Structure
			c = new IKR[mbt];
			Boolean bLookForFixer = false;
			for (int iEntryCount = 0; iEntryCount < mbt; iEntryCount++) {

				long lpstart = I.N();

				//read signature
				if (E() != 0x02014b50) {
					if (!bLookForFixer) {
						bLookForFixer = true;
						long potentialEosStart = T(lpStartEOS);
						if (potentialEosStart >= 0) {
							mbp = potentialEosStart;
							I.V(mbp);
							iEntryCount--;
							continue;
						}
					}
					throw new IKZ(101, "Wrong central directory signature.");
				}

				//version needed to extract
				I.V(lpstart + 6);
				int version_needed = g();

				//general purpose bit flag
				I.V(lpstart + 8);
				int general_purpose_bit_flag = g();

				bool isBitSet0 = ((general_purpose_bit_flag & 1) == 1);
				bool isBitSet11 = ((general_purpose_bit_flag & 2048) == 2048); // bit 11

				int method = g();
				int dos_time = E();
				int crc_32 = E();
				long compressed_size = E() & uint.MaxValue;
				long uncompressed_size = E() & uint.MaxValue;
				int name_length = g();
				int extra_length = g();
				int entry_comment_length = g();
				g();
				g();
				int external_file_attributes = E();

				I.V(lpstart + 42);
				long external_file_pointer = E() & uint.MaxValue;
				if (external_file_pointer == uint.MaxValue || compressed_size == uint.MaxValue || uncompressed_size == uint.MaxValue) {
					mbn = true;
				}

				if (external_file_pointer == 0 && (bLookForFixer || iEntryCount > 0)) {
					long pos = I.N();
					long nextEntry = r(iEntryCount);
					if (nextEntry >= 0) {
						external_file_pointer = nextEntry;
					}
					I.V(pos);
				}

				//Read File name
				string name = await vQ(name_length, isBitSet11);
				IKR entry = new IKR(name);

				if (method != 99) {
					entry.N(method);
				} else {
					entry.E(true);
				}
				entry.m(crc_32 & uint.MaxValue);
				entry.h(uncompressed_size);
				entry.S(compressed_size);
				entry.iG(dos_time);
				entry.U(isBitSet0);
				entry.iN(general_purpose_bit_flag);
				entry.ic(version_needed);
				entry.iY(external_file_attributes);
				entry.il(iEntryCount);
				entry.im(external_file_pointer);
				if (extra_length > 0) {
					byte[] extra = new byte[extra_length];
					await I.V(extra, 0, extra_length);
					entry.iA(extra);

					if (mbn) {
						ReadZip64(entry); //translate offsets
					}

					bool isBitSet6 = (general_purpose_bit_flag & 64) != 0; // strong encryption
					if (isBitSet6) {
						byte[] byteOut = ReadEF(extra, 23, false);
						if (byteOut != null && byteOut.Length > 0) {
							entry.iD(byteOut);
						}
					}

					if (entry.A()) {
						byte[] woutWOp = ReadEF(extra, 39169, false);
						entry.iP(woutWOp);
						if (n == null) {
							n = new Icc();
						}
					}
				}

				if (entry_comment_length > 0) {
					entry.iX(await vQ(entry_comment_length, isBitSet11));
				}

				c[iEntryCount] = entry;
			}
		}

		public IKR y(int index) {
			// Plain array access, so it throws when c is null or the index is out of range.
			return c[index];
		}

		/// <summary>
		/// Reports an archive error; it is thrown unless the handler ignores it
		/// </summary>
		protected internal void V(bool ignore, IKZ error, int iEntCount) {
			// The one-element array lets the handler flip the default; only the DOS time mismatch
			// defaults to ignored, and every other check defaults to throwing.
			bool[] tmpIgnore = new bool[1] { ignore };
			zf.te(error.g(), 0, iEntCount, K, tmpIgnore);
			if (!tmpIgnore[0]) {
				throw error;
			}
		}

		/// <summary>
		/// Validates the local header against the central directory entry
		/// </summary>
		/// <param name="exr">an entry for the same file in the central directory</param>
		/// <param name="iEntCount">current entry count</param>
		/// <returns>Start of the file data</returns>
		private long ValidateLocalHeader(IKR exr, int iEntCount) {
			// Local header layout: signature, version, flags at +6, method, DOS time, CRC at +14,
			// the two sizes, name and extra lengths at +26, and data at +30 plus both lengths. The
			// local lengths are used, because they can differ from those in the directory.
			long fileOffset = exr.eb();
			I.V(fileOffset);
			if (E() != 0x04034b50) {
				V(false, new IKZ(101, "Wrong local header signature"), iEntCount);
			}

			I.V(fileOffset + 6);
			int compression_flags = g();
			if (exr.V() != ((compression_flags & 1) == 1)) {
				V(false, new IKZ(101, "Encryption bit mismatch"), iEntCount);
			}

			if (exr.F() != g()) {
				V(false, new IKZ(101, "Compression method mismatch"), iEntCount);
			}
			long dos_time = E();
			// A zero local time is accepted without comparing it.
			if (dos_time != 0 && exr.eV() != dos_time) {
				V(true, new IKZ(101, "Dos time mismatch"), iEntCount);
			}
			I.V(fileOffset + 26);
			int name_length = g();
			int extra_length = g();
			long lpStart = fileOffset + 30 + name_length + extra_length;

			//CRC or Sizes
			long u_sz = 0;
			long c_sz = 0;
			// With flag bit 3 set, CRC and sizes follow the data instead of the header, so they
			// cannot be checked here.
			if ((compression_flags & 8) == 8) {
				return lpStart;
			} else {
				I.V(fileOffset + 14);
				if (exr.m() != (E() & uint.MaxValue)) {
					V(false, new IKZ(101, "CRC mismatch"), iEntCount);
				}
				long p_c_sz = E() & uint.MaxValue;
				long p_u_sz = E() & uint.MaxValue;
				if (p_c_sz != uint.MaxValue) {
					c_sz = p_c_sz;
				}

				if (p_u_sz != uint.MaxValue) {
					u_sz = p_u_sz;
				}

				// A saturated size means the real sizes come from the local Zip64 block, read byte
				// by byte from the extra field.
				if (p_c_sz == uint.MaxValue || p_u_sz == uint.MaxValue) {
					I.V(fileOffset + 30 + name_length);
					byte[] resData = new byte[extra_length];
					for (int i = 0; i < extra_length; i++) resData[i] = I.K();

					IKR localEnt = Zip64LocalHeader(resData);
					c_sz = localEnt.l();
					u_sz = localEnt.r();
				}

				if (u_sz != exr.r()) {
					V(false, new IKZ(101, "Decompressed size mismatch in local header"), iEntCount);
				}
				if (c_sz != exr.l()) {
					V(false, new IKZ(101, "Compressed size mismatch in local header"), iEntCount);
				}
				return lpStart;
			}
		}

		/// <summary>
		/// Writes a value as the given number of little endian bytes
		/// </summary>
		private void WriteLe(IoH outWriter, long value, int count) {
			for (int i = 0; i < count; i++) {
				// The multiplication is done before the shift, so byte i is bits 8i..8i+7; -1 with
				// count 4 writes FF FF FF FF.
				outWriter.sv((byte)(value >> 8 * i));
			}
		}

		/// <summary>
		/// Copies bytes from a stream to a writer. A negative count copies to the end.
		/// </summary>
		/// <param name="inStream">the stream to read bytes from</param>
		/// <param name="outStream">the writer to write bytes to</param>
		/// <param name="count">the number of bytes to copy</param>
		/// <param name="progress">reports progress and cancellation, may be null</param>
		private async Task ZfCopyAsync(IKI inStream, IoH outStream, long count, IPZ progress) {
			// Copies in chunks of at most 2000 bytes, so a count of 4500 copies 2000, 2000 and
			// 500. A negative count copies until a short read. Cancellation is checked before each
			// chunk, and the method then returns quietly, leaving callers to test Icq.V()
			// themselves.
			if (copyBuffer == null) {
				copyBuffer = new byte[2000];
			}
			int totalRead = 0;
			int bytesRead = 0;
			while (count != 0) {
				if (progress != null) {
					if (((Icq)progress).V()) {
						return;
					}
					await progress.tO(0);
				}
				totalRead = (count <= 2000 && count > -1) ? (int)count : 2000;
				bytesRead = await inStream.V(copyBuffer, 0, totalRead);
				await outStream.sZ(copyBuffer, 0, bytesRead);
				// A short read means the source ran out, so the loop ends even when a positive
				// count was not reached.
				count = (bytesRead == totalRead) ? count - totalRead : 0;
			}
		}

		/// <summary>
		/// Deletes Files from an Archive
		/// </summary>
		/// <param name="delEnt">Bool array to determine which archived
		/// entries are deleted</param>
		public async Task vZ(bool[] delEnt, IPZ pElements) {
			// Only archives backed by a file can be rewritten, because the result replaces the
			// file at K.
			if (!I.o()) {
				throw new IOException("Delete is not currently supported for in-memory archives.");
			}

			//save temporary copy
			IEs tmpArchive = IEs.V("ipwz", "tmp");
			IoH tIoHTmp = new IoH(tmpArchive);

			I.V(0);

			//save new lpLocation for central directory files
			long[] locDir = new long[c.Length];

			long szBytes = 0;
			int iNumEnt = 0;
			for (int i = 0; i < c.Length; i++) {
				// Each entry is taken to span from its own offset to the next one, with the last
				// running to the directory: offsets 0, 120, 500 and mbp 900 give 120, 380 and 400
				// bytes.
				long fileSize = (i == c.Length - 1) ? (mbp - c[i].eb()) : (c[i + 1].eb() - c[i].eb());

				if (pElements.S()) {
					// The handler may change each delete decision through a one-element array
					// before the entry is copied or skipped.
					bool[] tmpPassFail = new bool[] { delEnt[i] };
					pElements.h(i, tmpPassFail);
					delEnt[i] = tmpPassFail[0];
				}

				if (!delEnt[i]) {
					//keep this entry
					iNumEnt++;
					await ZfCopyAsync(I, tIoHTmp, fileSize, pElements);
					// On cancellation the partial temporary file is closed and deleted, and the
					// original archive is left untouched.
					if (((Icq)pElements).V()) {
						tIoHTmp.se();
						tmpArchive.m();
						return;
					}
					//save new entry's offset
					locDir[i] = szBytes;
					szBytes += fileSize;
				} else {
					//skip over the entry
					long sbToClear = fileSize;
					// Skipping happens in int-sized steps because I.E takes an int.
					int sbMaxSize = 1000000000;
					while (sbToClear > sbMaxSize) {
						I.E(sbMaxSize);
						sbToClear -= sbMaxSize;
					}
					I.E((int)sbToClear);
				}

				if (pElements.S()) {
					((Icq)pElements).l(i);
				}
			}

			//save central directory entries
			int cdSize = 0;
			// The data pass ends exactly at mbp, so this loop reads the old directory records in
			// order.
			for (int i = 0; i < c.Length; i++) {

				long cea = I.N();

				// The three lengths are read first, and the reader then returns to the record
				// start for copying.
				I.V(cea + 28);
				int cFileNameLen = g();
				I.V(cea + 32);
				int comEntLen = g();
				I.V(cea + 30);
				int etByteLen = g();

				I.V(cea);
				if (delEnt[i]) {
					// Skips the 46-byte fixed part and then the name, comment and extra field.
					I.E(46);
					I.E(cFileNameLen + comEntLen + etByteLen);
					continue;  //skip this entry
				}

				//zip64 extra field size
				int ecdSize = 0;
				if (c[i].l() > 4294967294L) ecdSize += 8;
				if (c[i].r() > 4294967294L) ecdSize += 8;
				if (locDir[i] > 4294967294L) ecdSize += 8;

				//have to add the size tag
				if (ecdSize > 0) ecdSize += 4;

				// Copies the 30 bytes up to the extra length, writes the new extra length, then
				// copies comment length, disk start and both attribute fields; together with the
				// new offset written next, this is the 46-byte fixed part.
				await ZfCopyAsync(I, tIoHTmp, 30, null);
				WriteLe(tIoHTmp, ecdSize + c[i].eH().Length, 2);
				I.E(2);
				await ZfCopyAsync(I, tIoHTmp, 10, null);

				if (locDir[i] > 4294967294L) {
					// -1 is written as 0xFFFFFFFF, pointing readers to the Zip64 block.
					WriteLe(tIoHTmp, -1, 4);
				} else {
					WriteLe(tIoHTmp, locDir[i], 4);
				}
				I.E(4);

				// copy filename
				await ZfCopyAsync(I, tIoHTmp, cFileNameLen, null);

				// write extra field
				if (ecdSize > 0) {
					// The block ID is 1 and the order is uncompressed, compressed, offset, the
					// same order ReadZip64 expects.
					WriteLe(tIoHTmp, 1, 2);
					WriteLe(tIoHTmp, ecdSize - 4, 2);
					if (c[i].r() > 4294967294L) WriteLe(tIoHTmp, c[i].r(), 8);
					if (c[i].l() > 4294967294L) WriteLe(tIoHTmp, c[i].l(), 8);
					if (locDir[i] > 4294967294L) WriteLe(tIoHTmp, locDir[i], 8);
				}
				// When ReadZip64 ran, eH() no longer holds the old Zip64 block, so only the fresh
				// block above is written.
				tIoHTmp.sv(c[i].eH());
				I.E(etByteLen);

				// copy comment
				await ZfCopyAsync(I, tIoHTmp, comEntLen, null);

				cdSize += 46 + cFileNameLen + comEntLen + c[i].eH().Length + ecdSize;
			}

			// After the last directory record the reader sits at the next signature; a Zip64 end
			// record there turns on Zip64 handling.
			int signature = E();
			if (signature == 0x06064b50) {
				mbn = true;
			}

			if (mbn) {
				// zip64 end of central directory record
				eR(signature, tIoHTmp);
				await ZfCopyAsync(I, tIoHTmp, 20, null);

				WriteLe(tIoHTmp, iNumEnt, 8);	//disk entries
				WriteLe(tIoHTmp, iNumEnt, 8);	//overall entries
				WriteLe(tIoHTmp, cdSize, 8);	//central dir size
				WriteLe(tIoHTmp, szBytes, 8);	//lp central dir
				I.E(32);

				// zip64 end of central dir locator
				await ZfCopyAsync(I, tIoHTmp, 8, null);
				// The locator's offset points at the new Zip64 end record, which begins right
				// after the new directory.
				WriteLe(tIoHTmp, szBytes + cdSize, 8);
				I.E(8);
				await ZfCopyAsync(I, tIoHTmp, 4, null);

				signature = E();
			}

			/********* WRITE END OF CENTRAL DIRECTORY RECORD ***********/

			eR(signature, tIoHTmp);
			await ZfCopyAsync(I, tIoHTmp, 4, null);

			int bIter = iNumEnt;
			// Counts above 65534 are written as 65535, which tells readers to take the count from
			// the Zip64 record.
			if (bIter > 65534) bIter = 65535;

			//entries on this disk and overall
			for (int j = 0; j < 2; j++) {
				WriteLe(tIoHTmp, bIter, 2);
			}

			WriteLe(tIoHTmp, cdSize, 4);
			if (mbn) {
				WriteLe(tIoHTmp, -1, 4);
			} else {
				WriteLe(tIoHTmp, szBytes, 4);
			}
			// Skips the old counts, directory size and offset (2 + 2 + 4 + 4 bytes); the copy that
			// follows carries over the comment length and the comment.
			I.E(12);

			//archive comment
			await ZfCopyAsync(I, tIoHTmp, -1, null);

			tIoHTmp.se();
			// The source is closed before the temporary file replaces it.
			I.A();

			// move current copy over old
			bool overwrite = pElements.p();
			IEs myNewPath = new IEs(K);

			// Without overwrite, the move goes through IEs.m and fails early unless myNewPath.m()
			// returns true.
			if (!overwrite && !myNewPath.m()) {
				throw new IOException("Unable to overwrite file " + K + ".");
			}

			FileMove(tmpArchive, myNewPath, overwrite);

			// The archive is reopened and reread, so c, mbp and mbt describe the new layout.
			I = new IKI(myNewPath, "r");

			await q();
		}

		/// <summary>
		/// Replaces entries of an Archive
		/// </summary>
		/// <param name="updEnt">Bool array to determine which archived
		/// entries are replaced</param>
		public async Task m(bool[] updEnt, IEE elements, IPZ pElements) {
			// Works like vZ, except that chosen entries are written anew through IKP, and the
			// whole directory is rebuilt from c instead of copied.
			if (!I.o()) {
				throw new IOException("Delete is not currently supported for in-memory archives.");
			}

			//save temporary copy
			IEs tmpArchive = IEs.V("ipwz", "tmp");
			IoH tIoHTmp = new IoH(tmpArchive);

			I.V(0);

			long[] locDir = new long[c.Length];

			long szBytes = 0;
			int iNumEnt = 0;
			for (int i = 0; i < c.Length; i++) {
				long fileSize = (i == c.Length - 1) ? (mbp - c[i].eb()) : (c[i + 1].eb() - c[i].eb());

				if (!updEnt[i]) {
					//keep this entry
					iNumEnt++;
					await ZfCopyAsync(I, tIoHTmp, fileSize, pElements);
					if (((Icq)pElements).V()) {
						tIoHTmp.se();
						tmpArchive.m();
						return;
					}
					locDir[i] = szBytes;
					szBytes += fileSize;
					continue;
				}

				iNumEnt++;

				//skip over the old entry
				long sbToClear = fileSize;
				// Skips the old entry in int-sized steps so that its data is not copied.
				int sbMaxSize = 100000000;
				while (sbToClear > sbMaxSize) {
					I.E(sbMaxSize);
					sbToClear -= sbMaxSize;
				}
				I.E((int)sbToClear);

				IKP entryWriter = new IKP((IoY)tIoHTmp, pElements.J(), mbq);
				entryWriter.cY(false);
				if (pElements.h() > 4200000000L) entryWriter.cD(true);
				// cD(true) is set when pElements.h() exceeds 4200000000 or when the element list
				// holds 65534 or more items.
				if (pElements.vc().Count >= 65534) entryWriter.cD(true);

				bool renamed = false;
				// When the name is unchanged, only attributes are updated and the compressed data
				// is copied as it is; a new name makes pElements.h write the item again.
				if (!((IPI)elements[i]).p().Equals(c[i].p())) {
					renamed = true;
				}

				IKR newEntry = null;
				if (!renamed) {
					//only the attributes change, copy the compressed data
					IMa element = (IMa)elements[i];
					newEntry = (IKR)c[i].eJ();
					CopyAttributes(element, newEntry);
					long headerOffset = c[i].eb();
					long compressedSize = c[i].l();
					I.V(headerOffset + 26);
					// Data starts after the 30-byte local header plus the name and extra lengths
					// read at +26 and +28.
					long dataOffset = headerOffset + 30 + g() + g();
					await entryWriter.cG(newEntry);
					I.V(dataOffset);
					await ZfCopyAsync(I, tIoHTmp, compressedSize, pElements);
					// After the data copy the reader is moved to the end of the old entry's span,
					// so the next iteration starts in the right place.
					I.V(headerOffset + fileSize);
					await entryWriter.C();
				} else {
					IPI item = (IPI)elements[i];
					newEntry = await pElements.h(item.r(), item.p(), item.b(), item.m(), item.ky(),
						IEc.F(((IPI)elements.V(i)).T()), (IKH)entryWriter, item.z(), item.kV(), item.V(),
						item.q(), item.F(), item.km());
					// The CRC of the newly written entry is stored back into the element.
					if (newEntry != null) ((IPI)pElements.vc()[i]).E(newEntry.m());
				}

				if (!((Icq)pElements).V()) {
					c[i] = newEntry;
					locDir[i] = szBytes;
					szBytes += newEntry.l();
					// 30 is the fixed local header size, and w() entries add 20 for their local
					// Zip64 data.
					szBytes += 30 + EncodeString(c[i].p()).Length + c[i].eH().Length + (c[i].w() ? 20 : 0);
					szBytes += newEntry.eb();
					szBytes += newEntry.eD();
				} else {
					tIoHTmp.se();
					tmpArchive.m();
					return;
				}
			}

			//write central directory entries
			int cdSize = 0;
			// Records are written from c, while the old records are skipped one by one so the
			// reader reaches the trailing records.
			for (int i = 0; i < c.Length; i++) {
				IKR entry = c[i];
				int ecdSize = 0;
				int method = entry.F();

				eR(0x02014b50, tIoHTmp);
				// er() is written both as version made by and as version needed.
				et(entry.er(), tIoHTmp);	//version made by
				et(entry.er(), tIoHTmp);	//version needed
				et(GetFlags(entry), tIoHTmp);
				et((short)method, tIoHTmp);
				eR(entry.eV(), tIoHTmp);
				eR((int)entry.m(), tIoHTmp);

				long c_sz = entry.l();
				// Values over 4294967294 are written as 0xFFFFFFFF, and 8 bytes are added to the
				// Zip64 block.
				if (c_sz > 4294967294L) {
					eR(-1, tIoHTmp);
					ecdSize += 8;
				} else {
					eR((int)c_sz, tIoHTmp);
				}

				long u_sz = entry.r();
				if (u_sz > 4294967294L) {
					eR(-1, tIoHTmp);
					ecdSize += 8;
				} else {
					eR((int)u_sz, tIoHTmp);
				}

				if (locDir[i] > 4294967294L) {
					ecdSize += 8;
				}
				if (ecdSize > 0) {
					ecdSize += 4;
				}

				byte[] name = EncodeString(entry.p());
				et(name.Length, tIoHTmp);

				byte[] extraData = entry.eH();
				et(extraData.Length + ecdSize, tIoHTmp);

				byte[] comment = EncodeString(entry.ex());
				et(comment.Length, tIoHTmp);

				//starting disk number
				et(0, tIoHTmp);

				//internal attributes
				et(entry.em() ? 1 : 0, tIoHTmp);

				// A name ending in "/" has to carry attribute bit 16 (the DOS directory bit),
				// otherwise the rewrite stops.
				if (entry.p().EndsWith("/", StringComparison.Ordinal) && (entry.en() & 16) == 0) {
					throw new IOException("Mismatch in directory attribute.");
				}
				eR(entry.en(), tIoHTmp);

				if (locDir[i] > 4294967294L) {
					eR(-1, tIoHTmp);
				} else {
					eR((int)locDir[i], tIoHTmp);
				}

				await tIoHTmp.sZ(name, 0, name.Length);

				//skip the old central directory entry
				long cea = I.N();
				I.V(cea + 28);
				int cFileNameLen = g();
				I.V(cea + 32);
				int comEntLen = g();
				I.V(cea + 30);
				int etByteLen = g();
				I.V(cea + 42);
				I.E(4);
				I.E(cFileNameLen);

				if (ecdSize > 0) {
					WriteLe(tIoHTmp, 1, 2);
					WriteLe(tIoHTmp, ecdSize - 4, 2);
					if (c[i].r() > 4294967294L) WriteLe(tIoHTmp, c[i].r(), 8);
					if (c[i].l() > 4294967294L) WriteLe(tIoHTmp, c[i].l(), 8);
					if (locDir[i] > 4294967294L) WriteLe(tIoHTmp, locDir[i], 8);
				}
				tIoHTmp.sv(c[i].eH());
				I.E(etByteLen);
				I.E(comEntLen);
				tIoHTmp.sv(comment);

				cdSize += 46 + name.Length + comment.Length + c[i].eH().Length + ecdSize;
			}

			if (mbn) {
				// zip64 end of central directory record
				await ZfCopyAsync(I, tIoHTmp, 24, null);

				WriteLe(tIoHTmp, iNumEnt, 8);
				WriteLe(tIoHTmp, iNumEnt, 8);
				WriteLe(tIoHTmp, cdSize, 8);
				WriteLe(tIoHTmp, szBytes, 8);
				I.E(32);

				// zip64 end of central dir locator
				await ZfCopyAsync(I, tIoHTmp, 8, null);
				WriteLe(tIoHTmp, szBytes + cdSize, 8);
				I.E(8);
				await ZfCopyAsync(I, tIoHTmp, 4, null);
			}

			/********* WRITE END OF CENTRAL DIRECTORY RECORD ***********/

			await ZfCopyAsync(I, tIoHTmp, 8, null);

			int bIter = iNumEnt;
			if (bIter > 65534) bIter = 65535;

			for (int j = 0; j < 2; j++) {
				WriteLe(tIoHTmp, bIter, 2);
			}

			WriteLe(tIoHTmp, cdSize, 4);
			if (mbn) {
				WriteLe(tIoHTmp, -1, 4);
			} else {
				WriteLe(tIoHTmp, szBytes, 4);
			}
			I.E(12);

			//archive comment
			await ZfCopyAsync(I, tIoHTmp, -1, null);

			tIoHTmp.se();
			I.A();

			// move current copy over old
			IEs myNewPath = new IEs(K);
			bool overwrite = pElements.p();

			if (!overwrite && !myNewPath.m()) {
				throw new IOException("Unable to overwrite file " + K + ".");
			}

			FileMove(tmpArchive, myNewPath, overwrite);

			I = new IKI(myNewPath, "r");

			await q();
		}

		private void CopyAttributes(IMa element, IKR entry) {
			// Puts the element's values onto the cloned entry, so the new local and directory
			// headers reflect them.
			entry.m(element.w());
			entry.h(element.J());
			entry.S(element.y());
			entry.ih(IEc.F(element.T()));
			entry.i(element.r());
			entry.iY(element.b());
			entry.iX(element.m());
			entry.A(element.q());
			entry.z(element.z());
		}

		/// <summary>
		/// Moves <paramref name="fromFile"/> over <paramref name="toFile"/>.
		/// </summary>
		void FileMove(IEs fromFile, IEs toFile, bool overwrite) {
			// Overwriting copies over the target and then deletes the temporary file; otherwise
			// IEs.m moves it.
			if (overwrite) {
				File.Copy(fromFile.ep(), toFile.ep(), true);
				File.Delete(fromFile.ep());
			} else {
				fromFile.m(toFile);
			}
		}

		private int GetFlags(IKR exr) {
			// An explicitly stored flag word wins, and -1 means none was stored, in which case
			// only the encryption bit is derived.
			if (exr.ec() != -1) {
				return exr.ec();
			}
			int flags = 0;
			if (exr.V()) {
				flags |= 1;
			}
			return flags;
		}

		/// <summary>
		/// Writes a little endian 'short' (2 bytes)
		/// </summary>
		protected internal void et(int w, IoH outWriter) {
			// Only the low 16 bits are written, low byte first.
			outWriter.sv((byte)w);
			outWriter.sv((byte)(w >> 8));
		}

		/// <summary>
		/// Writes a little endian 'int' (4 bytes)
		/// </summary>
		protected internal void eR(int w, IoH outWriter) {
			// Writes two shorts, low first: 0x06054b50 becomes 50 4B 05 06.
			et(w, outWriter);
			et(w >> 16, outWriter);
		}

		/// <summary>
		/// converts a string, according to the archive's code page, into a byte array
		/// </summary>
		/// <param name="s">The string to be converted into a array</param>
		/// <returns>The string converted to an array</returns>
		private byte[] EncodeString(string s) {
			try {
				if (mbq.Equals("")) {
					return IKq.Vi(s);
				}
				return IKq.PP(s, mbq);
			} catch (IKZ) {
				// Encoder failures come out as IOException naming the encoding.
				throw new IOException("Invalid encoding " + mbq + ".");
			}
		}

		/// <summary>
		/// Gets an input stream reading the given zip entry.
		/// </summary>
		public IoY p(int ntryInd) {
			if (c == null) {
				throw new IKZ(199, "Zip file has closed");
			}

			IKR exr = y(ntryInd);
			// Validation seeks to the header, and the stream below starts at the returned data
			// offset and is limited to the compressed size.
			long lpStart = ValidateLocalHeader(exr, ntryInd);

			int method = exr.S();
			IoY s2 = new IKF(I, lpStart, exr.l());

			// Decryption wraps the raw data before decompression. A() selects IcM, ep() selects
			// IsK, and anything else uses IKb with the CRC and DOS time.
			if (exr.V()) {
				if (mbs.Length == 0) {
					throw new IKZ(105, "A password is required, but was not supplied.");
				}
				if (exr.A()) {
					s2 = new IcM(s2, mbs, exr.eS(), exr.l(), n);
				} else if (exr.ep()) {
					s2 = new IsK(s2, mbs, exr.l(), exr.m(), exr.r());
				} else {
					s2 = new IKb(s2, mbs, exr.m(), exr.eV());
				}
			}

			bool bMac = !exr.J();
			// Decompress the file
			switch (method) {
				case 0:		//store
					// Every decompressor receives the expected CRC, so the result can be checked
					// against it.
					return new IKv(s2, (int)(exr.m() & uint.MaxValue), bMac);
				case 8:		//deflate
					return new IsU(s2, new IMg(),	4096, (int)(exr.m() & uint.MaxValue), bMac);
				case 9:		//deflate64
					return new IsU(s2, new IMq(),	4096, (int)(exr.m() & uint.MaxValue), bMac);
				case 98:		//ppmd
					return new IsU(s2, new IsY(exr.l()), 4096, (int)(exr.m() & uint.MaxValue), bMac);
				case 12:		//bzip2
					return new IsX(s2, new IMt(),	4096, (int)(exr.m() & uint.MaxValue), bMac);
				default:
					throw new IKZ(199, "Unsupported compression method");
			}
		}

		/// <summary>
		/// Closes the zip file.
		/// </summary>
		public virtual void se() {
			// While x has taken over the reader it is left open; c is cleared either way, so p
			// refuses to open entries afterward.
			if (!bRandomAccessStreamOpened) {
				I.A();
			}
			c = null;
		}

		public void x() {
			// Closes the reader and, for file archives only, records the last-modified value that
			// i, C and m compare against.
			I.A();
			bRandomAccessStreamOpened = true;
			if (!I.o()) {
				return;
			}
			mnExistingArchiveFileLastModified = new IEs(K).r();
		}

		public void h() {
			// Closes the reader only if x did not already close it, and forgets the recorded time.
			if (bRandomAccessStreamOpened) {
				bRandomAccessStreamOpened = false;
			} else {
				I.A();
			}
			mnExistingArchiveFileLastModified = 0;
		}

		public void i() {
			// Reopens the file, and rereads the directory only when the modification value differs
			// from the one x recorded; on failure the reader is closed before the exception is
			// rethrown.
			if (!I.o()) {
				return;
			}
			bRandomAccessStreamOpened = false;
			IEs signIEs = new IEs(K);
			I = new IKI(signIEs, "r");

			if (mnExistingArchiveFileLastModified != new IEs(K).r()) {
				c = null;
				try {
					N();
				} catch (IOException exc) {
					I.A();
					throw exc;
				}
			}
		}

		/// <summary>
		/// Same as i, but rereads the directory with q.
		/// </summary>
		public async Task C() {
			if (!I.o()) {
				return;
			}
			bRandomAccessStreamOpened = false;
			IEs signIEs = new IEs(K);
			I = new IKI(signIEs, "r");

			if (mnExistingArchiveFileLastModified != new IEs(K).r()) {
				c = null;
				try {
					await q();
				} catch (IOException exc) {
					I.A();
					throw exc;
				}
			}
		}

		public bool m() {
			// In-memory archives always report no change.
			if (!I.o()) {
				return false;
			}
			return mnExistingArchiveFileLastModified != new IEs(K).r();
		}
	}
}
