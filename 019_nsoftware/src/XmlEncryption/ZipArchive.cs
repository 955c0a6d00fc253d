/*
 * Reads and rewrites ZIP archives, including the Zip64 forms, from a file, a byte array or a
 * stream. ReadCentralDirectory (or its async twin) finds the end record near the end of the data,
 * follows Zip64 records if markers appear, and fills entries from the central directory headers.
 * OpenEntryStream uses one of those entries to check its local header and stack decryption and
 * decompression streams over the stored bytes. RemoveEntriesAsync and SaveAsync copy kept data
 * into a temporary file, rebuild the central directory and end records with recomputed offsets,
 * replace the archive file and read it again. BeginUpdate, CancelUpdate, Refresh and
 * HasPendingChanges share updateInProgress and lastWriteTime to decide when the reader is closed
 * and when the directory must be reread.
 */
using System;
using System.IO;

namespace XmlEncryption{
	/// <summary>
	/// None of the constructors parse anything, so ReadCentralDirectory or
	/// ReadCentralDirectoryAsync must run before GetEntry, OpenEntryStream or either rewrite
	/// method, all of which index into entries.
	/// </summary>
	internal class ZipArchive {

	internal ArchiveReader ArchiveStreamHandle;
	/// <summary>
	/// Set here for large files, by the directory readers when any 32-bit field holds its all-ones
	/// marker, and by RemoveEntriesAsync on a Zip64 end record; the rewrites use it to decide
	/// whether Zip64 end structures and an all-ones offset are written.
	/// </summary>
	protected internal bool IsZip64 = false;
	/// <summary>
	/// Only ReadZip64EndRecord consults this: when true it skips the total-disk check and the
	/// version-needed limit of 45, while every other check still throws.
	/// </summary>
	private bool lenientChecks = false;

	/// <summary>
	/// Kept in central directory order, so an entry's array index is also its header index; it is
	/// null before the first read and after Close.
	/// </summary>
	internal ZipEntry[] entries;
	/// <summary>
	/// Created the first time an entry passes the G() test and then shared by every
	/// AesDecryptStream this instance opens.
	/// </summary>
	internal EncryptionData encryptionData = null;
	private IErrorHandler errorHandler;

	/// <summary>
	/// Byte offset of the first central directory header; the rewrites also treat it as the end of
	/// the last entry's local data.
	/// </summary>
	internal long centralDirectoryOffset = 0;
	    internal string textEncodingName = "";

	/// <summary>
	/// Allocated at 2000 bytes on the first CopyStreamAsync call and reused by later calls.
	/// </summary>
	private byte[] copyBuffer;
	/// <summary>
	/// The bytes are kept as given; OpenEntryStream throws code 105 for an encrypted entry while
	/// this array is empty.
	/// </summary>
	public virtual void SetPassword(byte[] value) {
		password=value;
	}

	internal string archiveComment = "";
	internal string archivePath = "";


	private bool leaveOpen = false;

	protected internal byte[] password = new byte[0];

	/// <summary>
	/// Holds -1 until a directory is read; it then sizes entries and bounds the header loop.
	/// </summary>
	public int entryCount = -1;
	/// <summary>
	/// Scratch slot for FindExtraField: when remove is set, it is replaced by the input bytes minus
	/// the matched record, and callers read the trimmed result back from here.
	/// </summary>
	internal byte[] extraFieldData = null;
	/// <summary>
	/// Value of r() on the archive file taken by BeginUpdate; Refresh and HasPendingChanges compare
	/// it with a fresh r() value, and CancelUpdate resets it to 0.
	/// </summary>
	private long lastWriteTime = 0;
	private bool updateInProgress = false;

	public ZipArchive(IErrorHandler handler) {
		errorHandler = handler;
	}

	/// <summary>
	/// 4294967295 is the largest unsigned 32-bit value, so when b() exceeds it, Zip64 handling is
	/// switched on before any record is read.
	/// </summary>
	public ZipArchive(string path, string encoding, IErrorHandler handler, bool lenient) : this (handler) {
		lenientChecks = lenient;
		textEncodingName = encoding;
		archivePath = path;
		ArchiveFile file = new ArchiveFile(path);
		if (file.b() > 4294967295L) {
			IsZip64 = true;
		}

		ArchiveStreamHandle = new ArchiveReader(file, "r");
	}

	/// <summary>
	/// archivePath stays empty here and in the stream constructor, while the rewrite, refresh and
	/// change-check methods build an ArchiveFile from archivePath.
	/// </summary>
	public ZipArchive(byte[] data, string encoding, IErrorHandler handler, bool lenient) : this (handler) {
		lenientChecks = lenient;
		textEncodingName = encoding;
		archivePath = "";
		this.ArchiveStreamHandle = new ArchiveReader(data);
	}

	public ZipArchive(ByteStream stream, string encoding, IErrorHandler handler, bool lenient) : this (handler) {
		lenientChecks = lenient;
		textEncodingName = encoding;
		archivePath = "";
		ArchiveStreamHandle = new ArchiveReader(stream);
	}

	public void SetLeaveOpen(bool value) {
		this.leaveOpen = value;
	}

	/// <summary>
	/// Assembles count bytes, least significant first, by walking from the last byte back to the
	/// first; for bytes 34 12 and count 2, result becomes 0x12 and then 0x1234.
	/// </summary>
	private static long ReadLittleEndian(byte[] data, int offset, int count) {
		if (offset > data.Length - (count - 1)) {
			throw new System.IO.IOException("Internal out of bounds error in ParseLeShort.");
		}
		long result = 0;

		for (int index = count - 1; index >= 0; index--) {
			result = (result << 8) | (data[offset + index] & 0xFF);
		}
		return result;
	}

	public static int ReadUInt16At(byte[] data, int offset) {
		return (int)ReadLittleEndian(data, offset, 2);
	}

	public static long ReadUInt64At(byte[] data, int offset) {
		return ReadLittleEndian(data, offset, 8);
	}

	/// <summary>
	/// The mask keeps the result in 0 to 255 whatever sign the byte read by o() carries.
	/// </summary>
	internal int ReadByte() {
		return ArchiveStreamHandle.o() & 0xFF;
	}

	/// <summary>
	/// C# evaluates operands left to right, so the first byte read is the low byte, which is the
	/// little-endian order ZIP uses.
	/// </summary>
	internal int ReadUInt16() {
		return ReadByte() | (ReadByte() << 8);
	}

	/// <summary>
	/// The result is an int, so values of 0x80000000 and above come out negative; callers that need
	/// unsigned sizes or offsets mask with 0xffffffffL.
	/// </summary>
	internal int ReadUInt32() {
		return ReadUInt16() | (ReadUInt16() << 16);
	}

	/// <summary>
	/// The low 32 bits are read first and masked so that sign extension cannot leak into the high
	/// half.
	/// </summary>
	internal long ReadUInt64() {
		return ( (int) ReadUInt32() & 0xffffffffL) | ((ReadUInt32() & 0xffffffffL) << 32);
	}

	    /// <summary>
	    /// Bit 11 of the entry flags selects UTF-8; otherwise an empty textEncodingName selects nP
	    /// and any other name is handed to sC.
	    /// </summary>
	    internal string ReadString(int length, bool utf8) {
		byte[] buffer = new byte[length];
	ArchiveStreamHandle.p(buffer, 0, buffer.Length);
	if (utf8) {
		return StringUtils.nb(buffer);
	} else { return textEncodingName.Equals("")?StringUtils.nP(buffer):StringUtils.sC(buffer, textEncodingName);}}

