/*
 * Reads a ZIP archive from a file, a byte array or a wrapped stream. It finds the end record,
 * follows the Zip64 records when 32-bit fields are saturated, and builds one EntryHeader per
 * central directory record; the sync and async variants share the same parsing steps.
 * OpenEntryStream checks an entry's local header against its central record and stacks decryption
 * and decompression streams over the entry data. RemoveEntriesAsync and SaveEntriesAsync rewrite
 * the whole archive into a temporary file, recomputing header offsets, the central directory and
 * the end records, then replace the original and re-read its directory. All readers share one
 * ArchiveStream, so each parse passes an absolute offset to f before reading fixed fields, and the
 * rewrite loops rely on where earlier reads left off.
 */
using System.Threading.Tasks;

using System;
using System.IO;

namespace Archiving
{

	/// <summary>
	/// Archive allows one to read zip file contents.
	/// <para>
	/// Contained in this class are methods for reading the central directory of the archive,
	/// getting input streams to the individual entries and rewriting the archive.
	/// </para>
	/// </summary>
	internal class ZipArchive2
	{
		/// <summary>
		/// Shared by every read and write path; the rewrite methods and the reload methods replace
		/// it with a new instance over the file at archivePath.
		/// </summary>
		internal ArchiveStream ArchiveStream;
		/// <summary>
		/// The entries in the zip.
		/// </summary>
		internal EntryHeader[] Entries;
		/// <summary>
		/// Receives errors from HandleError, and can turn an error that would be thrown into an
		/// ignored one.
		/// </summary>
		private IProgressListener listener;
		/// <summary>
		/// Created on first use by CopyBytesAsync and reused afterwards, so overlapping copies on
		/// one instance would share it.
		/// </summary>
		private byte[] copyBuffer;

		/// <summary>
		/// Sets the password.
		/// </summary>
		public virtual void SetPassword(byte[] password)
		{
			Password = password;
		}

		/// <summary>
		/// true if large archive format
		/// </summary>
		protected internal bool NeedsZip64 = false;
		/// <summary>
		/// Skips the version and disk count checks when set.
		/// </summary>
		private bool ignoreChecks = false;
		/// <summary>
		/// Created once, the first time ReadCentralDirectory sees an entry for which n() is true,
		/// and then handed to every WinZipAesStream that OpenEntryStream builds.
		/// </summary>
		internal CryptoState CryptoState = null;
		/// <summary>
		/// Offset of the central directory.
		/// </summary>
		internal long CentralDirOffset = 0L;
		/// <summary>
		/// The encoding of entry names and comments.
		/// </summary>
		internal string EncodingName = "";
		/// <summary>
		/// The comment of the zip archive.
		/// </summary>
		internal string ArchiveComment = "";
		/// <summary>
		/// The path of the zip archive.
		/// </summary>
		internal string archivePath = "";
		/// <summary>
		/// Flag indicating streaming mode.
		/// </summary>
		private bool streaming = false;
		/// <summary>
		/// The password.
		/// </summary>
		protected internal byte[] Password = new byte[0];
		/// <summary>
		/// Number of entries in this zip.
		/// </summary>
		public int EntryCount = -1;
		/// <summary>
		/// Extra field data being parsed.
		/// </summary>
		internal byte[] ExtraField = null;
		/// <summary>
		/// The mH() value recorded by Suspend; Resume resets it to 0, and the reload methods
		/// compare it with the file's current value.
		/// </summary>
		private long lastModified = 0L;
		/// <summary>
		/// Set by Suspend after it has called ArchiveStream.u(), so CloseArchive does not call u()
		/// a second time.
		/// </summary>
		private bool suspended = false;

		/// <summary>
		/// Initializes instance fields
		/// </summary>
		/// <param name="api"> component for notes</param>
		public ZipArchive2(IProgressListener api)
		{
			listener = api;
		}

		/// <summary>
		/// Opens an archive from a file.
		/// </summary>
		/// <param name="fileName">File name of zip.</param>
		/// <param name="encoding">Encoding of entry names.</param>
		public ZipArchive2(string fileName, string encoding, IProgressListener api, bool ignoreVersionChecks) : this(api)
		{
			ignoreChecks = ignoreVersionChecks;
			EncodingName = encoding;
			archivePath = fileName;
			// NeedsZip64 is preset when the file's mF() exceeds 0xFFFFFFFF, the largest value a
			// 32-bit ZIP field holds.
			ArchiveFile f = new ArchiveFile(fileName);
			if (f.mF() > 0xffffffffL)
			{
				NeedsZip64 = true;
			}
			ArchiveStream = new ArchiveStream(f, "r");
		}

		/// <summary>
		/// Instantiates an Archive in memory from a byte array.
		/// </summary>
		public ZipArchive2(byte[] buffer, string encoding, IProgressListener api, bool ignoreVersionChecks) : this(api)
		{
			ignoreChecks = ignoreVersionChecks;
			EncodingName = encoding;
			archivePath = "";
			ArchiveStream = new ArchiveStream(buffer);
		}

		/// <summary>
		/// Instantiate archive from a stream... for handling large archives.
		/// </summary>
		/// <param name="stream">.</param>
		public ZipArchive2(StreamWrapper stream, string encoding, IProgressListener api, bool ignoreVersionChecks) : this(api)
		{
			ignoreChecks = ignoreVersionChecks;
			EncodingName = encoding;
			archivePath = "";
			ArchiveStream = new ArchiveStream(stream);
		}

		/// <summary>
		/// Set flag to indicate streaming mode.
		/// </summary>
		public void SetStreamingFlag(bool isStreaming)
		{
			streaming = isStreaming;
		}

		/// <summary>
		/// Builds the value from the highest byte down, shifting left 8 each step; for bytes {0x34,
		/// 0x12} with size 2 the loop yields 0x12 and then 0x1234. With size 8 and the top bit set,
		/// the result is negative.
		/// </summary>
		private static long ParseLittleEndian(byte[] buffer, int offset, int size)
		{
			if (offset > buffer.Length - (size - 1))
			{
				throw new System.IO.IOException("Internal out of bounds error in ParseLeShort.");
			}
			long answer = 0L;
			for (int i = size - 1; i >= 0; i--)
			{
				answer = (answer << 8) | (buffer[offset + i] & 0xff);
			}

			return answer;
		}

		/// <summary>
		/// Eats a Little Endian short (16-bit).
		/// </summary>
		/// <param name="buffer">array to parse</param>
		/// <param name="offset">offset to start</param>
		/// <returns>integer value</returns>
		public static int ReadUInt16At(byte[] buffer, int offset)
		{
			return (int)ParseLittleEndian(buffer, offset, 2);
		}

		/// <summary>
		/// Eats a Little Endian long (64-bit).
		/// </summary>
		/// <param name="buffer">array to parse</param>
		/// <param name="offset">offset to start</param>
		/// <returns>long value</returns>
		public static long ReadUInt64At(byte[] buffer, int offset)
		{
			return ParseLittleEndian(buffer, offset, 8);
		}

		/// <summary>
		/// Eats next byte in the archive stream and returns it.
		/// </summary>
		/// <returns>next byte in file</returns>
		internal int ReadByte()
		{
			// Masking keeps the result in 0..255 whatever sign v() returns the byte with.
			return ArchiveStream.v() & 0xff;
		}

		/// <summary>
		/// Eats next Little-Endian short as an integer from the archive stream.
		/// </summary>
		/// <returns>next little-endian short in file</returns>
		internal int ReadUInt16()
		{
			// C# evaluates operands left to right, so the first byte read becomes the low byte.
			return ReadByte() | (ReadByte() << 8);
		}

		/// <summary>
		/// Eats next Little-Endian int as an int from the archive stream.
		/// </summary>
		/// <returns>next little-endian int in file</returns>
		internal int ReadUInt32()
		{
			// The result is an int, so values of 0x80000000 and above come back negative; callers
			// needing the unsigned value mask with 0xffffffffL, turning 0xFFFFFFFF from -1 into
			// 4294967295.
			return ReadUInt16() | (ReadUInt16() << 16);
		}