	internal async System.Threading.Tasks.Task<string> ReadStringAsync(int length, bool utf8) {
		byte[] buffer = new byte[length];
	await this.ArchiveStreamHandle.G(buffer, 0, buffer.Length);
	if (utf8) {
		return StringUtils.nb(buffer);
	} else { return textEncodingName.Equals("")?StringUtils.nP(buffer):StringUtils.sC(buffer, textEncodingName);}}

	/// <summary>
	/// Given the position of the ordinary end record, finds the 20-byte Zip64 locator before it,
	/// follows it to the Zip64 end record, and replaces entryCount and centralDirectoryOffset with
	/// the 64-bit values found there.
	/// </summary>
	internal void ReadZip64EndRecord(long endRecordPos) {
		// The extra 1 is removed by the decrement at the top of the loop, so the first try is
		// exactly 20 bytes before the end record, where a locator sits when nothing lies between
		// them.
		long locatorPos = endRecordPos - 20 + 1;
	do {
		locatorPos--;
		// 65557 is 22 bytes of end record plus the largest 16-bit comment length, the farthest
		// from W() that an end record can begin.
		if ((((locatorPos < 0) || (this.ArchiveStreamHandle.W() - locatorPos) > 65557))) {
			throw new ArchiveException(101, "The central directory was not found.");
		}

		this.ArchiveStreamHandle.W(locatorPos);
	} while (!(ReadUInt32() == 0x07064B50));
	// The locator stores, in order, the disk holding the Zip64 end record, that record's 8-byte
	// offset and the total disk count, and only a single disk is accepted.
	if (ReadUInt32() != 0) {
		throw new ArchiveException(101, "Archives spanning multiple disks are not supported.");
	}
	long zip64EndPos = ReadUInt64();
	if (!lenientChecks) {
	if (ReadUInt32() != 1) {
		throw new ArchiveException(101, "Archives spanning multiple disks are not supported.");
	}}
	ArchiveStreamHandle.W(zip64EndPos);
	int signature = ReadUInt32();
	if (!(signature == 0x06064B50)) {
		throw new ArchiveException(101, "The Zip64 central directory was not found.");
	}

	// The record size and the version-made-by field are read only to step past them.
	ReadUInt64();
	ReadUInt16();
	int versionNeeded = ReadUInt16();

	if (!lenientChecks) {
	if (versionNeeded > 45) {
		throw new ArchiveException(101, "The archive was created using an unsupported version of Zip.");
	}}

	// This 8-byte read covers two 4-byte disk numbers at once, so both must be 0.
	long diskNumbers = ReadUInt64();
	if (diskNumbers != 0) {
		throw new ArchiveException(101, "Archives spanning multiple disks are not supported.");
	}

	long entriesOnDisk = ReadUInt64();
	long totalEntries = ReadUInt64();
	// Each central directory header takes at least 46 bytes, which caps the count; for a W() of
	// 4600, anything above 100 entries is rejected.
	if (totalEntries < 0 || totalEntries > int.MaxValue || totalEntries > this.ArchiveStreamHandle.W() / 46) {
		throw new ArchiveException(101, "Invalid number of entries in the Zip64 central directory.");
	}
	this.entryCount = (int)totalEntries;
	// The central directory size is skipped; only its offset is kept.
	ReadUInt64();
	centralDirectoryOffset = ReadUInt64();
	}

	private byte[] ExtractZip64Extra() {
		return FindExtraField(this.extraFieldData, 1, true);
	}

	/// <summary>
	/// Walks records of a 2-byte id, a 2-byte size and size data bytes, returning a copy of the
	/// first record whose id matches headerId, or an empty array when none does or data is empty; a
	/// length of 1 to 3, or a record running past the end, throws.
	/// </summary>
	private byte[] FindExtraField(byte[] data, int headerId, bool remove) {
		if (data.Length == 0) return new byte[0];
	if (data.Length < 4) throw new ArchiveException(101, "Invalid format for extra data.");
	int position = 0;
	while (true) {
		if (position == data.Length) return new byte[0];
	if (data.Length < position + 4) throw new ArchiveException(101, "Invalid format for extra data.");
	int id = ZipArchive.ReadUInt16At(data, position);
	int size = ZipArchive.ReadUInt16At(data, position + 2);
	if (id != headerId) {
		position += 4 + size;
	} else {
		byte[] field = new byte[size];
	if (position + 4 + size > data.Length) throw new ArchiveException(101, "Unexpected end to extra data.");
	System.Array.Copy(data, position + 4, field, 0, field.Length);
	if (!remove) return field;
	// The new buffer is the input with this record's 4 header bytes and data cut out; for 20 bytes
	// holding a 12-byte match at position 4, it keeps bytes 0–3 and 20–23 shifted down, 4 bytes in
	// all.
	this.extraFieldData = new byte[data.Length - (field.Length + 4)];
	System.Array.Copy(data, 0, this.extraFieldData, 0, position);
	System.Array.Copy(data, position + 4 + field.Length, this.extraFieldData, position, this.extraFieldData.Length - position);
	return field;
	}}}

	/// <summary>
	/// Removes the Zip64 record from the entry's extra bytes, so later rewrites can emit a fresh
	/// one without a duplicate, then fills each 32-bit field that holds the all-ones marker from
	/// its 8-byte slot.
	/// </summary>
	private void ApplyZip64Extra(ZipEntry entry) {
		byte[] extra = entry.Em();
	this.extraFieldData = extra;
	byte[] zip64Data = ExtractZip64Extra();
	extra = this.extraFieldData;
	entry.nj(extra);
	if (zip64Data.Length != 0) entry.Y(true);
	// Slots are consumed in the fixed order of the three checks below, and only for marked fields;
	// if only the third field is marked, its value comes from bytes 0–7.
	int position = 0;
	if (entry.Q() == 4294967295L) {
		entry.T(ZipArchive.ReadUInt64At(zip64Data, position));
		position += 8;

		}

	if (entry.f() == 4294967295L) {
		entry.f(ZipArchive.ReadUInt64At(zip64Data, position));
		position += 8;
	}

	if (entry.Ex() == 4294967295L) {
		entry.nu(ZipArchive.ReadUInt64At(zip64Data, position));
		position += 8;
	}}

	/// <summary>
	/// A local Zip64 record must hold exactly two 8-byte sizes; the ZipEntry built here only
	/// carries those two values back to ReadLocalHeader.
	/// </summary>
	private ZipEntry ParseLocalZip64Extra(byte[] extra) {
		ZipEntry result = new ZipEntry("dummy");
	this.extraFieldData = extra;
	byte[] zip64Data = ExtractZip64Extra();
	int position = 0;
	result.T(ZipArchive.ReadUInt64At(zip64Data, position));
	position += 8;
	result.f(ZipArchive.ReadUInt64At(zip64Data, position));
	position += 8;
	if (position != zip64Data.Length) {
		throw new ArchiveException(101, "Invalid Zip64 Local Extra Data Header. [" + position.ToString() + "]");
	}

	return result;
	}

	/// <summary>
	/// Walks backwards one byte at a time from position and returns the first offset whose four
	/// bytes match the central directory header signature, or -1 after passing offset 0.
	/// </summary>
	internal long FindCentralDirectoryHeader(long position) {
		long current = this.ArchiveStreamHandle.H();
	while (!(position < 0)) {
	this.ArchiveStreamHandle.W(position);
	if (ReadUInt32() == 0x02014B50) {
		return position;
	}

	position--;
	}

	return -1;
	}

	/// <summary>
	/// Scans forward from offset 0 counting local header signatures and returns the offset of the
	/// index-th one (counting from 0), or -1, so its cost grows with the archive size.
	/// </summary>
	internal long FindLocalHeader(int index) {
		long length = ArchiveStreamHandle.H();
	int found = -1;
	for (long position = 0; position < length - 4; position++) {
		this.ArchiveStreamHandle.W(position);
	if (ReadUInt32() == 0x04034B50) {
		found++;
	if (found == index) {
		return position;
	}

	position += 4;
	}}

	return -1;
	}

	/// <summary>
	/// Locates the end record, resolves Zip64 values, reads the archive comment, then parses
	/// entryCount central directory headers into entries.
	/// </summary>
	internal void ReadCentralDirectory() {
		// The end record is at least 22 bytes long, so the backward scan starts 22 bytes before
		// W() and moves one byte per try.
		long searchPos = ArchiveStreamHandle.W() - 22;
	do {
		if ((((searchPos < 0) || (this.ArchiveStreamHandle.W() - searchPos) > 65557))) {
			throw new ArchiveException(101, "The central directory was not found.");
		}

	// The post-decrement leaves searchPos one byte before the matched record, and the retry below
	// scans backwards from there.
	this.ArchiveStreamHandle.W(searchPos--);
	} while (!(ReadUInt32() == 0x06054B50));

	// The four bytes subtracted are the signature just matched, so endRecordPos is the record
	// start, and offsets 10, 16 and 20 from it are the total entry count, directory offset and
	// comment length.
	long endRecordPos = (ArchiveStreamHandle.H() - 4);
	if (ReadUInt16() != 0) {
		throw new ArchiveException(101, "Archives spanning multiple disks are not supported.");
	}

	ArchiveStreamHandle.W(endRecordPos + 10);
	entryCount = ReadUInt16();
	ArchiveStreamHandle.W(endRecordPos + 16);
	centralDirectoryOffset = (ReadUInt32() & 0xffffffffL);
	// Either all-ones marker means the real value lives in the Zip64 end record, which then
	// overwrites entryCount and centralDirectoryOffset.
	if (centralDirectoryOffset == 0xffffffffL || entryCount == 65535) {
	this.IsZip64 = true;

	this.ReadZip64EndRecord(endRecordPos);
	}

	ArchiveStreamHandle.W(endRecordPos + 20);
	int commentLength = ReadUInt16();

	if (commentLength > 0) {
	this.archiveComment = this.ReadString(commentLength, false);}
	this.ArchiveStreamHandle.W(centralDirectoryOffset);

	this.entries = new ZipEntry[entryCount];

	// Only one recovery is tried: if the first bad signature leads to a header found by the
	// backward scan, the same index is read again from there, and a second bad signature throws.
	bool retried = false;
	for (int index = 0; index < entryCount; index++) {
		long headerPos = this.ArchiveStreamHandle.H();

	if (ReadUInt32() != 0x02014B50) {
	if (!retried) {
	retried = true;

	long foundPos = this.FindCentralDirectoryHeader(searchPos);
	if (foundPos >= 0) {
		centralDirectoryOffset = foundPos;
		ArchiveStreamHandle.W(centralDirectoryOffset);
		index--;
		continue;}}
		throw new ArchiveException(101, "Wrong central directory signature.");
	}

	// Offsets 6 and 8 of a central directory header are version needed and flags; the reads after
	// the flags run on through method, time, CRC, sizes, lengths and attributes, and offset 42
	// holds the local header offset.
	ArchiveStreamHandle.W(headerPos + 6);
	int versionNeeded = ReadUInt16();
	ArchiveStreamHandle.W(headerPos + 8);
	int flags = ReadUInt16();
	bool encrypted = (flags & 1) == 1;
	bool utf8 = (flags & 2048) == 2048;
	int method = ReadUInt16();
	int dosTime = ReadUInt32();
	int crc = ReadUInt32();
	long compressedSize = ReadUInt32() & 0xffffffffL;
	long uncompressedSize = ReadUInt32() & 0xffffffffL;
	int nameLength = ReadUInt16();
	int extraLength = ReadUInt16();
	int entryCommentLength = ReadUInt16();
	ReadUInt16();
	ReadUInt16();
	int externalAttributes = ReadUInt32();
	ArchiveStreamHandle.W(headerPos + 42);
	long localHeaderOffset = ReadUInt32() & 0xffffffffL;

	// Any all-ones offset, compressed size or uncompressed size marks the archive as Zip64, so
	// ApplyZip64Extra runs below for this and every later entry.
	if (!(localHeaderOffset != 0xffffffffL && compressedSize != 0xffffffffL) || uncompressedSize == 0xffffffffL) {
		this.IsZip64 = true;
	}

	// An offset of 0 is accepted for the first entry, but for any later entry, or after a retry,
	// the local header is found by counting signatures from the file start.
	if (localHeaderOffset == 0 && (retried || index > 0)) {

		long savedPos = ArchiveStreamHandle.H();
		long foundHeader = FindLocalHeader(index);
		if (foundHeader >= 0) {
			localHeaderOffset = foundHeader;
		}

		ArchiveStreamHandle.W(savedPos);
		}

	string name = ReadString(nameLength, utf8);
	ZipEntry entry = new ZipEntry(name);
	// Method 99 is the ZIP marker for AES, so it is not recorded as the method, and the 0x9901
	// extra field, id 39169, is fetched below when G() holds.
	if (method != 99) {
		entry.k(method);
	} else {
		entry.e(true);
	}

	entry.Q(crc & 0xffffffffL);
	entry.T(uncompressedSize);
	entry.f(compressedSize);
	entry.nC(dosTime);
	entry.d(encrypted);
	entry.nP(flags);
	entry.nQ(versionNeeded);
	entry.nx(externalAttributes);
	entry.nv(index);
	entry.nu(localHeaderOffset);

	// The extra bytes are stored on the entry before ApplyZip64Extra, which reads them back from
	// the entry and stores the trimmed copy.
	if (extraLength > 0) {

		byte[] extra = new byte[extraLength];
		        ArchiveStreamHandle.p(extra, 0, extraLength);
		entry.nj(extra);
		if (this.IsZip64) {
			ApplyZip64Extra(entry);
		}

		// Flag bit 6 marks strong encryption, whose header lives in extra field 23, looked up in
		// the untrimmed bytes.
		bool strongEncryption = (flags & 0x0040) != 0;
		if (strongEncryption) {
		byte[] strongEncryptionHeader = FindExtraField(extra, 23, false);
		if (strongEncryptionHeader != null && strongEncryptionHeader.Length != 0) {
			entry.nT(strongEncryptionHeader);
		}}

		if (entry.G()) {
	byte[] aesExtra = FindExtraField(extra, 39169, false);
		entry.nr(aesExtra);
		if (this.encryptionData == null) {
			encryptionData = new EncryptionData();
		}}
		// Runs last so that a Unicode path record can replace the name decoded from the header
		// bytes.
		ReadUnicodePathExtra(entry);
	}

	if (entryCommentLength > 0) {
		entry.nh(ReadString(entryCommentLength, utf8));
	}

	this.entries[index] = entry;
	}

	}