		/// <summary>
		/// Eats next Little-Endian long as an long from the archive stream.
		/// </summary>
		/// <returns>next  little-endian long in file</returns>
		internal long ReadUInt64()
		{
			// Each half is masked before shifting, so a negative low word does not sign-extend
			// into the high 32 bits.
			return (ReadUInt32() & 0xffffffffL) | ((ReadUInt32() & 0xffffffffL) << 32);
		}

		/// <summary>
		/// Read the nextLength bytes of the archive stream into a String.
		/// </summary>
		/// <param name="nextLength">number of bytes to eat from file</param>
		/// <returns>String representing the next bytes</returns>
		internal string ReadString(int nextLength, bool toUTF8)
		{
			// The UTF-8 flag wins first; otherwise an empty EncodingName selects ArchiveHelpers.v,
			// and any other value is passed to ArchiveHelpers.L.
			byte[] pureBytes = new byte[nextLength];
			ArchiveStream.d(pureBytes, 0, pureBytes.Length);
			if (toUTF8)
			{
				return ArchiveHelpers.R(pureBytes);
			}
			else if (EncodingName.Equals(""))
			{
				return ArchiveHelpers.v(pureBytes);
			}
			else
			{
				return ArchiveHelpers.L(pureBytes, EncodingName);
			}
		}

		internal async Task<string> ReadStringAsync(int length, bool toUTF8)
		{
			var bytes = new byte[length];
			// Makes the same decoding choice as ReadString, but fills the bytes through the
			// awaited ArchiveStream.v overload.
			await ArchiveStream.v(bytes, 0, bytes.Length);

			if (toUTF8)
			{
				return ArchiveHelpers.R(bytes);
			}
			else if (EncodingName.Equals(""))
			{
				return ArchiveHelpers.v(bytes);
			}
			else
			{
				return ArchiveHelpers.L(bytes, EncodingName);
			}
		}

		/// <summary>
		/// Parses the Zip64 end of central directory structure by eating
		/// it.
		/// </summary>
		internal void FindZip64EndRecord(long endLocation)
		{
			// The +1 cancels the decrement at the top of the loop, so the first candidate is 20
			// bytes before the end record. That is where the fixed-size Zip64 locator sits when
			// nothing lies between the two; each miss moves back one byte.
			long location = endLocation - 20L + 1L;
			do
			{
				location--;
				// The search fails at offset 0, or once the candidate is more than 0xffff + 22
				// bytes from X(), the same window used when searching for the end record.
				if (location < 0L || ArchiveStream.X() - location > 0xffff + 22)
				{
					throw new ArchiveException(101, "The central directory was not found.");
				}
				ArchiveStream.f(location);
			} while (ReadUInt32() != 0x07064B50);
			// After the signature come the disk holding the Zip64 record, that record's 8-byte
			// offset, and the total disk count. The count must be 1 unless ignoreChecks is set.
			if (ReadUInt32() != 0)
			{
				throw new ArchiveException(101, "Archives spanning multiple disks are not supported.");
			}

			long fileLocation = ReadUInt64();
			if (!ignoreChecks && ReadUInt32() != 1)
			{
				throw new ArchiveException(101, "Archives spanning multiple disks are not supported.");
			}

			// Goes to the offset taken from the locator and requires the Zip64 end record
			// signature there.
			ArchiveStream.f(fileLocation);
			int signature = ReadUInt32();
			if (signature != 0x06064B50)
			{
				throw new ArchiveException(101, "The Zip64 central directory was not found.");
			}
			ReadUInt64(); /* size */
			ReadUInt16(); /* version made by */
			int versionToExtract = ReadUInt16();
			// Version 45 is the highest needed-to-extract value accepted. ignoreChecks bypasses
			// this test and the disk-count test, but not the disk-number tests.
			if (!ignoreChecks && versionToExtract > 45)
			{
				throw new ArchiveException(101, "The archive was created using an unsupported version of Zip.");
			}

			long disk = ReadUInt64();
			if (disk != 0)
			{
				throw new ArchiveException(101, "Archives spanning multiple disks are not supported.");
			}

			long cenStartDisk = ReadUInt64();
			long diskEntries = ReadUInt64();
			// Every central directory record takes at least 46 bytes of the archive.
			if (diskEntries < 0L || diskEntries > ArchiveStream.X() / 46L)
			{
				throw new ArchiveException(101, "Invalid number of entries in the Zip64 central directory.");
			}
			// EntryCount and CentralDirOffset from here replace the 16-bit and 32-bit values that
			// ReadCentralDirectory read from the end record.
			EntryCount = (int)diskEntries;
			ReadUInt64(); /* total entries */
			CentralDirOffset = ReadUInt64();

		}

		/// <summary>
		/// Returns the Zip64 extra data for the zip entry or an empty byte array if the
		/// header ID is not found.
		/// </summary>
		private byte[] ExtractZip64Extra()
		{
			// ID 1 is the Zip64 extended-information record; passing true also strips that record
			// from ExtraField.
			return FindExtraField(ExtraField, 1, true);
		}

		/// <summary>
		/// Extra data is a run of records, each a 2-byte ID and a 2-byte length followed by that
		/// many bytes. The loop skips records until the ID matches and returns a copy of the
		/// payload, or an empty array when the walk lands exactly on the end. With removeExtra set
		/// it also rebuilds the shared ExtraField without the record: for a 24-byte block whose
		/// first record has the wanted ID and length 16, ExtraField becomes the remaining 4 bytes.
		/// </summary>
		private byte[] FindExtraField(byte[] b, int id, bool removeExtra)
		{
			// An empty block has no records; a block shorter than one 4-byte record header is
			// rejected.
			if (b.Length == 0)
			    return new byte[0];
			  if (b.Length < 4)
			    throw new ArchiveException(101, "Invalid format for extra data.");

			  int off = 0;
			  while (true) {
			    if (off == b.Length)
			      return new byte[0];
			    // A record header cut off by the end of the block is rejected, as is a payload
			    // running past the end further down.
			    if (b.Length < off + 4)
			      throw new ArchiveException(101, "Invalid format for extra data.");
			    int sig = ReadUInt16At(b, off);
			    int len = ReadUInt16At(b, off + 2);
			    if (sig != id) {
			      off += 4 + len;
			      continue;
			    }

			    byte[] data = new byte[len];
			    if (off + 4 + len > b.Length)
			      throw new ArchiveException(101, "Unexpected end to extra data.");
			    Array.Copy(b, off + 4, data, 0, data.Length);
			    if (!removeExtra)
			      return data;

			    // The new array keeps the bytes before off and the bytes after the removed record,
			    // closing the gap.
			    ExtraField = new byte[b.Length - (data.Length + 4)];
			    Array.Copy(b, 0, ExtraField, 0, off);
			    Array.Copy(b, off + 4 + data.Length, ExtraField, off, ExtraField.Length -off);
			    return data;
			  }
		}

		/// <summary>
		/// Set local structures from the Zip64 extra data.
		/// </summary>
		/// <param name="jm">zip entry to modify</param>
		private void ApplyZip64Extra(EntryHeader jm)
		{
			// ExtraField is the hand-off with ExtractZip64Extra: it is loaded with the entry's
			// extra data, comes back without the Zip64 record, and that reduced block is stored
			// back on the entry. M(true) is called only when a Zip64 record was found.
			byte[] ih = jm.yM();
			ExtraField = ih; // Update header extra, so the field can be removed.
			byte[] extra = ExtractZip64Extra();
			ih = ExtraField;
			jm.MJ(ih);
			if (extra.Length != 0)
				jm.M(true);

			// Only the fields tested below that equal 0xFFFFFFFF have a value in the payload, in
			// this fixed order, so offset advances 8 per field present; with only the third field
			// saturated, its value is read from offset 0.
			int offset = 0;
			if (jm.K() == 0xffffffffL) {
				jm.L(ReadUInt64At(extra, offset));
				offset += 8;
			}
			if (jm.t() == 0xffffffffL)
			  {
			    jm.c(ReadUInt64At(extra, offset));
			    offset += 8;
			  }
			if (jm.yI() == 0xffffffffL)
			  {
			    jm.MN(ReadUInt64At(extra, offset));
			    offset += 8;
			  }
		}

		/// <summary>
		/// Read the sizes from a local Zip64 extra field.
		/// </summary>
		private EntryHeader ParseLocalZip64Extra(byte[] jm)
		{
			// Reads the two 8-byte values into a throwaway EntryHeader through L and c, in that
			// order; ValidateLocalHeader then takes its sizes from this header's t() and K().
			EntryHeader answer = new EntryHeader("dummy") ;
			ExtraField = jm;
			byte[] extra = ExtractZip64Extra();
			int offset = 0;

			answer.L(ReadUInt64At(extra, offset));
			offset += 8;
			answer.c(ReadUInt64At(extra, offset));
			offset += 8;

			// The local Zip64 payload must be exactly 16 bytes; a 24-byte payload, for example,
			// throws with [16] in the message.
			if (!(offset == extra.Length)) {
				throw new ArchiveException(101, "Invalid Zip64 Local Extra Data Header. [" + offset.ToString() + "]");
			}
			return answer;
		}

		/// <summary>
		/// Find the location of the central directory entry.
		/// </summary>
		internal long SeekCentralHeader(long location)
		{
			// Tests every offset from location down to 0, one byte at a time, and returns the
			// first offset whose four bytes match a central header signature. That is the highest
			// matching offset; -1 means none matched.
			long fsize = ArchiveStream.K();
			while (location >= 0L)
			{
				ArchiveStream.f(location);
				if (ReadUInt32() == 0x02014b50)
				{
					return location;
				}
				location--;
			}
			return -1L;
		}

		/// <summary>
		/// Find the location of the local file header offset.
		/// </summary>
		internal long FindLocalHeader(int index)
		{
			// Scans forward from offset 0 counting local header signatures and returns the offset
			// of the match whose zero-based count equals index, or -1. After a match, four more
			// bytes are skipped on top of the loop's own increment; index 2 returns the third
			// signature found.
			long fsize = ArchiveStream.K();
			int match = -1;
			for (long i = 0L; i < fsize - 4; i++)
			{
				ArchiveStream.f(i);
				if (ReadUInt32() == 0x04034b50)
				{
					match++;
					if (match == index)
					{
						return i;
					}
					i = i + 4;
				}
			}
			return -1L;
		}

		/// <summary>
		/// Finds and parses the central directory.
		/// </summary>
		internal void ReadCentralDirectory()
		{
			// The end record is at least 22 bytes and its comment at most 0xffff bytes, so the
			// backward search starts 22 bytes before X() and gives up beyond 0xffff + 22. Because
			// of the post-decrement, endLocation ends one byte before the matched record, and the
			// retry below searches from there.
			long endLocation = ArchiveStream.X() - 22L;
			do
			{
				if (endLocation < 0L || ArchiveStream.X() - endLocation > 0xffff + 22)
				{
					throw new ArchiveException(101, "The central directory was not found.");
				}
				ArchiveStream.f(endLocation--);
			} while (ReadUInt32() != 0x06054b50);
			// locationBak is the start of the matched record. The following fields sit at fixed
			// offsets from it: the 16-bit disk number right after the signature must be zero, the
			// entry count is at +10, the directory offset at +16 and the comment length at +20.
			long locationBak = ArchiveStream.K() - 4L;
			if (ReadUInt16() != 0)
			{
				throw new ArchiveException(101, "Archives spanning multiple disks are not supported.");
			}
			ArchiveStream.f(locationBak + 10L);
			EntryCount = ReadUInt16();

			ArchiveStream.f(locationBak + 16L);
			CentralDirOffset = ReadUInt32() & 0xffffffffL;

			// Either field at its maximum signals Zip64, and FindZip64EndRecord then replaces both
			// with 64-bit values.
			if (CentralDirOffset == 0xffffffffL || EntryCount == 0xffff) {
				NeedsZip64 = true;
				FindZip64EndRecord(locationBak);
			}

			// Passed to f again because FindZip64EndRecord reads from other offsets in between.
			ArchiveStream.f(locationBak + 20L);
			int length = ReadUInt16();
			if (length > 0) {
				ArchiveComment = ReadString(length, false);
			}

			ArchiveStream.f(CentralDirOffset);
			Entries = new EntryHeader[EntryCount];
			// retry allows one recovery. If the record at CentralDirOffset lacks the central
			// header signature, SeekCentralHeader searches back from just before the end record,
			// CentralDirOffset takes its result, and the same i is parsed again. A second
			// mismatch, or no signature found, throws.
			bool retry = false;
			for (int i = 0; i < EntryCount; i++)
			{
				long location = ArchiveStream.K();
				if (ReadUInt32() != 0x02014b50)
				{
					if (!retry)
					{
						retry = true;
						long real = SeekCentralHeader(endLocation);
						if (!(real < 0L))
						{
							CentralDirOffset = real;
							ArchiveStream.f(CentralDirOffset);
							i--;
							continue;
						}
					}
					throw new ArchiveException(101, "Wrong central directory signature.");
				}
				// Fields sit at fixed offsets from the record start: version needed at +6, then
				// flags, method, DOS time, CRC, sizes, name, extra and comment lengths, two
				// skipped 16-bit fields and external attributes. The local header offset is at
				// +42, ending the 46-byte fixed part that the name follows.
				ArchiveStream.f(location + 6L);
				int versionNeeded = ReadUInt16();
				ArchiveStream.f(location + 8L);
				int flags = ReadUInt16();
				// Bit 0 marks an encrypted entry; bit 11 (2048) says the name and comment are
				// UTF-8.
				bool encrypted = (flags & 1) == 1;
				bool useUTF8 = (flags & 2048) == 2048;
				int method = ReadUInt16();
				int dosTime = ReadUInt32();
				int crc = ReadUInt32();
				// Sizes and the header offset are masked to unsigned values. 0xFFFFFFFF in any of
				// them sets NeedsZip64 for the rest of the parse.
				long compressedSize = ReadUInt32() & 0xffffffffL;
				long uncompressedSize = ReadUInt32() & 0xffffffffL;
				int nameLength = ReadUInt16();
				int extraLen = ReadUInt16();
				int commentLen = ReadUInt16();
				ReadUInt16();
				ReadUInt16();
				int externalAttributes = ReadUInt32();
				ArchiveStream.f(location + 42L);
				long headerStart = ReadUInt32() & 0xffffffffL;
				if (headerStart == 0xffffffffL || compressedSize == 0xffffffffL || uncompressedSize == 0xffffffffL)
				{
					NeedsZip64 = true;
				}

				// A zero header offset after the first entry: locate the local header by scanning.
				if (headerStart == 0L && (retry || i > 0))
				{
					// K() is saved and passed back to f afterwards, so the name read that follows
					// is not affected by FindLocalHeader's scan.
					long position = ArchiveStream.K();
					long location3 = FindLocalHeader(i);
					if (!(location3 < 0L))
					{
						headerStart = location3;
					}
					ArchiveStream.f(position);
				}

				string nameString = ReadString(nameLength, useUTF8);
				EntryHeader yv = new EntryHeader(nameString);

				// For method 99 the method is not stored through q; MM(true) is called instead.
				if (method != 99)
				{
					yv.q(method);
				}
				else
				{
					yv.MM(true);
				}

				// The CRC was read as a signed int, so it is masked back to its unsigned 32-bit
				// value.
				yv.G(crc & 0xffffffffL);
				yv.L(uncompressedSize);
				yv.c(compressedSize);
				yv.ML(dosTime);

				yv.MV(encrypted);
				yv.Mx(flags);
				yv.MO(versionNeeded);
				yv.Md(externalAttributes);
				yv.Mr(i);
				yv.MN(headerStart);
				if (extraLen > 0)
				{
					byte[] ih = new byte[extraLen];
					ArchiveStream.d(ih, 0, extraLen);
					yv.MJ(ih);
					// NeedsZip64 stays set once any earlier record needed it, so later entries
					// also pass through ApplyZip64Extra. For them it reads values only for fields
					// equal to 0xFFFFFFFF; otherwise it just strips any Zip64 record from the
					// stored extra.
					if (NeedsZip64)
						ApplyZip64Extra(yv); // Update local data with header ZIP64 format for extra field.

					// With bit 6 (0x40) set, the payload of an extra record with ID 0x0017 is
					// given to Ma; an empty result is ignored.
					bool strongEncryption = (flags & 0x40) != 0;
					if (strongEncryption)
					{
						byte[] strongHeader = FindExtraField(ih, 0x0017, false);
						if (strongHeader != null && strongHeader.Length != 0)
						{
							yv.Ma(strongHeader);
						}
					}

					if (yv.n())
					{
						// Searches the unmodified ih without removal, so ExtraField stays as
						// ApplyZip64Extra left it.
						byte[] sdh = FindExtraField(ih, 0x9901, false);
						yv.MG(sdh);
						if (CryptoState == null)
						{
							CryptoState = new CryptoState();
						}
					}
					// Runs only when the entry has extra data; it can replace the name through s
					// with one found there.
					ReadUnicodePathExtra(yv);

				}
				// The comment follows the extra data in the record, so it is read last, and the
				// next iteration begins with whatever follows it.
				if (commentLen > 0)
				{
					yv.MB(ReadString(commentLen, useUTF8));
				}
				Entries[i] = yv;
			}

		}