		/// <summary>
		/// Follows ReadCentralDirectory step for step, including the one-time retry and local
		/// header search; only the comment, name, extra and entry comment reads are awaited.
		/// </summary>
		async internal System.Threading.Tasks.Task ReadCentralDirectoryAsync() {
			long searchPos = this.ArchiveStreamHandle.W() - 22;
	                  do {
	if ((((searchPos < 0) || (this.ArchiveStreamHandle.W() - searchPos) > 65557))) {
		throw new ArchiveException(101, "The central directory was not found.");
	}

	this.ArchiveStreamHandle.W(searchPos--);
	} while (!(ReadUInt32() == 0x06054B50));

	long endRecordPos = (ArchiveStreamHandle.H() - 4);
	if (ReadUInt16() != 0) {
	throw new ArchiveException(101, "Archives spanning multiple disks are not supported.");
	}

	ArchiveStreamHandle.W(endRecordPos + 10);
	entryCount = ReadUInt16();
	ArchiveStreamHandle.W(endRecordPos + 16);
	centralDirectoryOffset = (ReadUInt32() & 0xffffffffL);
	if (centralDirectoryOffset == 0xffffffffL || entryCount == 65535) {
	IsZip64 = true;

	ReadZip64EndRecord(endRecordPos);
	}

	ArchiveStreamHandle.W(endRecordPos + 20);
                  int commentLength = ReadUInt16();

	if (commentLength > 0) {
	archiveComment = await ReadStringAsync(commentLength, false);
}
	ArchiveStreamHandle.W(centralDirectoryOffset);

	entries = new ZipEntry[entryCount];

	bool retried = false;
	for (int index = 0; index < entryCount; index++) {
		long headerPos = this.ArchiveStreamHandle.H();

	if (ReadUInt32() != 0x02014B50) {
	if (!retried) {
	retried = true;

	long foundPos = this.FindCentralDirectoryHeader(searchPos);
	if (foundPos >= 0) {
		centralDirectoryOffset = foundPos;
		ArchiveStreamHandle.W(centralDirectoryOffset);
		index--;
		continue;}}
		throw new ArchiveException(101, "Wrong central directory signature.");
	}

	ArchiveStreamHandle.W(headerPos + 6);
	int versionNeeded = ReadUInt16();
	ArchiveStreamHandle.W(headerPos + 8);
	int flags = ReadUInt16();
	bool encrypted = (flags & 1) == 1;
	bool utf8 = (flags & 2048) == 2048;
	int method = ReadUInt16();
	int dosTime = ReadUInt32();
	int crc = ReadUInt32();
	long compressedSize = ReadUInt32() & 0xffffffffL;
	long uncompressedSize = ReadUInt32() & 0xffffffffL;
	int nameLength = ReadUInt16();
	int extraLength = ReadUInt16();
	int entryCommentLength = ReadUInt16();
	ReadUInt16();
	ReadUInt16();
	int externalAttributes = ReadUInt32();
	ArchiveStreamHandle.W(headerPos + 42);
	long localHeaderOffset = ReadUInt32() & 0xffffffffL;

	if (!(localHeaderOffset != 0xffffffffL && compressedSize != 0xffffffffL) || uncompressedSize == 0xffffffffL) {
		IsZip64 = true;
	}

	if (localHeaderOffset == 0 && (retried || index > 0)) {

		long savedPos = ArchiveStreamHandle.H();
		long foundHeader = FindLocalHeader(index);
		if (foundHeader >= 0) {
			localHeaderOffset = foundHeader;
		}

		ArchiveStreamHandle.W(savedPos);
		}

	string name = await ReadStringAsync(nameLength, utf8);
	ZipEntry entry = new ZipEntry(name);
	if (method != 99) {
		entry.k(method);
	} else {
		entry.e(true);
	}

	entry.Q(crc & 0xffffffffL);
	entry.T(uncompressedSize);
	entry.f(compressedSize);
	entry.nC(dosTime);
	entry.d(encrypted);
	entry.nP(flags);
	entry.nQ(versionNeeded);
	entry.nx(externalAttributes);
	entry.nv(index);
	entry.nu(localHeaderOffset);

	if (extraLength > 0) {

		byte[] extra = new byte[extraLength];
		        await ArchiveStreamHandle.G(extra, 0, extraLength);
		entry.nj(extra);
		if (IsZip64) {
			ApplyZip64Extra(entry);
		}

		bool strongEncryption = (flags & 0x0040) != 0;
		if (strongEncryption) {
		byte[] strongEncryptionHeader = FindExtraField(extra, 23, false);
		if (strongEncryptionHeader != null && strongEncryptionHeader.Length != 0) {
			entry.nT(strongEncryptionHeader);
		}}

		if (entry.G()) {
	byte[] aesExtra = FindExtraField(extra, 39169, false);
		entry.nr(aesExtra);
		if (this.encryptionData == null) {
			encryptionData = new EncryptionData();
		}}
		ReadUnicodePathExtra(entry);
	}

	if (entryCommentLength > 0) {
		entry.nh(await ReadStringAsync(entryCommentLength, utf8));
	}

	this.entries[index] = entry;
	}
	}

	/// <summary>
	/// Walks the entry's extra records and, for id 0x7075, decodes the bytes after a 1-byte version
	/// and a 4-byte CRC as UTF-8 and passes them to n; a later 0x7075 record replaces an earlier
	/// one.
	/// </summary>
	private void ReadUnicodePathExtra(ZipEntry entry) {
		byte[] extra = entry.Em();

	int position = 0;
	while (position < extra.Length) {
		// Each id and size are assembled low byte first, the same order ReadUInt16At uses.
		int headerId = (extra[position] & 0xFF) | ((extra[position+1] << 8) & 0xFF00);
		position += 2;

		int dataSize = (extra[position] & 0xFF) | ((extra[position+1] << 8) & 0xFF00);
		position += 2;

	switch (headerId) {
		case 0x7075:
			int versionLength = 1;
			int crcLength = 4;
			// The name length is the record size minus those 5 bytes; a 12-byte record carries a
			// 7-byte name.
			byte[] nameBytes = StringUtils.m(extra, position + versionLength + crcLength, dataSize-versionLength-crcLength);
			string unicodeName = StringUtils.nb(nameBytes);
			entry.n(unicodeName);
			position += dataSize;
			break;
		default:
			position += dataSize;
			break;
	}}}

	public ZipEntry GetEntry(int index) {
		return this.entries[index];
	}

	/// <summary>
	/// The one-element array is an out slot: it starts as ignorable, the handler may change it, and
	/// the error is thrown unless it is true afterwards.
	/// </summary>
	protected internal void HandleReadError(bool ignorable, ArchiveException error, int index) {
		    bool[] proceed = new bool[1];
	
	proceed[0] = ignorable;
	this.errorHandler.F(error.Y() , 0, index, this.archivePath, proceed);
	if (!proceed[0]) throw error;}