		/// <summary>
		/// Finds and parses the central directory asynchronously.
		/// </summary>
		internal async Task ReadCentralDirectoryAsync()
		{
			// Follows the same steps as ReadCentralDirectory. Only the comment, name and extra
			// bytes are read through awaited calls; signature searches and fixed fields still use
			// the synchronous readers.
			long endLocation = ArchiveStream.X() - 22L;
			do
			{
				if (endLocation < 0L || ArchiveStream.X() - endLocation > 0xffff + 22)
				{
					throw new ArchiveException(101, "The central directory was not found.");
				}
				ArchiveStream.f(endLocation--);
			} while (ReadUInt32() != 0x06054b50);
			long locationBak = ArchiveStream.K() - 4L;
			if (ReadUInt16() != 0)
			{
				throw new ArchiveException(101, "Archives spanning multiple disks are not supported.");
			}
			ArchiveStream.f(locationBak + 10L);
			EntryCount = ReadUInt16();

			ArchiveStream.f(locationBak + 16L);
			CentralDirOffset = ReadUInt32() & 0xffffffffL;

			if (CentralDirOffset == 0xffffffffL || EntryCount == 0xffff) {
				NeedsZip64 = true;
				FindZip64EndRecord(locationBak);
			}

			ArchiveStream.f(locationBak + 20L);
			int length = ReadUInt16();
			if (length > 0) {
				ArchiveComment = await ReadStringAsync(length, false);
			}

			ArchiveStream.f(CentralDirOffset);
			Entries = new EntryHeader[EntryCount];
			bool retry = false;
			for (int i = 0; i < EntryCount; i++)
			{
				long location = ArchiveStream.K();
				if (ReadUInt32() != 0x02014b50)
				{
					if (!retry)
					{
						retry = true;
						long real = SeekCentralHeader(endLocation);
						if (!(real < 0L))
						{
							CentralDirOffset = real;
							ArchiveStream.f(CentralDirOffset);
							i--;
							continue;
						}
					}
					throw new ArchiveException(101, "Wrong central directory signature.");
				}
				ArchiveStream.f(location + 6L);
				int versionNeeded = ReadUInt16();
				ArchiveStream.f(location + 8L);
				int flags = ReadUInt16();
				bool encrypted = (flags & 1) == 1;
				bool useUTF8 = (flags & 2048) == 2048;
				int method = ReadUInt16();
				int dosTime = ReadUInt32();
				int crc = ReadUInt32();
				long compressedSize = ReadUInt32() & 0xffffffffL;
				long uncompressedSize = ReadUInt32() & 0xffffffffL;
				int nameLength = ReadUInt16();
				int extraLen = ReadUInt16();
				int commentLen = ReadUInt16();
				ReadUInt16();
				ReadUInt16();
				int externalAttributes = ReadUInt32();
				ArchiveStream.f(location + 42L);
				long headerStart = ReadUInt32() & 0xffffffffL;
				if (headerStart == 0xffffffffL || compressedSize == 0xffffffffL || uncompressedSize == 0xffffffffL)
				{
					NeedsZip64 = true;
				}

				// A zero header offset after the first entry: locate the local header by scanning.
				if (headerStart == 0L && (retry || i > 0))
				{
					long position = ArchiveStream.K();
					long location3 = FindLocalHeader(i);
					if (!(location3 < 0L))
					{
						headerStart = location3;
					}
					ArchiveStream.f(position);
				}

				string nameString = await ReadStringAsync(nameLength, useUTF8);
				EntryHeader yv = new EntryHeader(nameString);

				if (method != 99)
				{
					yv.q(method);
				}
				else
				{
					yv.MM(true);
				}

				yv.G(crc & 0xffffffffL);
				yv.L(uncompressedSize);
				yv.c(compressedSize);
				yv.ML(dosTime);

				yv.MV(encrypted);
				yv.Mx(flags);
				yv.MO(versionNeeded);
				yv.Md(externalAttributes);
				yv.Mr(i);
				yv.MN(headerStart);
				if (extraLen > 0)
				{
					byte[] ih = new byte[extraLen];
					await ArchiveStream.v(ih, 0, extraLen);
					yv.MJ(ih);
					if (NeedsZip64)
						ApplyZip64Extra(yv); // Update local data with header ZIP64 format for extra field.

					bool strongEncryption = (flags & 0x40) != 0;
					if (strongEncryption)
					{
						byte[] strongHeader = FindExtraField(ih, 0x0017, false);
						if (strongHeader != null && strongHeader.Length != 0)
						{
							yv.Ma(strongHeader);
						}
					}

					if (yv.n())
					{
						byte[] sdh = FindExtraField(ih, 0x9901, false);
						yv.MG(sdh);
						if (CryptoState == null)
						{
							CryptoState = new CryptoState();
						}
					}
					ReadUnicodePathExtra(yv);

				}
				if (commentLen > 0)
				{
					yv.MB(await ReadStringAsync(commentLen, useUTF8));
				}
				Entries[i] = yv;
			}
		}

		/// <summary>
		/// Applies the Unicode path extra field to the zip entry.
		/// </summary>
		private void ReadUnicodePathExtra(EntryHeader jm)
		{
			// Walks the stored extra data as records of a 2-byte tag and a 2-byte length, skipping
			// every record except tag 28789. For that tag the payload starts with a 1-byte field
			// and a 4-byte field. ArchiveHelpers.M gets offset i + 5 and length - 5, and the
			// result is decoded with ArchiveHelpers.R, the call ReadString uses for UTF-8 names,
			// then passed to s. A 12-byte payload gives 7 bytes of name.
			byte[] extra = jm.yM();
			int i = 0;
			while (i < extra.Length)
			{
				int tag = (extra[i] & 0xff) | ((extra[i + 1] << 8) & 0xff00);
				i = i + 2;
				int length = (extra[i] & 0xff) | ((extra[i + 1] << 8) & 0xff00);
				i = i + 2;
				switch (tag)
				{
					case 28789: {
						int fnType = 1;
						int headerType = 4;
						var rawData = ArchiveHelpers.M(extra, i + fnType + headerType, length - fnType - headerType);
						var name = ArchiveHelpers.R(rawData);
						jm.s(name);
						i += length;
						continue;
					}
				}
				i += length;
			}
		}

		/// <summary>
		/// Returns the entry at the given index.
		/// </summary>
		public EntryHeader GetEntry(int index)
		{
			return Entries[index];
		}

		/// <summary>
		/// Reports an error to the component and throws it unless it is ignored.
		/// </summary>
		protected internal void HandleError(bool ignore, ArchiveException error, int index)
		{
			// The one-element array lets FireError change the decision: ignore is the initial
			// value, and the error is thrown only if the array holds false afterwards. Callers
			// pass true only for the DOS time mismatch.
			bool[] ignoreError = new bool[1];
			ignoreError[0] = ignore;
			listener.FireError(error.mI(), 0, index, archivePath, ignoreError);
			if (!ignoreError[0])
			{
				throw error;
			}
		}

		/// <summary>
		/// Checks the local file header against the entry and returns the offset of the entry data.
		/// </summary>
		private long ValidateLocalHeader(EntryHeader entry, int index)
		{
			// Reads the local header at the entry's stored offset and compares its encryption bit,
			// method, DOS time, CRC and sizes with the central record, reporting each mismatch
			// through HandleError. It returns headerOffset + 30 + name length + extra length; a
			// header at 1000 with a 9-byte name and no extra gives 1039.
			long headerOffset = entry.yI();
			ArchiveStream.f(headerOffset);
			if (ReadUInt32() != 0x04034b50)
			{
				HandleError(false, new ArchiveException(101, "Wrong local header signature"), index);
			}
			ArchiveStream.f(headerOffset + 6L);
			int flags = ReadUInt16();
			if (entry.j() != ((flags & 1) == 1))
			{
				HandleError(false, new ArchiveException(101, "Encryption bit mismatch"), index);
			}
			if (entry.G() != ReadUInt16())
			{
				HandleError(false, new ArchiveException(101, "Compression method mismatch"), index);
			}
			// A local DOS time of zero is accepted whatever the central value is.
			long dosTime = ReadUInt32();
			if (dosTime != 0L && entry.yt() != dosTime)
			{
				HandleError(true, new ArchiveException(101, "Dos time mismatch"), index);
			}
			ArchiveStream.f(headerOffset + 26L);
			int nameLength = ReadUInt16();
			int extraLength = ReadUInt16();
			long dataOffset = headerOffset + 30L + nameLength + extraLength;
			long uncompressedSize = 0L;
			long compressedSize = 0L;
			// With bit 3 set, the CRC and sizes follow the data instead of sitting in this header,
			// so those checks are skipped.
			if ((flags & 8) == 8)
			{
				return dataOffset;
			}

			ArchiveStream.f(headerOffset + 14L);
			if (entry.q() != (ReadUInt32() & 0xffffffffL))
			{
				HandleError(false, new ArchiveException(101, "CRC mismatch"), index);
			}
			long compressed = ReadUInt32() & 0xffffffffL;
			long uncompressed = ReadUInt32() & 0xffffffffL;
			if (compressed != 0xffffffffL)
			{
				compressedSize = compressed;
			}
			if (uncompressed != 0xffffffffL)
			{
				uncompressedSize = uncompressed;
			}
			// When either local size is saturated, both sizes come from the local Zip64 extra
			// instead, which must hold exactly two 8-byte values.
			if (compressed == 0xffffffffL || uncompressed == 0xffffffffL)
			{
				ArchiveStream.f(headerOffset + 30L + nameLength);
				byte[] extra = new byte[extraLength];
				for (int i = 0; i < extraLength; i++)
				{
					extra[i] = ArchiveStream.v();
				}
				EntryHeader zip64 = ParseLocalZip64Extra(extra);
				compressedSize = zip64.t();
				uncompressedSize = zip64.K();
			}
			if (uncompressedSize != entry.K())
			{
				HandleError(false, new ArchiveException(101, "Decompressed size mismatch in local header"), index);
			}
			if (compressedSize != entry.t())
			{
				HandleError(false, new ArchiveException(101, "Compressed size mismatch in local header"), index);
			}
			return dataOffset;
		}

		/// <summary>
		/// Writes the lowest bytes of a value in little-endian order.
		/// </summary>
		private void WriteLittleEndian(ArchiveWriteStream stream, long value, int size)
		{
			// Only the lowest size bytes are written, low first; -1L with size 4 writes FF FF FF
			// FF, the saturated Zip64 marker.
			for (int i = 0; i < size; i++)
			{
				stream.BE((int)((value >> (8 * i)) & 0xff));
			}
		}

		/// <summary>
		/// Copies bytes from the archive to the output; a negative length copies to the end.
		/// </summary>
		private async Task CopyBytesAsync(ArchiveStream source, ArchiveWriteStream target, long length, ZipArchive zip)
		{
			if (copyBuffer == null)
				copyBuffer = new byte[2000]; // Keep a buffer for efficiency.

			// A negative length never reaches zero by subtraction, so it copies 2000-byte chunks
			// until a read returns fewer bytes than requested. A positive length shrinks per
			// chunk: 4500 copies 2000, 2000, then 500. Any short read ends the loop, even with
			// bytes still owed.
			long remain = length;
			int read = 0;
			while (remain != 0L)
			{
				// When a ZipArchive is given, ((IStateGuard)zip).q() is checked before every chunk
				// and a true result returns early; Nw(0) is awaited per chunk as well.
				if (zip != null)
				{
					if (((IStateGuard)zip).q())
					{
						return;
					}
					await zip.Nw(0);
				}
				int toRead = !(remain <= 2000L && remain > -1L) ? 2000 : (int)remain;
				read = await source.v(copyBuffer, 0, toRead);
				await target.k(copyBuffer, 0, read);
				remain = read == toRead ? remain - toRead : 0L;
			}
		}