	/// <summary>
	/// Checks an entry's local header against its central directory values and returns where the
	/// entry's stored data begins, 30 bytes plus name and extra lengths past the header.
	/// </summary>
	private long ReadLocalHeader(ZipEntry entry, int index) {
		long headerOffset = entry.Ex();
	this.ArchiveStreamHandle.W(headerOffset);
	if (ReadUInt32() != 0x04034B50) {
	this.HandleReadError(false, new ArchiveException(101, "Wrong local header signature"), index);
	}

	this.ArchiveStreamHandle.W(headerOffset+6);
	int flags = ReadUInt16();

	if (entry.Y() != ((flags & 0x01)==0x01)) {
	this.HandleReadError(false, new ArchiveException(101, "Encryption bit mismatch"), index);
	}

	if (entry.o() != ReadUInt16()) {
	this.HandleReadError(false, new ArchiveException(101, "Compression method mismatch"), index);
	}

	// The reads after offset 6 run on through the method at 8 and the DOS time at 10; a zero local
	// time is tolerated, and a time mismatch is the only check that starts out ignorable.
	long dosTime = ReadUInt32();
	if (dosTime != 0 && entry.Er() != dosTime) {
	this.HandleReadError(true, new ArchiveException(101, "Dos time mismatch"), index);
	}

	this.ArchiveStreamHandle.W(headerOffset+26);
	int nameLength = ReadUInt16();
	int extraLength = ReadUInt16();
	long dataOffset = headerOffset+30+nameLength+extraLength;
	long uncompressedSize = 0;
	long compressedSize = 0;

	// Flag bit 3 means CRC and sizes follow the data instead of sitting in the header, so the
	// checks from offset 14 onward are skipped.
	if ((flags & 0x08) == 0x08) {
		return dataOffset;
	}

	this.ArchiveStreamHandle.W(headerOffset+14);
	if (entry.b() != (ReadUInt32() & 0xffffffffL)) this.HandleReadError(false, new ArchiveException(101, "CRC mismatch"), index);
	long localCompressed = ReadUInt32() & 0xffffffffL;
	long localUncompressed = ReadUInt32() & 0xffffffffL;

	if (localCompressed != 0xffffffffL) {

		compressedSize = localCompressed;

	}

	if (localUncompressed != 0xffffffffL) {

		uncompressedSize = localUncompressed;

		}

	// Either all-ones marker means both sizes come from the local Zip64 record, which must hold
	// exactly those two values.
	if (localCompressed == 0xffffffffL || localUncompressed == 0xffffffffL) {

	this.ArchiveStreamHandle.W(headerOffset+30+nameLength);
	byte[] extra = new byte[extraLength];
	for (int position = 0; position < extraLength; position++) extra[position] = ArchiveStreamHandle.o();

	ZipEntry zip64 = ParseLocalZip64Extra(extra);
	compressedSize = zip64.f();
	uncompressedSize = zip64.Q();
	}

	if (uncompressedSize != entry.Q()) {
		this.HandleReadError(false, new ArchiveException(101, "Decompressed size mismatch in local header"), index);
	}

	if (compressedSize != entry.f()) {
		this.HandleReadError(false, new ArchiveException(101, "Compressed size mismatch in local header"), index);
	}

	return dataOffset;}

	/// <summary>
	/// Writes count bytes, lowest first; -1 with a count of 4 yields FF FF FF FF, the ZIP all-ones
	/// marker.
	/// </summary>
	private void WriteLittleEndian(ArchiveOutputStream output, long value, int count) {
		for (int index = 0; index < count; index++) {
			output.Vq((int)(byte)(value >> (8 * index)));
		}
	}

	/// <summary>
	/// Copies in chunks of up to 2000 bytes and stops at the length, on a short read, or when a
	/// given writer reports abort; a length of 4500 copies 2000, 2000 and 500.
	/// </summary>
	private async System.Threading.Tasks.Task CopyStreamAsync(ArchiveReader source, ArchiveOutputStream output, long length, ZipArchiveWriter writer) {
		if (copyBuffer == null) {
			copyBuffer = new byte[2000];
		}

	long remaining = length;
	int read = 0;

	while (!(remaining == 0)) {
		if (writer != null) {
			if (writer.IsAborted()) {
				break;
			}
			await writer.BO(0);
		}
		// A length of -1 always takes 2000-byte chunks and only ends on a short read, which the
		// rewrites use to copy the rest of the source.
		int chunk = ((remaining <= 2000) && (remaining > -1))?(int) remaining:2000;

		read = await source.G(copyBuffer, 0, chunk);
		await output.BR(copyBuffer, 0, read);

		if (read == chunk) {
			remaining -= chunk;
		} else {
			remaining = 0;
		}}
	}