		/// <summary>
		/// Delete entries from the archive.
		/// </summary>
		public async Task RemoveEntriesAsync(bool[] keepFlags, ZipArchive entrySource)
		{
			// Runs only when ArchiveStream.d() is true; otherwise it throws before anything is
			// written.
			if (!ArchiveStream.d())
			{
				throw new System.IO.IOException("Delete is not currently supported for in-memory archives.");
			}
			// Output goes to a temporary file that later replaces the file at archivePath.
			ArchiveFile f = ArchiveFile.R("ipwz", "tmp");
			ArchiveWriteStream bufferStream = new ArchiveWriteStream(f);

			ArchiveStream.f(0L);
			long[] bytesec = new long[Entries.Length];
			long nextOffset = 0L;
			int dirCount = 0;

			// Each entry's span runs from its header offset to the next entry's, or to
			// CentralDirOffset for the last entry, so entries must be stored in directory order
			// with nothing between them. A false keepFlags value copies the span and records its
			// new offset in bytesec; a true value passes over it. With delete events enabled,
			// entrySource.q may change the flag first.
			for (int i = 0; i < Entries.Length; i++)
			{
				long length;
				if (i == Entries.Length - 1)
				{
					length = CentralDirOffset - Entries[i].yI();
				}
				else
				{
					length = Entries[i + 1].yI() - Entries[i].yI();
				}
				if (entrySource.GetEnableDeleteFileEvents())
				{
					bool[] flag = new bool[] { keepFlags[i] };
					entrySource.q(i, flag);
					keepFlags[i] = flag[0];
				}
				if (!keepFlags[i])
				{
					dirCount++;
					await CopyBytesAsync(ArchiveStream, bufferStream, length, entrySource);

					// If the guard reports true after a copy, the temporary stream gets BN, f gets
					// mP, and the method returns without replacing the archive.
					if (((IStateGuard)entrySource).q())
					{
						bufferStream.BN();
						f.mP();
						return;
					}

					bytesec[i] = nextOffset;
					nextOffset = nextOffset + length;
				}
				else
				{
					// d is given int values, so long spans are passed over in pieces of at most
					// 1,000,000,000 bytes.
					long remain = length;
					int chunk = 1000000000;
					while (remain > chunk)
					{
						ArchiveStream.d(chunk);
						remain -= chunk;
					}
					ArchiveStream.d((int)remain);
				}
				if (entrySource.GetEnableDeleteFileEvents())
				{
					entrySource.FI(i);
				}
			}

			// Reading continues at CentralDirOffset, where the last span ended, so each original
			// central record is consumed in turn.
			int dirSize = 0;
			// Now add central directory.
			for (int i = 0; i < Entries.Length; i++)
			{
				long start = ArchiveStream.K();
				ArchiveStream.f(start + 28L);
				int fileLen = ReadUInt16();
				ArchiveStream.f(start + 32L);
				int comLen = ReadUInt16();
				ArchiveStream.f(start + 30L);
				int xLen = ReadUInt16();
				ArchiveStream.f(start);

				// Records of dropped entries are passed over whole: 46 fixed bytes plus the name,
				// comment and extra lengths read from +28, +32 and +30.
				if (keepFlags[i])
				{
					ArchiveStream.d(46);
					ArchiveStream.d(fileLen + comLen + xLen);
					continue;
				}

				// Each field above 0xFFFFFFFE needs 8 bytes in a new Zip64 record, plus 4 for that
				// record's ID and length; a compressed size of 5,000,000,000 alone gives 12.
				int extensions = 0 ;
				if (Entries[i].t() > 0xFFFFFFFEL)
					extensions += 8 ;

				if (Entries[i].K() > 0xFFFFFFFEL)
					extensions += 8 ;

				if (bytesec[i] > 0xFFFFFFFEL)
					extensions += 8 ;

				if (extensions > 0)
					extensions += 4;

				// The 30 bytes copied run from the signature through the name length. The extra
				// length is written fresh, counting the new Zip64 record and the entry's stored
				// extra, from which ApplyZip64Extra removed the old Zip64 record.
				await CopyBytesAsync(ArchiveStream, bufferStream, 30L, null);
				WriteLittleEndian(bufferStream, extensions + Entries[i].yM().Length, 2); // extra field length
				ArchiveStream.d(2);
				// The next 10 bytes, from comment length through external attributes, are kept.
				// The old 4-byte header offset is replaced by the entry's new offset from bytesec,
				// or FF FF FF FF when that offset goes into the Zip64 record.
				await CopyBytesAsync(ArchiveStream, bufferStream, 10L, null);
				if (bytesec[i] > 0xFFFFFFFEL)
					WriteLittleEndian(bufferStream, -1L, 4);
				else
					WriteLittleEndian(bufferStream, bytesec[i], 4);
				ArchiveStream.d(4);
				await CopyBytesAsync(ArchiveStream, bufferStream, fileLen, null);

				// The record has ID 1, with uncompressed size, compressed size and header offset
				// in that order, each present only when above 0xFFFFFFFE.
				if (extensions > 0)
				{
					WriteLittleEndian(bufferStream, 1L, 2);
					WriteLittleEndian(bufferStream, extensions - 4, 2);
					if (Entries[i].K() > 0xFFFFFFFEL)
						WriteLittleEndian(bufferStream, Entries[i].K(), 8); // uncompressed size
					if (Entries[i].t() > 0xFFFFFFFEL)
						WriteLittleEndian(bufferStream, Entries[i].t(), 8); // compressed size
					if (bytesec[i] > 0xFFFFFFFEL)
						WriteLittleEndian(bufferStream, bytesec[i], 8); // header offset
				}

				bufferStream.BE(Entries[i].yM());
				ArchiveStream.d(xLen);
				await CopyBytesAsync(ArchiveStream, bufferStream, comLen, null);

				// dirSize sums the lengths as written, since the new extra length can differ from
				// the original.
				dirSize += 46 + fileLen + comLen + Entries[i].yM().Length + extensions;
			}

			// The record after the directory decides the tail: a Zip64 end record is rewritten
			// first, then the ordinary end record.
			int signature = ReadUInt32();
			if (signature == 0x06064B50)
			{
				NeedsZip64 = true;
			}
			if (NeedsZip64)
			{
				// Write zip64 end-of-central-directory record.
				WriteUInt32(signature, bufferStream);
				// The 20 bytes after the signature, from the record size through the two disk
				// numbers, are kept. The two entry counts, the directory size and the directory
				// offset are written new, and the old 32 bytes are skipped.
				await CopyBytesAsync(ArchiveStream, bufferStream, 20L, null);
				WriteLittleEndian(bufferStream, dirCount, 8);
				WriteLittleEndian(bufferStream, dirCount, 8);
				WriteLittleEndian(bufferStream, dirSize, 8);
				WriteLittleEndian(bufferStream, nextOffset, 8);
				ArchiveStream.d(32);

				// The locator's signature and disk number are kept, and its 8-byte pointer becomes
				// nextOffset + dirSize, where the Zip64 end record now starts. Its disk count is
				// then copied.
				await CopyBytesAsync(ArchiveStream, bufferStream, 8L, null);
				WriteLittleEndian(bufferStream, nextOffset + dirSize, 8);
				ArchiveStream.d(8);

				await CopyBytesAsync(ArchiveStream, bufferStream, 4L, null);
				signature = ReadUInt32();
			}

			WriteUInt32(signature, bufferStream);
			await CopyBytesAsync(ArchiveStream, bufferStream, 4L, null);

			// The 16-bit counts saturate: any count over 65534, such as 70000, is written as
			// 65535, both for this disk and in total.
			int count = dirCount;
			if (count > 65534) count = 65535;

			for (int ctr = 0; ctr < 2; ctr++) {
				WriteLittleEndian(bufferStream, count, 2);
			}

			WriteLittleEndian(bufferStream, dirSize, 4);	//Directory length
			// With Zip64, the 32-bit directory offset is written as FF FF FF FF and the real one
			// lives in the Zip64 record.
			if (NeedsZip64)
				WriteLittleEndian(bufferStream, -1L, 4);
			else
				WriteLittleEndian(bufferStream, nextOffset, 4);	// Central directory offset

			// Skips the old counts, size and offset (12 bytes), then copies the comment length and
			// comment to the end using a negative length.
			ArchiveStream.d(12);

			await CopyBytesAsync(ArchiveStream, bufferStream, -1L, null);

			bufferStream.BN();

			// The original is closed before it is replaced. When GetInheritPermissions is false,
			// target.mP() must succeed first or an IOException is thrown.
			ArchiveStream.u();

			bool copy = entrySource.GetInheritPermissions();
			ArchiveFile target = new ArchiveFile(archivePath);
			if (!copy && !target.mP())
			{
				throw new System.IO.IOException("Unable to overwrite file " + archivePath + ".");
			}
			ReplaceFile(f, target, copy);
			ArchiveStream = new ArchiveStream(target, "r");

			// Re-reading resets Entries, EntryCount and CentralDirOffset to the rewritten layout,
			// so later indexes follow the new file.
			await ReadCentralDirectoryAsync(); // Read it back in.
		}