	/// <summary>
	/// Copies kept entries' local data into a temporary file, rewrites the kept central directory
	/// headers with new offsets, patches the end records, then replaces the archive file and
	/// rereads it.
	/// </summary>
	public async System.Threading.Tasks.Task RemoveEntriesAsync(bool[] removed, ZipArchiveWriter writer) {
		if (!this.ArchiveStreamHandle.Q()) throw new System.IO.IOException("Delete is not currently supported for in-memory archives.");
	
	ArchiveFile tempFile = ArchiveFile.m("ipwz", "tmp");
	ArchiveOutputStream output = new ArchiveOutputStream(tempFile);
	this.ArchiveStreamHandle.W(0);
	long[] newOffsets = new long[this.entries.Length];

	long totalSize = 0;
	
	int keptCount = 0;
	// Entry sizes are gaps between consecutive local header offsets, the last one ending at the
	// central directory; offsets 0 and 120 with the directory at 300 give 120 and 180 bytes.
	for (int index = 0; index < this.entries.Length; index++) {
		long entrySize = 0;
		if (index == entries.Length - 1) {
			entrySize = (this.centralDirectoryOffset - this.entries[index].Ex());
		} else {
			entrySize = (this.entries[index + 1].Ex() - this.entries[index].Ex());
		}

		// With delete events on, the writer may change each removal choice through a one-element
		// array before the entry is copied or skipped.
		if (writer.IsEnableDeleteFileEvents()) {
			bool[] decision = new bool[] { removed[index] };
	                          ((ArchiverBase)writer).RequestDecision(index, decision);
	                          removed[index] = decision[0];

	                    }

	if (!removed[index]) {
		keptCount++;
	  		await this.CopyStreamAsync(this.ArchiveStreamHandle, output, entrySize, writer);
		if (writer.IsAborted()) {
			output.VF();
			tempFile.I();

			return;
		}

		newOffsets[index] = totalSize;

		totalSize += entrySize;
	} else {

	// The skip call takes an int, so larger gaps are consumed in steps of 1,000,000,000 bytes.
	long toSkip = entrySize;
	int maxSkip = 1000000000;
	while (toSkip > maxSkip) {
		this.ArchiveStreamHandle.e(maxSkip);
		toSkip -= maxSkip;
	}

	this.ArchiveStreamHandle.e((int)toSkip);		}

	if (writer.IsEnableDeleteFileEvents()) {
		((ArchiverBase)writer).ReportStatus(index);
	}}

	// The reader has now reached the old central directory; each header's lengths at offsets 28,
	// 30 and 32 are read before the header is copied or skipped.
	int centralDirSize = 0;
	for (int index = 0; index < entries.Length; index++) {

	long headerPos = ArchiveStreamHandle.H();
	ArchiveStreamHandle.W(headerPos+28);
	int nameLength = ReadUInt16();
	ArchiveStreamHandle.W(headerPos+32);
	int commentLength = ReadUInt16();
	ArchiveStreamHandle.W(headerPos+30);
	int extraLength = ReadUInt16();
	ArchiveStreamHandle.W(headerPos);

	if (removed[index]) {
		this.ArchiveStreamHandle.e(46);
		this.ArchiveStreamHandle.e(nameLength + commentLength + extraLength);
	} else {
		// A field is moved to the Zip64 record when it exceeds 4294967294, so a value equal to the
		// marker is never written as a plain 32-bit field; the record adds 8 bytes per field and a
		// 4-byte id and size.
		int zip64Size = 0;
		if (entries[index].f() > 4294967294L) zip64Size += 8;
	if (entries[index].Q() > 4294967294L) zip64Size += 8;
	if (newOffsets[index] > 4294967294L) zip64Size += 8;
	if (zip64Size > 0) zip64Size += 4;

	// The first 30 bytes run up to the extra length, the 10 after it cover the comment length,
	// disk number and attributes, and the old offset is replaced by the new one or the marker.
	await CopyStreamAsync(ArchiveStreamHandle, output, 30, null);
	this.WriteLittleEndian(output, (zip64Size + entries[index].Em().Length), 2);
	ArchiveStreamHandle.e(2);
	await CopyStreamAsync(ArchiveStreamHandle, output, 10, null);
	if (newOffsets[index] > 4294967294L) this.WriteLittleEndian(output, -1, 4); else this.WriteLittleEndian(output, newOffsets[index], 4);
	ArchiveStreamHandle.e(4);
	await CopyStreamAsync(ArchiveStreamHandle, output, nameLength, null);

		if (zip64Size > 0) {
	this.WriteLittleEndian(output, 1, 2);
	// Values follow the order ApplyZip64Extra reads them back: uncompressed size, compressed size,
	// then offset.
	this.WriteLittleEndian(output, (long)zip64Size - 4, 2);
	if (entries[index].Q() > 4294967294L) this.WriteLittleEndian(output, entries[index].Q(), 8);
	if (entries[index].f() > 4294967294L) this.WriteLittleEndian(output, entries[index].f(), 8);
	if (newOffsets[index] > 4294967294L) this.WriteLittleEndian(output, newOffsets[index], 8);
		}

	output.Vq(entries[index].Em());
	ArchiveStreamHandle.e(extraLength);

	await CopyStreamAsync(ArchiveStreamHandle, output, commentLength, null);

	centralDirSize += 46 + nameLength + commentLength + entries[index].Em().Length + zip64Size;
	}}

	// After the headers comes either a Zip64 end record or the ordinary end record; finding the
	// former switches on Zip64 output even if no entry needed it.
	int signature = ReadUInt32();

	if (signature == (int) 0x06064B50) {
		this.IsZip64 = true;
	}

	// The Zip64 end record is copied up to its counts, its two entry counts, size and offset are
	// rewritten, and in the locator only the 8-byte end record offset changes.
	if (this.IsZip64) {
		this.WriteUInt32(signature, output);

		await CopyStreamAsync(ArchiveStreamHandle, output, 20, null);
		WriteLittleEndian(output, keptCount, 8);
		WriteLittleEndian(output, keptCount, 8);
		WriteLittleEndian(output, centralDirSize, 8);
		WriteLittleEndian(output, totalSize, 8);

		ArchiveStreamHandle.e(32);

	await CopyStreamAsync(ArchiveStreamHandle, output, 8, null);
	// The new Zip64 end record directly follows the new central directory, so its offset is the
	// kept data size plus the directory size.
	WriteLittleEndian(output, (totalSize + centralDirSize), 8);
	ArchiveStreamHandle.e(8);
	await CopyStreamAsync(ArchiveStreamHandle, output, 4, null);
	signature = ReadUInt32();
	}

	this.WriteUInt32(signature, output);
	await CopyStreamAsync(ArchiveStreamHandle, output, 4, null);

  	// Counts above 0xFFFE become 0xFFFF, the marker telling readers to use the Zip64 count.
  	int countField = keptCount;
	if (countField > 0xFFFE) countField = 0xFFFF;

	for (int count = 0; count < 2; count++) {
		this.WriteLittleEndian(output, countField, 2);
	}
	this.WriteLittleEndian(output, centralDirSize, 4);

	if (this.IsZip64) this.WriteLittleEndian(output, -1, 4); else this.WriteLittleEndian(output, totalSize, 4);

	// The old counts, size and offset (12 bytes) are skipped, and the -1 copy carries the comment
	// length and comment over unchanged.
	this.ArchiveStreamHandle.e(12);
  	await CopyStreamAsync(ArchiveStreamHandle, output, -1, null);

	output.VF();

	// The archive is reopened and reread from archivePath, so entries and offsets match the
	// rewritten file.
	this.ArchiveStreamHandle.c();
	bool copyFile = writer.GetStreamAsync();
	ArchiveFile target = new ArchiveFile(archivePath);
	if (!copyFile && !target.I()) {
		throw new System.IO.IOException("Unable to overwrite file " + archivePath + ".");
	}

	ReplaceFile(tempFile, target, copyFile);
	this.ArchiveStreamHandle = new ArchiveReader(target, "r");
	await this.ReadCentralDirectoryAsync();}

	/// <summary>
	/// Works like RemoveEntriesAsync, except that entries flagged in modified are written afresh
	/// through an EntryWriter, and the central directory is built from the entries instead of
	/// copied.
	/// </summary>
	public async System.Threading.Tasks.Task SaveAsync(bool[] modified, EntryList records, ZipArchiveWriter writer) {
		if (!this.ArchiveStreamHandle.Q()) throw new System.IO.IOException("Delete is not currently supported for in-memory archives.");

	ArchiveFile tempFile = ArchiveFile.m("ipwz", "tmp");
	ArchiveOutputStream output = new ArchiveOutputStream(tempFile);
	this.ArchiveStreamHandle.W(0);
	long[] newOffsets = new long[entries.Length];

	long totalSize = 0;
	int keptCount = 0;
	for (int index = 0; index < this.entries.Length; index++) {
		long entrySize = 0;
		if (index == entries.Length - 1) {
			entrySize = (this.centralDirectoryOffset - this.entries[index].Ex());
		} else {
			entrySize = (this.entries[index + 1].Ex() - this.entries[index].Ex());
		}

		if (!modified[index]) {
	        keptCount++;
		await this.CopyStreamAsync(this.ArchiveStreamHandle, output, entrySize, writer);
		if (writer.IsAborted()) {
			output.VF();
			tempFile.I();

			return;
		}

	        newOffsets[index] = totalSize;

		totalSize += entrySize;
		} else {
		keptCount++;
		long toSkip = entrySize;
		int maxSkip = 100000000;
		while (toSkip > maxSkip) {
			this.ArchiveStreamHandle.e(maxSkip);
			toSkip -= maxSkip;
		}

		this.ArchiveStreamHandle.e((int)toSkip);

		                        // RL(true) is set when the total passes 4,200,000,000 bytes or the
		                        // writer holds 65,534 or more entries, close to the 32-bit size
		                        // and 16-bit count limits.
		                        EntryWriter entryWriter = new EntryWriter((ByteStream) output, writer.CreateCompressor() , this.textEncodingName);
		                        entryWriter.RA(false);
		if (((ArchiverBase)writer).GetTotalBytes() > 4200000000L) entryWriter.RL(true);

		if (writer.GetEntries().Count >= 65534) entryWriter.RL(true);

		bool renamed = false;
		// When the record's link name matches the entry name, the stored compressed bytes are
		// reused after a new local header; otherwise the entry is built again from the record's
		// fields and read stream.
		if (!((TarEntryHeader)records[index]).GetLinkName().Equals(entries[index].m())) {
			renamed = true;
		}

		ZipEntry entry = null;
		if (!renamed) {
		ZipEntryRecord record = (ZipEntryRecord)records[index];
		entry = (ZipEntry)entries[index].Es();
		CopyEntryRecord(record, entry);
		                          long localOffset = entries[index].Ex();
	                        long compressedSize = entries[index].f();

		                        // Offset 26 holds the name and extra lengths, so dataStart is
		                        // where the old entry's stored data begins.
		                        this.ArchiveStreamHandle.W(localOffset + 26);
		                        long dataStart = localOffset + 30 + ReadUInt16() + ReadUInt16();

		                          await entryWriter.Rt(entry);

		this.ArchiveStreamHandle.W(dataStart);
		await this.CopyStreamAsync(this.ArchiveStreamHandle, output, compressedSize, writer);
		// The reader is placed at the end of the old entry so the next loop pass starts at the
		// next local header.
		this.ArchiveStreamHandle.W(localOffset + entrySize);

	        await entryWriter.c();
		} else {
		TarEntryHeader header = (TarEntryHeader)records[index];
	        entry = await writer.CreateEntryRecordAsync(header.GetGroupName(), header.GetLinkName(), header.GetUserId(), header.GetUserName(), header.GetReadStream(), DosTimeConverter.n(((TarEntryHeader)records.v(index)).GetFileSize()), (IEntryTarget)entryWriter, header.GetFormatVersion(), header.GetMagic(), header.IsDirectory(), header.GetFileType(), header.IsChecksumEnabled(), header.GetExtendedHeader());
		((TarEntryHeader)writer.GetEntries()[index]).SetModTime(entry.b());
		}

		if (!writer.IsAborted()) {
		entries[index] = entry;
		newOffsets[index] = totalSize;
		totalSize += entry.f();
		// The next offset assumes the local header took 30 bytes plus the encoded name and extra,
		// 20 more when k() is set, and EI() after the data, so this must match what the
		// EntryWriter wrote.
		totalSize += 30 + EncodeString(entries[index].m()).Length + entries[index].Em().Length + (entries[index].k() ? 20 : 0);
		totalSize += entry.EI();
		} else {
			output.VF();
			tempFile.I();

			return;
		}
		}
	}

	// The old central directory is still walked header by header to keep the reader aligned for
	// the end records, while every written field comes from the rebuilt entries.
	int centralDirSize = 0;
	for (int index = 0; index < entries.Length; index++) {
		ZipEntry entry = entries[index];
		int zip64Size = 0;
		int method = entry.o();
	WriteUInt32(0x02014B50, output);
	WriteUInt16(entry.Eo(), output);
	WriteUInt16(entry.Eo(), output);
	// Stored flags from ED() are reused unless ED() returns -1, in which case only bit 0 is
	// derived from Y().
	WriteUInt16(this.GetGeneralPurposeFlags(entry), output);
	WriteUInt16((int)(short) method, output);
	WriteUInt32(entry.Er(), output);
	WriteUInt32((int)entry.b(), output);

		long compressedSize = entry.f();
	if (compressedSize > 4294967294L) {
		WriteUInt32(-1, output);
		zip64Size += 8;
	} else {
		WriteUInt32((int)compressedSize, output);
	}

		long uncompressedSize = entry.Q();
	if (uncompressedSize > 4294967294L) {
		WriteUInt32(-1, output);
		zip64Size += 8;
	} else {
		WriteUInt32((int)uncompressedSize, output);
	}

	if (newOffsets[index] > 4294967294L) {
		zip64Size += 8;
	}

	if (zip64Size > 0) zip64Size += 4;

	byte[] nameBytes = EncodeString(entry.m());
	WriteUInt16(nameBytes.Length, output);

	byte[] extra = entry.Em();
	WriteUInt16(extra.Length + zip64Size, output);

	byte[] commentBytes = this.EncodeString(entry.Ev());
	WriteUInt16(commentBytes.Length, output);
	WriteUInt16(0, output);
	WriteUInt16(entry.EN() ? 1 : 0, output);
	// A name ending in a slash must carry the directory attribute bit 0x10, or the rewrite stops
	// before the attributes are written.
	if (entry.m().EndsWith("/", System.StringComparison.Ordinal) && ((entry.EU() & 0x10) == 0)) {
		throw new System.IO.IOException("Mismatch in directory attribute.");
	}

	WriteUInt32(entry.EU(), output);

	if (newOffsets[index] > 4294967294L) {
		WriteUInt32(-1, output);
	} else {
		WriteUInt32((int)newOffsets[index], output);
	}
	await output.BR(nameBytes, 0, nameBytes.Length);
	long headerPos = ArchiveStreamHandle.H();

	ArchiveStreamHandle.W(headerPos + 28);

	int nameLength = ReadUInt16();
	ArchiveStreamHandle.W(headerPos + 32);
	int commentLength = ReadUInt16();
	ArchiveStreamHandle.W(headerPos + 30);
	int extraLength = ReadUInt16();
	ArchiveStreamHandle.W(headerPos + 42);
	ArchiveStreamHandle.e(4);
	ArchiveStreamHandle.e(nameLength);

	if (zip64Size > 0) {
		this.WriteLittleEndian(output, 1, 2);
		this.WriteLittleEndian(output, zip64Size - 4, 2);
	if (entries[index].Q() > 4294967294L) this.WriteLittleEndian(output, entries[index].Q(), 8);
	if (entries[index].f() > 4294967294L) this.WriteLittleEndian(output, entries[index].f(), 8);
	if (newOffsets[index] > 4294967294L) this.WriteLittleEndian(output, newOffsets[index], 8);
	}

	output.Vq(entries[index].Em());

	ArchiveStreamHandle.e(extraLength);
	ArchiveStreamHandle.e(commentLength);
	output.Vq(commentBytes);

	centralDirSize += 46 + nameBytes.Length + commentBytes.Length + entries[index].Em().Length + zip64Size;
	}

	// Unlike RemoveEntriesAsync, nothing has been read past the headers here, so the 24 copied
	// bytes include the Zip64 end signature, and the 8 copied below include the ordinary end
	// signature.
	if (this.IsZip64) {
		await CopyStreamAsync(this.ArchiveStreamHandle, output, 24, null);
		WriteLittleEndian(output, keptCount, 8);
		WriteLittleEndian(output, keptCount, 8);
		WriteLittleEndian(output, centralDirSize, 8);
		WriteLittleEndian(output, totalSize, 8);

		ArchiveStreamHandle.e(32);

	await CopyStreamAsync(this.ArchiveStreamHandle, output, 8, null);
	WriteLittleEndian(output, (totalSize + centralDirSize), 8);
	ArchiveStreamHandle.e(8);
	await CopyStreamAsync(ArchiveStreamHandle, output, 4, null);
	}

	await CopyStreamAsync(this.ArchiveStreamHandle, output, 8, null);
	int countField = keptCount;
	if (countField > 0xFFFE) countField = 0xFFFF;

	for (int count = 0; count < 2; count++) {
		this.WriteLittleEndian(output, countField, 2);
	}

	this.WriteLittleEndian(output, centralDirSize, 4);
	if (this.IsZip64) this.WriteLittleEndian(output, -1, 4); else WriteLittleEndian(output, totalSize, 4);
	this.ArchiveStreamHandle.e(12);

	await CopyStreamAsync(this.ArchiveStreamHandle, output, -1, null);
	output.VF();
	this.ArchiveStreamHandle.c();
	ArchiveFile target = new ArchiveFile(archivePath);
	bool copyFile = writer.GetStreamAsync();
	if (!copyFile && !target.I()) {
		throw new System.IO.IOException("Unable to overwrite file " + archivePath + ".");
	}

	this.ReplaceFile(tempFile, target, copyFile);
	this.ArchiveStreamHandle = new ArchiveReader(target, "r");
	await this.ReadCentralDirectoryAsync();}