		/// <summary>
		/// Save the archive, copying unchanged entries and rewriting the selected ones.
		/// </summary>
		public async Task SaveEntriesAsync(bool[] keepFlags, ObjectList entries, ZipArchive entrySource)
		{
			// Uses the same temporary-file rewrite as RemoveEntriesAsync, but keeps every entry. A
			// false keepFlags value copies the entry's bytes unchanged; a true value writes it
			// again through an EntryStreamWriter on the temporary stream.
			if (!ArchiveStream.d())
			{
				throw new System.IO.IOException("Delete is not currently supported for in-memory archives.");
			}
			ArchiveFile f = ArchiveFile.R("ipwz", "tmp");
			ArchiveWriteStream bufferStream = new ArchiveWriteStream(f);

			ArchiveStream.f(0L);
			long[] bytesec = new long[Entries.Length];
			long nextOffset = 0L;
			int dirCount = 0;

			for (int i = 0; i < Entries.Length; i++)
			{
				long length;
				if (i == Entries.Length - 1)
				{
					length = CentralDirOffset - Entries[i].yI();
				}
				else
				{
					length = Entries[i + 1].yI() - Entries[i].yI();
				}
				if (!keepFlags[i])
				{
					dirCount++;
					await CopyBytesAsync(ArchiveStream, bufferStream, length, entrySource);

					if (((IStateGuard)entrySource).q())
					{
						bufferStream.BN();
						f.mP();
						return;
					}

					bytesec[i] = nextOffset;
					nextOffset = nextOffset + length;
					continue;
				}

				dirCount++;
				long remain = length;
				// The old span is passed over in int-sized pieces of at most 100,000,000 bytes
				// before the replacement is written.
				int chunk = 100000000;
				while (remain > chunk)
				{
					ArchiveStream.d(chunk);
					remain -= chunk;
				}
				ArchiveStream.d((int)remain);

				EntryStreamWriter writer = new EntryStreamWriter((StreamWrapper)bufferStream, entrySource.CreateCompressor(), EncodingName);
				writer.JF(false);
				// JP(true) is called when Ms() exceeds 4,200,000,000 or the entry count reaches
				// 65534.
				if (((IStateGuard)entrySource).Ms() > 4200000000L)
					writer.JP(true);
				if (!(entrySource.GetEntries().Count < 65534))
					writer.JP(true);

				// An entry whose IEntry MM() differs from the stored X() counts as renamed and is
				// rebuilt through CreateEntryHeaderAsync. Otherwise the stored header is cloned
				// with yF and updated from the handle, and its compressed bytes are copied raw
				// after the header that JS writes.
				bool renamed = false;
				if (!((IEntry)entries[i]).MM().Equals(Entries[i].X()))
				{
					renamed = true;
				}

				EntryHeader entry = null;
				if (!renamed)
				{
					NativeZipHandle header = (NativeZipHandle)entries[i];
					entry = (EntryHeader)Entries[i].yF();
					CopyEntryAttributes(header, entry);

					long headerOffset = Entries[i].yI();
					long compressedSize = Entries[i].t();
					ArchiveStream.f(headerOffset + 26L);
					// The data starts after the 30-byte local header plus the name and extra
					// lengths at +26 and +28.
					long dataOffset = headerOffset + 30L + ReadUInt16() + ReadUInt16();

					await writer.JS(entry);
					ArchiveStream.f(dataOffset);
					await CopyBytesAsync(ArchiveStream, bufferStream, compressedSize, entrySource);
					// headerOffset + length is where the next entry's span begins, so the
					// following iteration resumes there.
					ArchiveStream.f(headerOffset + length);
					await writer.M();
				}
				else
				{
					entry = await entrySource.CreateEntryHeaderAsync(
						((IEntry)entries[i]).K(), ((IEntry)entries[i]).MM(),
						((IEntry)entries[i]).h(), ((IEntry)entries[i]).d(),
						((IEntry)entries[i]).MB(), TimeConverter.u(((IEntry)entries.p(i)).G()),
						writer, ((IEntry)entries[i]).MY(),
						((IEntry)entries[i]).Mh(),
						((IEntry)entries[i]).q(), ((IEntry)entries[i]).c(),
						((IEntry)entries[i]).M(), ((IEntry)entries[i]).Mr());

					((IEntry)entrySource.GetEntries()[i]).i(entry.q());
				}
				// nextOffset advances by t(), the 30-byte fixed local header, the encoded name and
				// extra, 20 more when c() is true, and the new entry's yI() and yR().
				if (!((IStateGuard)entrySource).q())
				{
					Entries[i] = entry;
					bytesec[i] = nextOffset;
					nextOffset += entry.t();
					nextOffset += 30 + EncodeName(Entries[i].X()).Length + Entries[i].yM().Length + (Entries[i].c() ? 20 : 0);
					nextOffset += entry.yI();
					nextOffset += entry.yR();
				}
			}

			int dirSize = 0;
			byte[] filename, extra, comment;
			EntryHeader zipEntry;

			// The directory is written from Entries rather than copied. The original records are
			// consumed in step, so reading reaches the original tail records afterwards.
			for (int i = 0; i < Entries.Length; i++) {
				zipEntry = Entries[i];
				int extensions = 0;
				int method = zipEntry.G();
				WriteUInt32(0x02014b50, bufferStream);
				WriteUInt16(zipEntry.yE(), bufferStream); // Version made by.
				WriteUInt16(zipEntry.yE(), bufferStream); // Version needed to extract.
				WriteUInt16(GetGeneralPurposeFlags(zipEntry), bufferStream); // General purpose bit flag.
				WriteUInt16(method, bufferStream); // Compression method.
				WriteUInt32(zipEntry.yt(), bufferStream);
				WriteUInt32((int)zipEntry.q(), bufferStream);

				long len = zipEntry.t();
				// Saturated 32-bit sizes are written as FF FF FF FF and add 8 bytes each to the
				// Zip64 record; the header offset adds 8 more when above 0xFFFFFFFE.
				if (len > 0xFFFFFFFEL) {
					WriteUInt32(-1, bufferStream);
					extensions += 8;
				} else {
					WriteUInt32((int)len, bufferStream);
				}
				len = zipEntry.K();
				if (len > 0xFFFFFFFEL) {
					WriteUInt32(-1, bufferStream);
					extensions += 8;
				} else {
					WriteUInt32((int)len, bufferStream);
				}
				if (bytesec[i] > 0xFFFFFFFEL) {
					extensions += 8;
				}
				if (extensions > 0) {
					extensions += 4;
				}
				filename = EncodeName(zipEntry.X());
				WriteUInt16(filename.Length, bufferStream);

				extra = zipEntry.yM();
				WriteUInt16(extra.Length + extensions, bufferStream); // extra field length
				comment = EncodeName(zipEntry.yq());
				WriteUInt16(comment.Length, bufferStream);
				WriteUInt16(0, bufferStream); // Disk number start.
				WriteUInt16(zipEntry.yv() ? 1 : 0, bufferStream); // Internal file attribute.
				// A name ending in '/' must have bit 0x10 set in its external attributes, or the
				// rewrite stops with an IOException.
				if (zipEntry.X().EndsWith("/", StringComparison.Ordinal) && (zipEntry.yG() & 0x10) == 0) {
					throw new System.IO.IOException("Mismatch in directory attribute.");
				}
				WriteUInt32(zipEntry.yG(), bufferStream); // External file attribute.
				if (bytesec[i] > 0xFFFFFFFEL) {
					WriteUInt32(-1, bufferStream);
				} else {
					WriteUInt32((int)bytesec[i], bufferStream);
				}
				await bufferStream.k(filename, 0, filename.Length);

				// Reads the original record's lengths, then passes over its fixed part and name
				// now, and its extra and comment below, keeping the source aligned for the tail
				// copy.
				long centralStart = ArchiveStream.K();
				ArchiveStream.f(centralStart + 28L);
				int nameLength = ReadUInt16();
				ArchiveStream.f(centralStart + 32L);
				int commentLength = ReadUInt16();
				ArchiveStream.f(centralStart + 30L);
				int extraLength = ReadUInt16();
				ArchiveStream.f(centralStart + 42L);
				ArchiveStream.d(4);
				ArchiveStream.d(nameLength);
				if (extensions > 0) {
					WriteLittleEndian(bufferStream, 1L, 2);
					WriteLittleEndian(bufferStream, extensions - 4, 2);
					if (Entries[i].K() > 0xFFFFFFFEL) {
						WriteLittleEndian(bufferStream, Entries[i].K(), 8);
					}
					if (Entries[i].t() > 0xFFFFFFFEL) {
						WriteLittleEndian(bufferStream, Entries[i].t(), 8);
					}
					if (bytesec[i] > 0xFFFFFFFEL) {
						WriteLittleEndian(bufferStream, bytesec[i], 8);
					}
				}

				bufferStream.BE(Entries[i].yM());
				ArchiveStream.d(extraLength);
				bufferStream.BE(comment);
				ArchiveStream.d(commentLength);

				dirSize += 46 + filename.Length + comment.Length + Entries[i].yM().Length + extensions;
			}
			// With Zip64, the 24 bytes copied cover the signature and the fields
			// RemoveEntriesAsync keeps after it. Counts, size and offset are rewritten as there,
			// and the locator pointer becomes nextOffset + dirSize.
			if (NeedsZip64) {
				await CopyBytesAsync(ArchiveStream, bufferStream, 24L, null);
				WriteLittleEndian(bufferStream, dirCount, 8);
				WriteLittleEndian(bufferStream, dirCount, 8);
				WriteLittleEndian(bufferStream, dirSize, 8);
				WriteLittleEndian(bufferStream, nextOffset, 8);
				ArchiveStream.d(32);

				await CopyBytesAsync(ArchiveStream, bufferStream, 8L, null);
				// Update it.
				WriteLittleEndian(bufferStream, nextOffset + dirSize, 8);
				ArchiveStream.d(8);

				await CopyBytesAsync(ArchiveStream, bufferStream, 4L, null);
			}

			// Copies the end record's signature and disk numbers, then writes the same saturating
			// counts, size and offset as RemoveEntriesAsync.
			await CopyBytesAsync(ArchiveStream, bufferStream, 8L, null);

			int count = dirCount;
			if (count > 65534) count = 65535;
			for (int ctr = 0; ctr < 2; ctr++) {
				WriteLittleEndian(bufferStream, count, 2);
			}

			WriteLittleEndian(bufferStream, dirSize, 4);    /// length of dir
			if (NeedsZip64)
				WriteLittleEndian(bufferStream, -1L, 4);
			else
				WriteLittleEndian(bufferStream, nextOffset, 4);    /// offset of dir

			ArchiveStream.d(12);

			await CopyBytesAsync(ArchiveStream, bufferStream, -1L, null);

			bufferStream.BN();

			ArchiveStream.u();

			ArchiveFile target = new ArchiveFile(archivePath);
			bool copy = entrySource.GetInheritPermissions();
			if (!copy && !target.mP())
			{
				throw new System.IO.IOException("Unable to overwrite file " + archivePath + ".");
			}
			ReplaceFile(f, target, copy);
			ArchiveStream = new ArchiveStream(target, "r");
			await ReadCentralDirectoryAsync(); // Read it back in.
		}

		private void CopyEntryAttributes(NativeZipHandle jn, EntryHeader jm)
		{
			// Copies each handle value onto the cloned header; the handle's G() time passes
			// through TimeConverter.u before MK.
			jm.G(jn.MV());
			jm.L(jn.Ms());
			jm.c(jn.L());
			jm.MK(TimeConverter.u(jn.G()));
			jm.s(jn.K());
			jm.Md(jn.h());
			jm.MB(jn.d());
			jm.h(jn.c());
			jm.MY(jn.MY());
		}

		/// <summary>
		/// Replaces the target file with the source file, by copying or by renaming.
		/// </summary>
		private void ReplaceFile(ArchiveFile source, ArchiveFile target, bool copy)
		{
			// In copy mode the bytes overwrite the existing target path and the temporary file is
			// deleted; otherwise source.M(target) is used after the caller's mP() call on the
			// target.
			if (copy)
			{
				System.IO.File.Copy(source.EJ(), target.EJ(), true);
				System.IO.File.Delete(source.EJ());
			}
			else
			{
				source.M(target);
			}
		}

		private int GetGeneralPurposeFlags(EntryHeader entry)
		{
			// A ys() value of -1 means no stored flags, so the flags are rebuilt with only bit 0,
			// set when entry.j() is true.
			if (entry.ys() != -1)
			{
				return entry.ys();
			}
			int flags = 0;
			if (entry.j())
			{
				flags |= 1;
			}
			return flags;
		}

		protected internal void WriteUInt16(int value, ArchiveWriteStream stream)
		{
			// Writes the low byte first. WriteUInt32 combines two of these, so -1 becomes FF FF FF
			// FF and any value keeps only its low 32 bits.
			stream.BE(value & 0xff);
			stream.BE((value >> 8) & 0xff);
		}

		protected internal void WriteUInt32(int value, ArchiveWriteStream stream)
		{
			WriteUInt16(value, stream);
			WriteUInt16(value >> 16, stream);
		}

		private byte[] EncodeName(string name)
		{
			try
			{
				// An empty EncodingName selects ArchiveHelpers.K; otherwise the name goes to s
				// with the encoding name. An ArchiveException from either becomes an IOException
				// naming the encoding.
				if (EncodingName.Equals(""))
				{
					return ArchiveHelpers.K(name);
				}
				return ArchiveHelpers.s(name, EncodingName);
			}
			catch (ArchiveException)
			{
				throw new System.IO.IOException("Invalid encoding " + EncodingName + ".");
			}
		}

		/// <summary>
		/// Opens a stream that decrypts and decompresses the entry data.
		/// </summary>
		public StreamWrapper OpenEntryStream(int index)
		{
			// Entries is null after CloseArchive, or after a reload whose directory read failed,
			// and both give error 199.
			if (Entries == null)
			{
				throw new ArchiveException(199, "Zip file has closed");
			}
			EntryHeader entry = GetEntry(index);
			// ValidateLocalHeader both checks the header and supplies the data offset;
			// PartialStreamSource then covers t() bytes from there over the shared ArchiveStream.
			long dataOffset = ValidateLocalHeader(entry, index);
			int method = entry.s();
			StreamWrapper stream = new PartialStreamSource(ArchiveStream, dataOffset, entry.t());
			// Decryption sits beneath decompression: n() selects WinZipAesStream with the shared
			// CryptoState, yB() selects LegacyDecryptStream, and anything else gets
			// PkzipDecryptStream. An empty password fails before any of them is built.
			if (entry.j())
			{
				if (Password.Length == 0)
				{
					throw new ArchiveException(105, "A password is required, but was not supplied.");
				}
				if (entry.n())
				{
					stream = new WinZipAesStream(stream, Password, entry.yy(), entry.t(), CryptoState);
				}
				else if (entry.yB())
				{
					stream = new LegacyDecryptStream(stream, Password, entry.t(), entry.q(), entry.K());
				}
				else
				{
					stream = new PkzipDecryptStream(stream, Password, entry.q(), entry.yt());
				}
			}
			// checkCrc is the negation of L(); the CRC is masked and cast to int, which keeps its
			// 32 bits unchanged.
			bool checkCrc = !entry.L();
			// Method numbers choose the decoder: 0 stored, 8 Inflater, 9 Deflate64Inflater, 98
			// PpmdDecoder, 12 Bzip2Decoder; any other value throws 199.
			switch (method)
			{
				case 0:
					return new StoredStream(stream, (int)(entry.q() & 0xffffffffL), checkCrc);
				case 8:
					return new InflateStream(stream, new Inflater(), 4096, (int)(entry.q() & 0xffffffffL), checkCrc);
				case 9:
					return new InflateStream(stream, new Deflate64Inflater(), 4096, (int)(entry.q() & 0xffffffffL), checkCrc);
				case 98:
					return new InflateStream(stream, new PpmdDecoder(entry.t()), 4096, (int)(entry.q() & 0xffffffffL), checkCrc);
				case 12:
					return new Bzip2Stream(stream, new Bzip2Decoder(), 4096, (int)(entry.q() & 0xffffffffL), checkCrc);
				default:
					throw new ArchiveException(199, "Unsupported compression method");
			}
		}

		public virtual void CloseArchive()
		{
			// After Suspend, u() has already been called, so it is skipped here. Entries is
			// cleared either way, which makes OpenEntryStream throw.
			if (!suspended)
			{
				ArchiveStream.u();
			}
			Entries = null;
		}

		/// <summary>
		/// Closes the file and remembers its modification time.
		/// </summary>
		public void Suspend()
		{
			// lastModified is recorded only when ArchiveStream.d() is true; otherwise it keeps its
			// earlier value.
			ArchiveStream.u();
			suspended = true;
			if (!ArchiveStream.d())
			{
				return;
			}
			lastModified = new ArchiveFile(archivePath).mH();
		}

		public void Resume()
		{
			// When not suspended, u() is called here instead. Either way lastModified returns to
			// 0, so a later reload sees a change unless mH() returns 0.
			if (suspended)
			{
				suspended = false;
			}
			else
			{
				ArchiveStream.u();
			}
			lastModified = 0L;
		}

		/// <summary>
		/// Reopens the file and reads the central directory again if the file has changed.
		/// </summary>
		public void ReloadIfChanged()
		{
			// Acts only when ArchiveStream.d() is true. A new ArchiveStream is opened on
			// archivePath, and the directory is re-read only when mH() differs from lastModified.
			// Entries is cleared first, so after an IOException the new stream is closed and
			// Entries stays null.
			if (!ArchiveStream.d())
			{
				return;
			}
			suspended = false;
			ArchiveFile f = new ArchiveFile(archivePath);
			ArchiveStream = new ArchiveStream(f, "r");
			if (lastModified != new ArchiveFile(archivePath).mH())
			{
				Entries = null;
				try
				{
					ReadCentralDirectory();
				}
				catch (IOException e)
				{
					ArchiveStream.u();
					throw e;
				}
			}
		}

		/// <summary>
		/// Reopens the file and reads the central directory again if the file has changed.
		/// </summary>
		public async Task ReloadIfChangedAsync()
		{
			// Mirrors ReloadIfChanged, re-reading with ReadCentralDirectoryAsync.
			if (!ArchiveStream.d())
			{
				return;
			}
			suspended = false;
			ArchiveFile f = new ArchiveFile(archivePath);
			ArchiveStream = new ArchiveStream(f, "r");
			if (lastModified != new ArchiveFile(archivePath).mH())
			{
				Entries = null;
				try
				{
					await ReadCentralDirectoryAsync();
				}
				catch (IOException e)
				{
					ArchiveStream.u();
					throw e;
				}
			}
		}

		public bool HasChangedOnDisk()
		{
			// Returns false when ArchiveStream.d() is false; otherwise compares mH() with the
			// value Suspend saved, which is 0 after Resume.
			if (!ArchiveStream.d())
			{
				return false;
			}
			return lastModified != new ArchiveFile(archivePath).mH();
		}
	}

}