	/// <summary>
	/// Copies nine values from the record onto the cloned entry before its new local header is
	/// written.
	/// </summary>
	private void CopyEntryRecord(ZipEntryRecord record, ZipEntry entry) {
		entry.Q(record.W());
		entry.T(record.yt());
		entry.f(record.f());
		entry.nf(DosTimeConverter.n(record.o()));
		entry.n(record.v());
		entry.nx(record.m());
		entry.nh(record.e());
		entry.G(record.S());
		entry.nn(record.yy());
	}

	/// <summary>
	/// When copying, the temporary file overwrites the target and is then deleted; otherwise it is
	/// passed to o with the target.
	/// </summary>
	private void ReplaceFile(ArchiveFile source, ArchiveFile target, bool copyFile) {
		if (copyFile) {
			System.IO.File.Copy(source.T(), target.T(), true);
			System.IO.File.Delete(source.T());
		} else {
			source.o(target);
		}
	}

	/// <summary>
	/// Bit 0 comes from Y(), the same value ReadLocalHeader checks against the local encryption
	/// bit.
	/// </summary>
	private int GetGeneralPurposeFlags(ZipEntry entry) {
		if (entry.ED() != -1) {
		return entry.ED();
	} else {
		int flags = 0;
		if (entry.Y()) {
			flags |= 0x0001;
		}

		return flags;
	}}

	/// <summary>
	/// Low byte first; WriteUInt32 splits its value into two such halves, so -1 becomes four 0xFF
	/// bytes.
	/// </summary>
	protected internal void WriteUInt16(int value, ArchiveOutputStream output) {
	output.Vq((int)(byte) value);
	output.Vq((int)(byte) (value >> 8));}

	protected internal void WriteUInt32(int value, ArchiveOutputStream output) {
	WriteUInt16(value, output);
	WriteUInt16(value >> 16, output);}

	/// <summary>
	/// An empty encoding name selects nJ; an ArchiveException raised while encoding becomes an
	/// IOException naming the encoding.
	/// </summary>
	private byte[] EncodeString(string value) {
		try {
			if (textEncodingName.Equals("")) {
			return StringUtils.nJ(value);
		}

		return StringUtils.sd(value, textEncodingName);
		} catch (ArchiveException) {
			throw new System.IO.IOException("Invalid encoding " + textEncodingName + ".");
		}
	}

	/// <summary>
	/// Checks the local header, wraps the stored bytes in a SliceStream of the compressed length,
	/// adds a decryption layer for encrypted entries, then a CRC-checking decompression layer
	/// chosen by method.
	/// </summary>
	public ByteStream OpenEntryStream(int index) {
	if (this.entries == null) {
	throw new ArchiveException(199, "Zip file has closed");
	}

	ZipEntry entry = this.GetEntry(index);
	long dataOffset = this.ReadLocalHeader(entry, index);
	int method = entry.U();
	ByteStream stream = new SliceStream(this.ArchiveStreamHandle, dataOffset, entry.f());
	if (entry.Y()) {
		if (password.Length == 0) {
			throw new ArchiveException(105, "A password is required, but was not supplied.");
		}

		// G(), Z() and the remaining case each select their own decryption stream; only the AES
		// one receives the shared encryptionData.
		if (entry.G()) {
			stream = new AesDecryptStream(stream, this.password, entry.Ek(), entry.f(), this.encryptionData);
		} else if (entry.Z()) {
			stream = new ZipCryptoDecryptStream(stream, this.password, entry.f(), entry.b(), entry.Q());
		} else {
			stream = new PkzipDecryptStream(stream, this.password, entry.b(), entry.Er());
		}
	}

	bool verifyCrc=!entry.p();

	// 0 is stored data, 8 Deflate, 9 Deflate64, 12 BZip2 and 98 PPMd; any other method throws code
	// 199. The CRC is passed as the low 32 bits cast to int.
	switch (method) {
		case 0:
			return new CrcCheckStream(stream, (int)(entry.b() & 0xffffffffL), verifyCrc);
		case 8:
			return new DecompressionStream(stream, new InflateCodec(), 4096, (int)(entry.b() & 0xffffffffL), verifyCrc);
		case 9:
			return new DecompressionStream(stream, new Deflate64Codec(), 4096, (int)(entry.b() & 0xffffffffL), verifyCrc);
		case 98:
			return new DecompressionStream(stream, new PpmdCodec(entry.f()), 4096, (int)(entry.b() & 0xffffffffL), verifyCrc);
		case 12:
			return new BZip2Stream(stream, new BZip2Codec(), 4096, (int)(entry.b() & 0xffffffffL), verifyCrc);
		default:
			throw new ArchiveException(199, "Unsupported compression method");
		}}

	/// <summary>
	/// While an update is in progress the reader was already closed by BeginUpdate; clearing
	/// entries makes later OpenEntryStream calls throw code 199.
	/// </summary>
	public virtual void Close() {
		if (!updateInProgress) {
		this.ArchiveStreamHandle.c();
	}

	this.entries = null; }

	/// <summary>
	/// The reader is closed first so the file can be changed; lastWriteTime is recorded only when
	/// Q() holds.
	/// </summary>
	public void BeginUpdate() {
	this.ArchiveStreamHandle.c();
	this.updateInProgress = true;
	if (!this.ArchiveStreamHandle.Q()) return;
	this.lastWriteTime = new ArchiveFile(archivePath).r();
	}

	/// <summary>
	/// With no update in progress the reader is still open and is closed here; with one in progress
	/// only the flag is cleared, since BeginUpdate closed it.
	/// </summary>
	public void CancelUpdate() {
		if (this.updateInProgress) {
		this.updateInProgress = false;
	} else {
	this.ArchiveStreamHandle.c();
	}

	this.lastWriteTime = 0;
	}

	/// <summary>
	/// Reopens the reader on archivePath and rereads the directory only when r() differs from
	/// lastWriteTime; if that reread throws an IOException, the new reader is closed before
	/// rethrowing.
	/// </summary>
	public void Refresh() {
	if (!this.ArchiveStreamHandle.Q()) return;
	this.updateInProgress = false;
	ArchiveFile file = new ArchiveFile(archivePath);
	this.ArchiveStreamHandle = new ArchiveReader(file, "r");
	if (this.lastWriteTime != new ArchiveFile(archivePath).r())
	{
		this.entries = null;
		try {
			this.ReadCentralDirectory();
		} catch (System.IO.IOException ex) {
			this.ArchiveStreamHandle.c();
			throw ex;
		}
	}

	}

	/// <summary>
	/// Same steps as Refresh, awaiting ReadCentralDirectoryAsync instead.
	/// </summary>
	async public System.Threading.Tasks.Task RefreshAsync() {
		if (this.ArchiveStreamHandle.Q()) {
		this.updateInProgress = false;
		ArchiveFile file = new ArchiveFile(archivePath);
		this.ArchiveStreamHandle = new ArchiveReader(file, "r");
		if (this.lastWriteTime != new ArchiveFile(archivePath).r())
		{
			this.entries = null;
			try {
				await this.ReadCentralDirectoryAsync();
			} catch (System.IO.IOException ex) {
				this.ArchiveStreamHandle.c();
				throw ex;
			}
		}}
	}

	/// <summary>
	/// Returns false when Q() fails; otherwise true whenever r() on the archive file differs from
	/// the value BeginUpdate stored.
	/// </summary>
	public bool HasPendingChanges() {
		if (!this.ArchiveStreamHandle.Q()) return false;
	return this.lastWriteTime != new ArchiveFile(archivePath).r();
	}}
}
