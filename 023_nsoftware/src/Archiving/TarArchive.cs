/*
 * Reads and writes tar archives, optionally wrapped in gzip or bzip2. Opening an archive parses
 * its 512-byte headers into entries (TarHeader objects, each with its data offset) and builds a
 * parallel ayg list of TarHandler objects. Compressed archives are first expanded into a temp
 * file, and that file is parsed instead. Save rebuilds the whole archive from ayg: a header block
 * per entry, its data padded to a 512 boundary, and then extraNullBytes zero bytes, passing
 * through a compressor when one is enabled. AppendAsync and DeleteAsync edit uncompressed archives
 * through the entries offsets. The flags deferredClose, releasedForWrite and lastWriteTime tie
 * OpenForWrite, CloseStream and EnsureOpenStream together, so the entry list is reread only when
 * the archive file has changed.
 */
using System;
using System.Threading.Tasks;
using System.IO;

namespace Archiving {
	/// <summary>
	/// This instance is passed to the compressors and decompressors it creates, through the
	/// IByteSink, IPositionWriter and ISeekable2 interfaces.
	/// </summary>
	internal sealed class TarArchive : ArchiveCore, IByteSink, IPositionWriter, ISeekable2 {
		internal ArchiveStream archiveStream;
		/// <summary>
		/// ReadEntries fills ayg in the same loop order, so index i names the same entry in both
		/// lists; ExtractEntry and DeleteAsync depend on that.
		/// </summary>
		internal ObjectList entries;
		/// <summary>
		/// Zero by default; ExtractEntry passes symlinkAction == 0 as the last argument when it
		/// reports a symlink entry.
		/// </summary>
		private int symlinkAction;
		private bool useGzip = false;
		private bool useBzip2 = false;
		/// <summary>
		/// Passed to BZip2OutputStream when saving with bzip2; SetBlockSize stores it without a
		/// range check.
		/// </summary>
		private int blockSize = 9;
		/// <summary>
		/// Set by OpenForWrite on a compressed archive. While set, EnsureOpenStream leaves the
		/// stream alone and CloseStream takes its u() branch.
		/// </summary>
		private bool deferredClose = false;
		private bool filePermissions=false;
		private string invalidCharReplacement = "";
		internal string tempFile = "";
		private string tempPath = "";
		/// <summary>
		/// Set when OpenForWrite has already called u() on an uncompressed file archive, so the
		/// next CloseStream only clears the flag.
		/// </summary>
		private bool releasedForWrite = false;
		/// <summary>
		/// Holds ArchiveFile(bbe).mH() from OpenForWrite; EnsureOpenStream and ArchiveChanged
		/// compare against it to decide whether to reread. CloseStream resets it to 0.
		/// </summary>
		private long lastWriteTime = 0L;
		/// <summary>
		/// Zero bytes written after the last entry by Save and AppendAsync. 1024 is two 512-byte
		/// blocks. It can be set through the extranullbytes option, and 0 makes Save skip the
		/// trailer.
		/// </summary>
		private int extraNullBytes = 1024;
		/// <summary>
		/// Every file made by CreateTempFile is listed here so that Dispose can call mP on it.
		/// </summary>
		private System.Collections.ArrayList tempFiles=new System.Collections.ArrayList();
		/// <summary>
		/// Collects an ArchiveException raised inside WriteAt or Seek during decompression;
		/// DecompressToTemp throws it once the decompressor returns.
		/// </summary>
		internal ArchiveException lastError = null;
		/// <summary>
		/// Non-null only while DecompressToTemp runs, so FlushAsync and Close can reach the active
		/// decompressor.
		/// </summary>
		internal TarWriter tarWriter = null;
		internal BZip2Writer bzipWriter = null;
		/// <summary>
		/// bax is set only when owner implements IProgressSource; WriteAt and Seek fire progress
		/// through it.
		/// </summary>
		public TarArchive(object owner, object parent):base(parent) {
			if (owner is IProgressSource) {
				bax = (IProgressSource)owner;
			}
			bas=true;
			symlinkAction = 0;
		}

		/// <summary>
		/// Errors from I("") are swallowed so that the temp files are still handled and tempFiles
		/// is emptied.
		/// </summary>
		public override void Dispose(bool disposing) {
			try {
				I("");
			} catch (Exception) {}
			foreach (ArchiveFile file in tempFiles) file.mP();
			tempFiles.Clear();
		}

		/// <summary>
		/// The gzip and bzip2 output streams in Save receive this instance as their sink when bbb
		/// is true.
		/// </summary>
		public void WriteBytes(byte[] buffer, int offset, int count) {
			M(buffer, count, bbe, bbc);
		}

		/// <summary>
		/// Reads bytes from the current position up to the first zero byte and decodes them with
		/// DecodeName. If A() returns -1 before any zero byte, an IOException is thrown.
		/// </summary>
		private string ReadNullTerminatedString() {
			ByteBuffer buffer = new ByteBuffer();
			int value;
			while ((value = archiveStream.A()) > 0) {
				buffer.h((byte)(value & 0xff));
			}
			if (value == -1) throw new IOException("Expected null character not found.");
			return DecodeName(buffer.s());
		}

		/// <summary>
		/// Parses an octal field of length bytes at headerPos + offset. Spaces and zero bytes are
		/// skipped wherever they appear, and any other non-digit raises error 103 with both
		/// positions. Example: the bytes "17 " give 1*8+7 = 15.
		/// </summary>
		private long ReadOctal(long headerPos, long offset, int length) {
			long result = 0L;
			long position = headerPos + offset;
			archiveStream.f(position);
			for (int i = 0; i < length; i++) {
				byte digit = (byte)archiveStream.A();
				if (digit >= '0' && digit <= '7') {
					result = result * 8 + (digit - '0');
				} else if (digit != ' ' && digit != 0){
					throw new ArchiveException(103, "A numeric field in the header contains non-numeric data. The file entry starts at pos:" + headerPos.ToString() + ", off=" + offset.ToString());
				}
			}
			return result;
		}

		/// <summary>
		/// Builds the octal digits from the least significant digit up, prepending each remainder.
		/// Example: 1000 gives remainders 0,5,7,1 and so "1750".
		/// </summary>
		private String ToOctalString(long value) {
			if (value == 0L) return "0";
			else {
				String digits = "";
				long quotient;
				while (value != 0L) {
					quotient = value / 8;
					digits = (value - (quotient * 8)) + digits;
					value = quotient;
				}
				return digits;
			}
		}

		/// <summary>
		/// Header blocks are 512-byte aligned. The next header follows this header plus size bytes
		/// of data rounded up to 512. Example: headerPos 0, size 700 gives end 1212 and remainder
		/// 188, so the next header is at 1536. -1 means the result reached archiveStream.X().
		/// </summary>
		private long NextHeaderOffset(long headerPos, long size) {
			long next;
			long end=headerPos + 512 + size;
			long remainder=end %512;
			if (remainder == 0) next = end;
			else next = end + (512 - remainder);
			if (next >= archiveStream.X()) return -1L;
			else return next;
		}

		/// <summary>
		/// Produces a zero value in octal form. For length 8: five spaces, '0', a space and a final
		/// zero byte. BuildHeader uses it for both fields at 108 and 116.
		/// </summary>
		private byte[] CreateIdField(int length) {
			byte[] field = new byte[length];
			for (int i = 0; i < length; i++) field[i] = (byte)' ';
			field[length - 3] = (byte)'0';
			field[length - 1] = 0;
			return field;
		}

		/// <summary>
		/// Right-aligns the octal digits so they end at index length-2, with spaces before them and
		/// a space in the last byte. For length 12 at most 11 digits fit, so values of 8^11 =
		/// 8589934592 or more throw. Example: 1000 puts "1750" at indices 7 to 10.
		/// </summary>
		private byte[] FormatOctalField(long value, int length) {
			byte[] field = new byte[length];
			for (int i = 0; i < length - 1; i++) field[i] = (byte)' ';
			field[length - 1] = (byte)' ';
			String digits;
			digits=ToOctalString(value);
			if (digits.Length > length - 1) throw new IOException("Value too large");
			System.Array.Copy(ArchiveHelpers.K(digits), 0, field, length - 1 - digits.Length, digits.Length);
			return field;
		}

		/// <summary>
		/// Checksum layout: octal digits ending at index 5, a zero byte at index 6 and a space at
		/// index 7. Values needing more than six octal digits throw.
		/// </summary>
		private byte[] FormatChecksum(long value) {
			byte[] field = new byte[8];
			for (int i = 0; i < 8; i++) field[i] = (byte)' ';
			field[6] = 0;
			String digits;
			digits = ToOctalString(value);
			if (digits.Length > 6) throw new System.IO.IOException("Checksum too large");
			System.Array.Copy(ArchiveHelpers.K(digits), 0, field, 6 - digits.Length, digits.Length);
			return field;
		}

		/// <summary>
		/// The checksum field at 148 is still zero when BuildHeader calls this. Adding 256 counts
		/// those eight bytes as spaces (8 * 32), which is how the tar checksum treats that field.
		/// </summary>
		internal long ComputeChecksum(byte[] header) {
			long sum = 0L;
			for (int i = 0; i < header.Length; i++) sum += header[i];
			return sum + 256L;
		}

		/// <summary>
		/// Base-256 form: 0x80 and three zero bytes, then the value as 8 big-endian bytes in
		/// indices 4 to 11. IsBinaryNumber and ReadBinaryNumber read this same layout back.
		/// </summary>
		private byte[] EncodeBinaryNumber(long value) {
			byte[] field=new byte[12];
			field[0] = (byte)0x80;
			field[1] = field[2] = field[3] = 0;
			for (int i = 0; i < 8; i++) {
				field[11 - i] = (byte)(value & 0xFF);
				value >>= 8;
			}
			return field;
		}

		/// <summary>
		/// Branches on the same bal test as DecodeName, so names written here decode back the same
		/// way.
		/// </summary>
		private byte[] EncodeName(string name) {
			if (ArchiveHelpers.W(bal)) return ArchiveHelpers.K(name);
			else return ArchiveHelpers.s(name, bal);
		}

		/// <summary>
		/// Lays out one 512-byte tar header block: name at 0, the 8 bytes of header.V at 100, the
		/// id fields at 108 and 116, header.y at 124, seconds at 136, the type byte at 156, the
		/// link name at 157 and the checksum at 148.
		/// </summary>
		private byte[] BuildHeader(TarHeader header) {
			byte[] block = new byte[512];
			for (int i = 0; i < 512; i++) block[i] = 0;
			byte[] nameBytes = this.EncodeName(header.B);
			// The name field spans bytes 0 to 99. A limit of 99 leaves at least one zero byte,
			// which ReadNullTerminatedString needs to find the end.
			if (nameBytes.Length > 99) {
				M(103, "Compressed name of file is too long for tar header.");
			}

			System.Array.Copy(nameBytes, 0, block, 0, nameBytes.Length);
			System.Array.Copy(header.V, 0, block, 100, 8);
			System.Array.Copy(CreateIdField(8), 0, block, 108, 8);
			System.Array.Copy(CreateIdField(8), 0, block, 116, 8);
			// 8589934592 is 8^11, the first value that FormatOctalField cannot fit into 11 digits,
			// so larger values switch to the binary form.
			if (header.y >= 8589934592L) {
				byte[] sizeBytes = EncodeBinaryNumber(header.y);
				System.Array.Copy(sizeBytes, 0, block, 124, 12);
			} else {
				System.Array.Copy(FormatOctalField(header.y, 12), 0, block, 124, 12);
			}
			// header.c is divided by 1000 here, and ReadEntries multiplies the stored value by
			// 1000, so the field holds whole seconds.
			long seconds = header.c / 1000;
			if (seconds >= 8589934592L) {
				byte[] timeBytes = EncodeBinaryNumber(seconds);
				System.Array.Copy(timeBytes, 0, block, 136, 12);
			} else {
				System.Array.Copy(FormatOctalField(seconds, 12), 0, block, 136, 12);
			}
			// A non-empty bon takes precedence over boo, and either one takes precedence over bop.
			// Each link name has the same 99-byte limit as the entry name.
			if (!header.bon.Equals("")) {
				block[156] = 50;
				byte[] symlinkBytes = this.EncodeName(header.bon);
				if (symlinkBytes.Length > 99) {
					M(103, "SymLink name of file is too long for tar header.");
				}

				System.Array.Copy(symlinkBytes, 0, block, 157, symlinkBytes.Length);
			} else if (!header.boo.Equals("")) {
				block[156] = 49;
				byte[] hardlinkBytes = this.EncodeName(header.boo);
				if (hardlinkBytes.Length > 99) {
					M(103, "HardLink name of file is too long for tar header.");
				}
				System.Array.Copy(hardlinkBytes, 0, block, 157, hardlinkBytes.Length);
			} else if (header.bop) block[156] = 53;
			// Must run after every other field is filled, because the sum covers the whole block.
			long checksum = ComputeChecksum(block);
			System.Array.Copy(FormatChecksum(checksum), 0, block, 148, 8);
			return block;
		}

		public override ObjectList GetEntryList() {
			return ayg;
		}


		/// <summary>
		/// For compressed archives only deferredClose is set. For an uncompressed file archive the
		/// stream gets u(), and the current mH() is remembered so that EnsureOpenStream can skip
		/// rereading an archive this instance just wrote.
		/// </summary>
		protected internal override void OpenForWrite() {
			if (useGzip || useBzip2) {
				deferredClose = true;
				return;
			}
			if (base.N == null) {
				archiveStream.u();
				releasedForWrite = true;
				lastWriteTime = new ArchiveFile(bbe).mH();
			}
		}

		/// <summary>
		/// When OpenForWrite already called u() on an uncompressed archive, only the flag is
		/// cleared. Otherwise u() runs here. Either way lastWriteTime drops to 0, so the next
		/// change check compares against 0.
		/// </summary>
		protected internal void CloseStream() {
			if (releasedForWrite && !deferredClose) releasedForWrite = false;
			else {
				archiveStream.u();
				deferredClose = false;
			}
			lastWriteTime = 0L;
		}

		/// <summary>
		/// Three cases. With deferredClose set, nothing happens. An uncompressed in-memory source
		/// (base.N) is rewound with f(0L). Otherwise the stream is reopened on tempFile or bbe for
		/// reading.
		/// </summary>
		protected internal override void EnsureOpenStream() {
			releasedForWrite = false;
			if (deferredClose) {
			} else if (!useGzip && !useBzip2 && base.N != null)  {
				archiveStream.f(0L);
			} else {
				ArchiveFile file = new ArchiveFile(useGzip || useBzip2 ? tempFile : bbe); 
				archiveStream = new ArchiveStream(file, "r");
				// Entries are reread only when bak is not 1 and the file's mH() differs from the
				// value OpenForWrite recorded. On an IOException the fresh stream gets u() before
				// the exception is rethrown.
				if (bak !=1 && lastWriteTime != file.mH()) {
					try {
						ReadEntries();
					} catch (System.IO.IOException e) {
						archiveStream.u();
						throw e;
					}
				}
			}
		}

		/// <summary>
		/// Async twin of EnsureOpenStream with the same three cases; it rereads through
		/// ReadEntriesAsync.
		/// </summary>
		protected internal override async Task ReopenAsync() {
			releasedForWrite = false;
			if (deferredClose) return;
			if (!useGzip && !useBzip2 && base.N != null) {
				archiveStream.f(0L);
				return;
			}
			ArchiveFile file = new ArchiveFile(useGzip || useBzip2 ? tempFile : bbe); archiveStream = new ArchiveStream(file, "r");
			if (bak == 1 || !(lastWriteTime != file.mH())) return;
			try {
				await ReadEntriesAsync();
			} catch (IOException e) {
				archiveStream.u();
				throw e;
			}
		}

		/// <summary>
		/// Always false while a compressed write is deferred; AppendAsync uses it to decide whether
		/// to reopen before appending.
		/// </summary>
		private bool ArchiveChanged() {
			if (deferredClose) return false;
			return lastWriteTime != new ArchiveFile(bbe).mH();
		}

		public bool UseGzipCompression() {
			return useGzip;
		}

		public void SetUseGzipCompression(bool value) {
			// The compression, block size and other busy-guarded setters reject changes with code
			// 125 while IStateGuard.M() reports true.
			if (((IStateGuard)this).M()) M(125, "Component is busy.");
			useGzip = value;
		}

		public bool UseBzip2Compression() {
			return useBzip2;
		}

		public void SetUseBzip2Compression(bool value) {
			if (((IStateGuard)this).M()) M(125, "Component is busy.");
			useBzip2 = value;
		}

		public int BlockSize() {
			return blockSize;
		}

		public void SetBlockSize(int value) {
			if (((IStateGuard)this).M()) M(125, "Component is busy.");
			blockSize = value;
		}

		public bool SetFilePermissions() {
			return filePermissions;
		}

		public void SetFilePermissionsValue(bool value) {
			// Passing true always throws code 131.
			if (value) throw new ArchiveException(131, "Tar permissions not supported in .NET.");
			filePermissions=value;
		}

		public string InvalidCharReplacement() {
			return invalidCharReplacement;
		}

		public void SetInvalidCharReplacement(string value) {
			invalidCharReplacement = value;
		}

		/// <summary>
		/// Writes one ayg entry to output and, depending on bbb and compression, also hands the
		/// same bytes to M. Link entries get a header only. Skipped entries write nothing.
		/// Otherwise a header, the data and zero padding to 512 are written, and FI(index) runs at
		/// the end.
		/// </summary>
		private void WriteEntry(int index, StreamWrapper output) {
			TarHandler entry = (TarHandler)ayg[index];
			String path = entry.MM();
			TarHeader header = new TarHeader();
			header.B = Fl(entry.K());
			// Symlink and hardlink entries take a zero size and DateTimeUtil.q() for their time.
			// Note that the link header goes to M whenever bbb is set, without the compression
			// test used below.
			if (!entry.MN().Equals("") || !entry.Mq().Equals("")) {
				header.y = 0;
				header.c = DateTimeUtil.q();
				header.bon = entry.MN();
				header.boo = entry.Mq();
				byte[] linkHeader = BuildHeader(header);
				if (output != null) {
					output.BE(linkHeader);
				}
				if (bbb) M(linkHeader, linkHeader.Length, bbe, bbc);
				return;
			}

			// A one-element array, so that q(index, skip) can change the decision. An entry for
			// which e(index) is false is always skipped and reported with code 136.
			bool[] skip = new bool[] { V(path, index)};
			if (!e(index)) {
				skip[0] = true;
				u("File has relative path outside the root folder.", 136, index, ((IEntry)ayg[index]).K(), true);
			}
			q(index, skip);
			if (skip[0]) {
				return;
			}
			ArchiveFile file = new ArchiveFile(path);
			StreamWrapper source = entry.MB();
			byte[] mode = entry.MJ();
			if(mode!=null) {
                header.V = mode;
            }
			// The size comes from one of three places: 0 for a folder (which also gets bop),
			// source.BU() when the entry has its own stream, or file.mF() from disk.
			if (file.Em()) {
				header.y=0;
				header.M();
				header.bop = true;
				header.c = file.mH();
			} else if(source!=null) {
                header.y = source.BU();
                header.c = TimeConverter.u(entry.G());
            }else {
				header.y = file.mF();
				header.c = file.mH();
			}
			// A negative time would be written through FormatOctalField as garbage digits, so it
			// is clamped to 0.
			if (header.c < 0) {
				header.c = 0;
			}

			entry.L(header.y);
			entry.e(header.y);

			// Checked only after the size was taken from the file, and only when the entry has no
			// stream of its own.
			if (source==null && !file.mk()) {
				throw new ArchiveException(111, "File not found: " + path);
			}
			byte[] fileHeader = BuildHeader(header);
			if (output != null) {
				output.BE(fileHeader);
			}
			// When compressing, the header reaches M through the compressor sink instead of here,
			// so it is not counted twice.
			if (!useGzip && !useBzip2 && bbb) {
				M(fileHeader, fileHeader.Length, bbe, bbc);
			}

			// Folders end after their header block.
			if (file.Em()) { return; }

			byte[] buffer = new byte[IStateGuard.baw];
			int read;
			int padding = 0;
			if (source == null) source = new EntryStream(path);
			while ((read = source.a(buffer, 0, IStateGuard.baw)) != -1) {
				if (bam) break;
				bbc += read;
				if (!bbb) {
					M(null, 0, bbe, bbc);
				} else if (!useGzip && !useBzip2) {
					M(buffer, read, bbe, bbc);
				}
				if (output != null) {
					output.E(buffer, 0, read);
				}
				// 512 - padding is the number of bytes already used in the current block. Example:
				// a first read of 700 gives 512 - (1212 % 512) = 324. A second read of 100 gives
				// 512 - (288 % 512) = 224, so 800 bytes are padded to 1024.
				padding = 512 - ((512 - padding + read) % 512);
				if(padding==512) padding=0;
				this.NN(0);
			}
			source.BN();
			byte[] paddingBytes = new byte[padding];
			for (int i = 0; i < padding; i++) paddingBytes[i] = 0;
			if (output != null) {
				output.BE(paddingBytes);
			}
			if (!useGzip && !useBzip2 && bbb) {
				M(paddingBytes, padding, bbe, bbc);
			}

			FI(index);
		}

		/// <summary>
		/// Async twin of WriteEntry. The steps are the same; only the reads and writes are awaited,
		/// and Nw(0) replaces NN(0).
		/// </summary>
		private async Task WriteEntryAsync(int index, StreamWrapper output) {
			TarHandler entry = (TarHandler)ayg[index];
			String path = entry.MM();
			TarHeader header = new TarHeader();
			header.B = Fl(entry.K());
			if (!entry.MN().Equals("") || !entry.Mq().Equals("")) {
				header.y = 0;
				header.c = DateTimeUtil.q();
				header.bon = entry.MN();
				header.boo = entry.Mq();
				byte[] linkHeader = BuildHeader(header);
				if (output != null) {
					output.BE(linkHeader);
				}
				if (bbb) M(linkHeader, linkHeader.Length, bbe, bbc);
				return;
			}

			bool[] skip = new bool[] { V(path, index)};
			if (!e(index)) {
				skip[0] = true;
				u("File has relative path outside the root folder.", 136, index, ((IEntry)ayg[index]).K(), true);
			}
			q(index, skip);
			if (skip[0]) {
				return;
			}
			ArchiveFile file = new ArchiveFile(path);
			StreamWrapper source = entry.MB();
			byte[] mode = entry.MJ();
			if (mode != null) {
				header.V = mode;
			}
			if (file.Em()) {
				header.y = 0;
				header.M();
				header.bop = true;
				header.c = file.mH();
			} else if (source != null) {
				header.y = source.BU();
				header.c = TimeConverter.u(entry.G());
			} else {
				header.y = file.mF();
				header.c = file.mH();
			}
			if (header.c < 0) {
				header.c = 0;
			}

			entry.L(header.y);
			entry.e(header.y);

			if (source == null && !file.mk()) {
				throw new ArchiveException(111, "File not found: " + path);
			}
			byte[] fileHeader = BuildHeader(header);
			if (output != null) {
				output.BE(fileHeader);
			}
			if (!useGzip && !useBzip2 && bbb) {
				M(fileHeader, fileHeader.Length, bbe, bbc);
			}

			if (file.Em()) { return; }

			byte[] buffer = new byte[IStateGuard.baw];
			int read, padding = 0;
			if (source == null) source = new EntryStream(path);
			while ((read = await source.d(buffer, 0, IStateGuard.baw)) != -1) {
				if (bam) break;
				bbc += read;
				if (!bbb) {
					M(null, 0, bbe, bbc);
				} else if (!useGzip && !useBzip2) {
					M(buffer, read, bbe, bbc);
				}
				if (output != null) {
					await output.k(buffer, 0, read);
				}
				padding = 512 - ((512 - padding + read) % 512);
				if (padding == 512) padding = 0;
				await Nw(0);
			}
			source.BN();
			byte[] paddingBytes = new byte[padding];
			for (int i = 0; i < padding; i++) paddingBytes[i] = 0;
			if (output != null) {
				output.BE(paddingBytes);
			}
			if (!useGzip && !useBzip2 && bbb) {
				M(paddingBytes, padding, bbe, bbc);
			}

			FI(index);
		}

		/// <summary>
		/// Builds the name stored inside the gzip header. Examples: "" gives "temp.tar", "a.tar.gz"
		/// gives "a.tar" (the name after FX), "a.tgz" gives "a.tar", and "a.zip" gives
		/// "a.zip.temp.tar".
		/// </summary>
		private string GetInnerTarName(string name) {
			if (name.Equals("")) return "temp.tar";
			name = FX(name);
			if (name.EndsWith(".tar.gz", StringComparison.Ordinal)) return ArchiveHelpers.G(name, 0, name.Length - 3);
			else if (name.EndsWith(".tgz", StringComparison.Ordinal)) return ArchiveHelpers.G(name, 0, name.Length - 4) + ".tar";
			else return name + ".temp.tar";
		}

		/// <summary>
		/// Copies every entry not matching name into a temp file, then puts it in place of bbe.
		/// Compressed archives are rejected with code 122.
		/// </summary>
		public async Task DeleteAsync(String name) {
			if (((IStateGuard)this).M()) M(125, "Component is busy.");
			if(useGzip) M(122, ".tar.gz files cannot be deleted from.");
			if(useBzip2) M(122, ".bz2 files cannot be deleted from.");
			try {
				bam = false;
				await OpenAsync();
				await ReopenAsync();
				bak = 2;
				// The copy is built beside the archive and replaces bbe only after every entry has
				// been copied.
				ArchiveFile tempArchive = ArchiveFile.R("ipwz", "tmp");
				ArchiveWriteStream output = new ArchiveWriteStream(tempArchive);
				archiveStream.f(0L);
				byte[] buffer = new byte[1024];
				for (int i = 0; i < entries.Count; i++) {
					long entrySize;
					// Each bom is header offset + 512, so the gap between consecutive bom values
					// is one header plus padded data, counted from the start of this entry's
					// header. The last entry runs to X(), which takes in the trailing zero blocks.
					if (i == entries.Count - 1) entrySize = archiveStream.X() - ((TarHeader)entries[i]).bom + 512;
					else entrySize = ((TarHeader)entries[i + 1]).bom - ((TarHeader)entries[i]).bom;
					String entryName = ((TarHandler)ayg[i]).K();
					// An entry is dropped when g matches it against name and does not match it
					// against ayi; its bytes are passed over through d() in int-sized steps.
					if (g(entryName, name, false) && !g(entryName, ayi, false)) {
						long toSkip = entrySize;
						while (toSkip > 0) {
							int step = (int)Math.Min(toSkip, (long)int.MaxValue);
							archiveStream.d(step);
							toSkip -= step;
						}
						continue;
					}
					long remaining = entrySize;
					while (remaining > 0) {
						int chunk = remaining < 1024 ? (int)remaining : 1024;
						await archiveStream.v(buffer, 0, chunk); await output.k(buffer, 0, chunk);
						remaining -= chunk;
						await Nw(0);
						if (bam) break;
					}
					// On cancellation the temp copy is closed and handed to mP, and the original
					// archive is left as it was.
					if (bam) {
						output.BN();
						tempArchive.mP();
						bam = false;
						bak = 1;
						return;
					}
				}
				// Order matters: the stream on bbe is closed before that file gets mP, and the
				// temp file is then moved onto the name. OpenAsync then rebuilds entries and ayg
				// from the new file.
				output.BN();
				CloseStream();
				new ArchiveFile(bbe).mP();
				tempArchive.M(new ArchiveFile(bbe));
				archiveStream = new ArchiveStream(bbe, "r");
				bak=1;
				await OpenAsync();
			} catch (IOException e) {
				X(e);
			}
		}

		/// <summary>
		/// Adds a single file to the end of an uncompressed archive in place, writing after the
		/// existing data and finishing with a new zero trailer. Compressed archives are rejected
		/// with code 121.
		/// </summary>
		public async Task AppendAsync(String filePath, String entryName) {
			if (((IStateGuard)this).M()) M(125, "Component is busy.");
			if (useGzip) M(121, ".tar.gz files cannot be appended to.");
			if (useBzip2) M(121, ".bz2 files cannot be appended to.");
			bam = false;
			try {
				bbc = 0;
				bbd = new ArchiveFile(filePath).mF();
				// The list is reread when the archive is not in state 1 or its file changed since
				// OpenForWrite, so that the entries end position below is current.
				if (bak != 1 || ArchiveChanged()) await OpenAsync();
				bak = 2;
				archiveStream = new ArchiveStream(bbe, "rw");
				TarHeader header = new TarHeader();
				header.B = entryName;
				ArchiveFile file = new ArchiveFile(filePath);
				header.c = file.mH();
				if (header.c < 0) header.c = 0;
				// When Lr(filePath) holds, the header has size 0 and no data or padding is
				// written.
				if (Lr(filePath)) header.y = 0;
				else header.y = file.mF();
				if (!new ArchiveFile(filePath).mk()) throw new ArchiveException(111, "File not found: " + filePath);
				byte[] headerBytes = BuildHeader(header);
                // Scans backward for the last non-zero byte, which passes over the existing zero
                // trailer. If every byte is zero, position ends at -1.
                long position = archiveStream.X();
                while (--position >= 0) {
                    archiveStream.f(position);
                    if (archiveStream.v() != 0x0) break;
                }
                // Rounds up to the block after the last non-zero byte. Example: a last non-zero
                // byte at 1300 gives 1812 / 512 * 512 = 1536; position -1 gives 0.
                position = (position + 0x200) / 0x200 * 0x200;
                // Data can end in zero bytes, so the scan may stop inside the last entry. Its
                // padded data end is a lower bound. Example: bom 512 and size 700 give 1723 / 512
                // * 512 = 1536.
                if (entries != null && entries.Count > 0) {
                    TarHeader last = (TarHeader)entries[entries.Count - 1];
                    long dataEnd = (last.bom + last.y + 0x1FF) / 0x200 * 0x200;
                    if (position < dataEnd) position = dataEnd;
                }
                archiveStream.X(position);
				archiveStream.f(position);
				archiveStream.i(headerBytes);
				if (bbb) M(headerBytes, headerBytes.Length, bbe, bbc);
				if (!Lr(filePath)) {
					EntryStream source = new EntryStream(filePath);
					byte[] buffer = new byte[IStateGuard.baw];
					int read;
					while ((read = await source.d(buffer, 0, IStateGuard.baw)) != -1) {
						if (bam) break;
						bbc += read;
						if (!bbb) M(null, 0, bbe, bbc);
						else M(buffer, read, bbe, bbc);
						await archiveStream.M(buffer, 0, read);
						await Nw(0);
					}
					source.BN();

					// On cancellation, position is passed to archiveStream.X again, and the stream
					// is closed without reopening.
					if (bam) {
						archiveStream.X(position);
						CloseStream();
						bak = 0;
						return;
					}
					// Pads to a 512 boundary using the file's size; the new zero trailer follows
					// in the same write. Example: 700 bytes give 324 bytes of padding.
					int padding = (int)(512 - (file.mF() % 512));
					if (padding == 512) padding = 0;
					byte[] trailer = new byte[padding + extraNullBytes];
					for (int i = 0; i < padding + extraNullBytes; i++) trailer[i] = 0;
					archiveStream.i(trailer);
					// Only the padding is counted toward M; the trailer bytes are not.
					if (bbb) M(trailer, padding, bbe, bbc);
				}
				CloseStream();
				bak = 0;
				await OpenAsync();
			} catch (IOException e) {
				X(e);
			} finally {
				// Any path other than state 1 leaves bak at 0.
				if (bak != 1) bak = 0;
			}
		}

		/// <summary>
		/// The writers are non-null only during DecompressToTemp, so usually only the base flush
		/// runs.
		/// </summary>
		public override async Task FlushAsync() {
			await BaseFlushAsync();
			if (tarWriter != null) await tarWriter.Jm();
			if (bzipWriter != null) await bzipWriter.Jm();
		}

		public override void Close() {
			base.Close();
			if (tarWriter != null) tarWriter.JE();
			if (bzipWriter != null) bzipWriter.JE();
		}

		/// <summary>
		/// Writes every ayg entry whose ayh flag is set, then the zero trailer, to bar or to a new
		/// file at bbe. When bbe is empty and bar is null there is no target, and output stays
		/// null.
		/// </summary>
		public override async Task SaveAsync() {
			if (((IStateGuard)this).M()) M(125, "Component is busy.");
			StreamWrapper output = null;
			try {
				if (!BO()) return;
				bak =2;
				StreamWrapper target;
				// bar takes precedence over bbe. The same condition, bar == null || bao, decides
				// whether output gets BN() at the end.
				if (bar != null) target = bar;
				else target = bbe.Equals("") ? null : new ArchiveWriteStream(bbe);
				// The compressed streams take this instance as their sink only when bbb is true,
				// which is why the plain-path calls to M below test the compression flags.
				if (useGzip) {
					output = new GzipOutputStream(target, bal, bbb ? this : null);
					((GzipOutputStream)output).q(GetInnerTarName(bbe));
					((GzipOutputStream)output).s(MY());
					((IGzipFinish)(GzipOutputStream)output).M(bar == null || bao);
				} else if(useBzip2) {
					output = new BZip2OutputStream(target, blockSize, bbb ? this : null);
					((BZip2OutputStream)output).M(bar == null || bao);
				} else output = target;
				// Entries are skipped once bam becomes true, but the trailer is still written.
				for (int i = 0; i < ayg.Count; i++) if (ayh[i] && !bam) await WriteEntryAsync(i, output);
				if (extraNullBytes > 0) {
					byte[] trailer = new byte[extraNullBytes];
					for (int j = 0; j < extraNullBytes; j++) trailer[j] = 0;
					if (output != null) {
						await output.k(trailer, 0, extraNullBytes);
					}
					if (!useGzip && !useBzip2 && bbb) M(trailer, extraNullBytes, MU(), bbc);

				}
				if ((useGzip || useBzip2 || bar == null || bao) && output != null) output.BN();
			} catch (System.Exception e) {
				try {
					if ((useGzip || useBzip2 || bar == null || bao) && output != null) output.BN();
				} catch (Exception) {}
				X(e);
			} finally {
				bak = 0;
			}
			// On cancellation the partial file at bbe gets mP and O() runs. This happens after the
			// finally block has reset bak.
			if (bam) {
				try {
					new ArchiveFile(bbe).mP();
				} catch (Exception) {}
				await O();
			}
		}

		/// <summary>
		/// Synchronous twin of SaveAsync with the same target choice, trailer and cancellation
		/// handling; it finishes with Q().
		/// </summary>
		public override void Save() {
			if (((IStateGuard)this).M()) M(125, "Component is busy.");
			StreamWrapper output = null;
			try {
				if (!BO()) return;
				bak = 2; StreamWrapper target;
				if (bar != null) target = bar;
				else target = bbe.Equals("") ? null : new ArchiveWriteStream(bbe);
				if (useGzip) {
					output = new GzipOutputStream(target, bal, bbb ? this : null);
					((GzipOutputStream)output).q(GetInnerTarName(bbe));
					((GzipOutputStream)output).s(MY());
					((IGzipFinish)(GzipOutputStream)output).M(bar == null || bao);
				} else if(useBzip2) {
					output = new BZip2OutputStream(target, blockSize, bbb ? this : null);
					((BZip2OutputStream)output).M(bar == null || bao);
				} else output = target;
				for (int i = 0; i < ayg.Count; i++) if (ayh[i] && !bam) WriteEntry(i, output);
				if (extraNullBytes > 0) {
					byte[] trailer = new byte[extraNullBytes];
					for (int j = 0; j < extraNullBytes; j++) trailer[j] = 0;
					if (output != null) {
						output.E(trailer, 0, extraNullBytes);
					}
					if (!useGzip && !useBzip2 && bbb) M(trailer, extraNullBytes, this.MU(), bbc);
				}
				if((useGzip || useBzip2 || bar == null || bao) && output != null) output.BN();
			} catch (System.Exception e) {
				try {
					if ((useGzip || useBzip2 || bar == null || bao) && output != null) output.BN();
				} catch (Exception) {}
				X(e);
			} finally {
				bak=0;
			}
			if (bam) {
				try {
					new ArchiveFile(bbe).mP();
				} catch (Exception) {}
				Q();
			}
		}

		/// <summary>
		/// bbe is emptied after base.s(data), so a later Save without bar has no file target.
		/// </summary>
		public void LoadFromBytes(byte[] data) {
			if (((IStateGuard)this).M()) M(125, "Component is busy.");
			try {
				base.M(); ((IStateGuard)this).c(); base.s(data); bbe = "";
			} catch (IOException e) {
				X(e);
			}
		}

		/// <summary>
		/// entries is dropped with the stream, because its offsets refer to that stream.
		/// </summary>
		protected internal override void ReleaseStreams() {
			if (archiveStream != null) CloseStream();
			entries = null;
		}

		/// <summary>
		/// An ArchiveException from NN(0) is stored in lastError instead of propagating through the
		/// decompressor that calls back here.
		/// </summary>
		public void WriteAt(long position, int percent) {
			if (bax != null) bax.FireProgress(null, "", position, percent);
			try {
				this.NN(0);
			} catch (ArchiveException e) {
				lastError = e;
			}
		}

		/// <summary>
		/// Same body as WriteAt: progress through bax, with any ArchiveException from NN(0) kept in
		/// lastError.
		/// </summary>
		public void Seek(long position, int percent) {
			if (bax != null) bax.FireProgress(null, "", position, percent);
			try {
				this.NN(0);
			} catch (ArchiveException e) {
				lastError = e;
			}
		}

		/// <summary>
		/// Uses the default temp location when TempPath() is empty; otherwise it creates the file
		/// in that folder.
		/// </summary>
		private ArchiveFile CreateTempFile(string prefix, string suffix) {
			ArchiveFile file = null;
			if (ArchiveHelpers.W(TempPath())) {
				file = ArchiveFile.R(prefix, suffix);
			}else {
				ArchiveFile folder = new ArchiveFile(TempPath());
				file = ArchiveFile.y(prefix, suffix, folder);
			}
			tempFiles.Add(file);
			return file;
		}

		protected internal override void AddNewEntry() {
			ayg.Add(new TarHandler());
		}


		/// <summary>
		/// Expands the compressed archive from base.N, or from the file bbe, into a new temp file
		/// and stores its name in tempFile for ReadEntries to open. lastError is cleared first so
		/// that only errors raised during this run are thrown.
		/// </summary>
		private void DecompressToTemp() {
			ArchiveFile file = CreateTempFile("tmp", ".tmp");
			tempFile = file.EY();
			lastError = null;
			StreamWrapper source = base.N;
			if (source == null) source = new EntryStream(bbe);
			if (useGzip) {
				SaveProgressSink sink = new SaveProgressSink(this);
				tarWriter = new TarWriter(sink, this);
				tarWriter.BP(source); tarWriter.js(); tarWriter.G(tempFile); tarWriter.jh(); tarWriter.I("");
				tarWriter = null;
			} else if (useBzip2) {
				ExtractProgressSink sink = new ExtractProgressSink(this);
				bzipWriter = new BZip2Writer(sink, this);
				bzipWriter.BP(source); bzipWriter.n(); bzipWriter.i(tempFile); bzipWriter.t(); bzipWriter.I("");
				bzipWriter = null;
			}
			// Errors captured in WriteAt or Seek surface here, after the writer fields have been
			// reset to null.
			if (lastError != null) {
				throw lastError;
			}
		}

		/// <summary>
		/// Async twin of DecompressToTemp.
		/// </summary>
		private async Task DecompressToTempAsync() {
			ArchiveFile file = CreateTempFile("tmp", ".tmp");
			tempFile = file.EY(); 
			lastError = null;
			StreamWrapper source = base.N;
			if (source == null) source = new EntryStream(bbe);
			if (useGzip) {
				SaveProgressSink gzipSink = new SaveProgressSink(this);
				tarWriter = new TarWriter(gzipSink, this);
				await tarWriter.Bk(source); await tarWriter.jV(); tarWriter.G(tempFile); await tarWriter.jA(); tarWriter.I("");
				tarWriter = null;
			} else if (useBzip2) {
				ExtractProgressSink bzipSink = new ExtractProgressSink(this);
				bzipWriter = new BZip2Writer(bzipSink, this);
				await bzipWriter.Bk(source); await bzipWriter.L(); bzipWriter.i(tempFile); await bzipWriter.s(); bzipWriter.I("");
				bzipWriter = null;
			}
			if (lastError != null) {
				throw lastError;
			}
		}

		/// <summary>
		/// Picks a source (temp file after decompression, base.N, or bbe), walks the header chain
		/// into entries, then rebuilds ayg with one TarHandler per entry in the same order.
		/// </summary>
		private void ReadEntries() {
			long offset = 0L;
			string longName = null;
			if (useGzip || useBzip2) {
				DecompressToTemp();
				if (bam) return;
				archiveStream = new ArchiveStream(tempFile, "r");
			} else if (base.N != null) {
				archiveStream = new ArchiveStream(base.N);
			} else {
				archiveStream = new ArchiveStream(bbe, "r");
			}
			entries = new ObjectList();
            // An empty stream produces an empty list without attempting to read a header.
            if(archiveStream.X()==0) {
                offset = -1;
            }
			while (offset!=-1) {
				TarHeader header=null;
				try {
					header = ReadHeader(offset);
				} catch (ArchiveException e) {
					 V(e.mI(), e.mD(), entries.Count, "");
				}
				// A missing or failed header gets one retry at the next block. Two such blocks in
				// a row end the walk, which matches the two zero blocks that Save and AppendAsync
				// write at the end.
				if (header==null && (offset=NextHeaderOffset(offset, 0L))!=-1) {
					try {
						header = ReadHeader(offset);
					} catch (ArchiveException e) {
						 V(e.mI(), e.mD(), entries.Count, "");
					}
				}
				if (header==null) break;
				// A header with boq carries a long name. It is not listed; its name replaces B on
				// the next real header and is then cleared.
				if(header.boq) {
                    longName=header.B;
                }else {
					if (!ArchiveHelpers.W(longName)) {
						header.B = longName;
						longName = null;
					}
					entries.Add(header);
				}
				offset = NextHeaderOffset(offset, header.y);
			}
			// Times are multiplied back to milliseconds; each entry gets size y for both L and e.
			ayg.Clear();
			for (int i = 0; i < entries.Count; i++) {
				TarHeader item = (TarHeader)entries[i];
				ayg.Add(new TarHandler());
				((TarHandler)ayg.M(i)).n(TimeConverter.R(item.c * 1000L));
				((TarHandler)ayg[i]).X(Fl(item.B));
				((TarHandler)ayg[i]).o(FN(item.B));
				((TarHandler)ayg[i]).L(item.y);
				((TarHandler)ayg[i]).e(((TarHandler)ayg[i]).L());
				((TarHandler)ayg[i]).q(0);
				((TarHandler)ayg[i]).va(item.V);
				((TarHandler)ayg[i]).vb(item.bon);
				((TarHandler)ayg[i]).c(item.boo);
			}
		}

		/// <summary>
		/// Async twin of ReadEntries with the same walk and long-name handling.
		/// </summary>
		private async Task ReadEntriesAsync() {
			TarHeader header = null;
			long offset = 0;
			string longName = null;
			if (useGzip || useBzip2) {
				await DecompressToTempAsync();
				if (bam) return;
				archiveStream = new ArchiveStream(tempFile, "r");
			} else if (base.N != null) {
				archiveStream = new ArchiveStream(base.N);
			} else {
				archiveStream = new ArchiveStream(bbe, "r");
			}
			entries = new ObjectList();
            if(archiveStream.X()==0) {
                offset = -1;
            }
			while (offset!=-1) {
				header = null;
				try {
					header = await ReadHeaderAsync(offset);
				} catch (ArchiveException e) {
					V(e.mI(), e.mD(), entries.Count, "");
				}
				if (header==null && (offset=NextHeaderOffset(offset, 0L))!=-1) {
					try {
						header = await ReadHeaderAsync(offset);
					} catch (ArchiveException e) {
						V(e.mI(), e.mD(), entries.Count, "");
					}
				}
				if (header==null) break;
				if(header.boq) {
                    longName=header.B;
                }else {
					if (!ArchiveHelpers.W(longName)) {
						header.B = longName;
						longName = null;
					}
					entries.Add(header);
				}
				offset = NextHeaderOffset(offset, header.y);
			}
			ayg.Clear();
			for (int i = 0; i < entries.Count; i++) {
				TarHeader item = (TarHeader)entries[i];
				ayg.Add(new TarHandler());
				((TarHandler)ayg.M(i)).n(TimeConverter.R(item.c * 1000L));
				((TarHandler)ayg[i]).X(Fl(item.B));
				((TarHandler)ayg[i]).o(FN(item.B));
				((TarHandler)ayg[i]).L(item.y);
				((TarHandler)ayg[i]).e(((TarHandler)ayg[i]).L());
				((TarHandler)ayg[i]).q(0);
				((TarHandler)ayg[i]).va(item.V);
				((TarHandler)ayg[i]).vb(item.bon);
				((TarHandler)ayg[i]).c(item.boo);
			}
		}

		/// <summary>
		/// Async twin of ReadHeader.
		/// </summary>
		private async Task<TarHeader> ReadHeaderAsync(long offset) {
			archiveStream.f(offset);
			TarHeader header = new TarHeader();
			header.bom = offset + 512;
			header.B = ReplaceInvalidChars(ReadNullTerminatedString());
			if (header.B.Equals("")) { return null; }
			if (IsBinaryNumber(offset + 124)) {
				header.y = ReadBinaryNumber(offset + 124 + 4);
			} else {
				header.y = ReadOctal(offset, 124L, 12);
			}
			if (IsBinaryNumber(offset + 136)) {
				header.c = ReadBinaryNumber(offset + 136 + 4);
			} else {
				header.c = ReadOctal(offset, 136L, 12);
			}
			header.a = ReadOctal(offset, 148L, 8);
			archiveStream.f(offset + 156);
			byte type=archiveStream.v();
			if (type == 50) {
				ByteBuffer symlinkName = new ByteBuffer();
				while ((type = archiveStream.v()) > 0) {
					symlinkName.q(type);
				}
				header.bon = DecodeName(symlinkName.s());
			} else if (type == 49) {
				ByteBuffer hardlinkName = new ByteBuffer();
				while ((type = archiveStream.v()) > 0) {
					hardlinkName.q(type);
				}
				header.boo = DecodeName(hardlinkName.s());
			} else {
				header.bop = (type == 53);
				header.boq = (type == 76);
				archiveStream.f(offset + 100);
				int read = await archiveStream.v(header.V, 0, 8);
				if (read < 8) throw new ArchiveException(103, "Unable to read Tar headers.");
				if (type == 76) {
					archiveStream.f(header.bom);
					byte[] nameBytes = new byte[(int)header.y - 1];
					int nameLength = await archiveStream.q(nameBytes);
					if (nameLength > 0) {
						header.B = DecodeName(nameBytes);
					}
				}
			}
			return header;
		}

		/// <summary>
		/// Reads the header block at offset. Returns null when the name is empty, which is how zero
		/// blocks are recognized.
		/// </summary>
		private TarHeader ReadHeader(long offset) {
			archiveStream.f(offset);
			TarHeader header = new TarHeader();
			// bom marks where the data starts, right after this 512-byte block; DeleteAsync,
			// AppendAsync and ExtractEntry all rely on it.
			header.bom = offset + 512;
			// Invalid-character replacement happens before the empty test, so a name made only of
			// replaced characters with an empty replacement would read as end of archive.
			header.B = ReplaceInvalidChars(ReadNullTerminatedString());
			if (header.B.Equals("")) return null;
			// Each of the size and time fields is either base-256 (marker at the field start,
			// value 4 bytes later) or octal, mirroring BuildHeader.
			if (IsBinaryNumber(offset + 124)) {
				header.y = ReadBinaryNumber(offset + 124 + 4);
			} else {
				header.y = ReadOctal(offset, 124L, 12);
			}
			if (IsBinaryNumber(offset + 136)) {
				header.c = ReadBinaryNumber(offset + 136 + 4);
			} else {
				header.c = ReadOctal(offset, 136L, 12);
			}
			// The checksum is parsed, so non-numeric bytes raise 103, but it is not compared with
			// the block.
			header.a = ReadOctal(offset, 148L, 8);
			archiveStream.f(offset + 156);
			byte type = archiveStream.v();
			// Types 50 and 49 read a link name from 157 up to a zero byte; header.V is not read
			// for them.
			if (type == 50) {
				ByteBuffer symlinkName = new ByteBuffer();
				while ((type = archiveStream.v()) > 0) {
					symlinkName.q(type);
				}
				header.bon = DecodeName(symlinkName.s());
			} else if (type == 49) {
				ByteBuffer hardlinkName = new ByteBuffer();
				while ((type = archiveStream.v()) > 0) {
					hardlinkName.q(type);
				}
				header.boo = DecodeName(hardlinkName.s());
			} else {
				// header.V takes the 8 bytes at 100; reading fewer raises 103.
				header.bop = (type == 53);
				header.boq = (type==76);
				archiveStream.f(offset + 100);
				if (archiveStream.d(header.V, 0, 8) < 8) throw new ArchiveException(103, "Unable to read Tar headers.");
				// The long-name data follows this block. y - 1 bytes are read, leaving out its
				// last byte.
				if (type == 76) {
					archiveStream.f(header.bom);
					byte[] nameBytes = new byte[(int)header.y - 1];
					int nameLength = archiveStream.y(nameBytes);
					if (nameLength > 0) {
						header.B = DecodeName(nameBytes);
					}
				}
			}
			return header;
		}

		/// <summary>
		/// &amp;&amp; stops reading at the first byte that does not match the marker. This is
		/// harmless because every caller seeks again before reading.
		/// </summary>
		private bool IsBinaryNumber(long position) {
			archiveStream.f(position);
			if ((byte)archiveStream.A() == (byte)0x80 && (byte)archiveStream.A() == (byte)0x0 && (byte)archiveStream.A() == (byte)0x0 && (byte)archiveStream.A() == (byte)0x0) return true;
			else return false;
		}

		/// <summary>
		/// Combines 8 bytes, most significant first, the reverse of EncodeBinaryNumber.
		/// </summary>
		private long ReadBinaryNumber(long position) {
			archiveStream.f(position);
			long value = 0L;
			for (int i = 0; i < 8; i++) {
				value <<= 8;
				value |= archiveStream.A();
			}
			return value;
		}


		/// <summary>
		/// Must branch on bal the same way as EncodeName.
		/// </summary>
		private string DecodeName(byte[] data) {
			if (ArchiveHelpers.W(bal)) return ArchiveHelpers.v(data);
			else return ArchiveHelpers.L(data, bal);
		}

		/// <summary>
		/// Applied only when a replacement is set. Example with "_": "a/b:c*" becomes "a_b_c_".
		/// Path separators are replaced too, so nested names become flat.
		/// </summary>
		private string ReplaceInvalidChars(string name) {
			if (ArchiveHelpers.W(InvalidCharReplacement())) return name;
			name = name.Replace("*", InvalidCharReplacement());
			String invalidChars = "\\/:?\"<>|";
			for (int i = 0; i < invalidChars.Length; i++) {
				name = name.Replace(invalidChars[i].ToString(), InvalidCharReplacement());
			}
			return name;
		}

		/// <summary>
		/// Checks the source first: a name is required when base.N is null (code 119), and the file
		/// must exist. On an IOException the entry list is cleared and c() runs before X(e), so no
		/// half-read list is left.
		/// </summary>
		public override async Task OpenAsync() {
			bam = false;
			if (((IStateGuard)this).M()) M(125, "Component is busy.");
			if (base.N == null && bbe.Equals("")) M(119, "A valid archive filename must be specified.");
			if (base.N == null && !new ArchiveFile(bbe).mk()) M(119, "Archive does not exist. Please specify a valid archive filename.");
			try {
				if (archiveStream != null) CloseStream();
				bak = 1;
				bam = false;
				await ReadEntriesAsync();
				CloseStream();
			} catch (System.IO.IOException e) {
				ayg.Clear();
				((IStateGuard)this).c();
				X(e);
			}
		}

		/// <summary>
		/// Synchronous twin of OpenAsync.
		/// </summary>
		public override void Open() {
			bam = false;
			if (((IStateGuard)this).M()) M(125, "Component is busy.");
			if (base.N == null && bbe.Equals("")) M(119, "A valid archive filename must be specified.");
			if (base.N == null && !new ArchiveFile(bbe).mk()) M(119, "Archive does not exist. Please specify a valid archive filename.");
			try {
				if (archiveStream != null) CloseStream();
				bak = 1;
				bam = false;
				ReadEntries();
				CloseStream();
			} catch (System.IO.IOException e) {
				ayg.Clear();
				((IStateGuard)this).c();
				X(e);
			}
		}

		/// <summary>
		/// Each option either returns its value or applies the value from request. A set returns
		/// "", and unknown names go to the base class. extranullbytes is stored without a check,
		/// and setting setfilepermissions to true throws 131.
		/// </summary>
		protected internal override async Task<string> GetPropertyAsync(OptionRequest request) {
            if (request.u("setfilepermissions")) {
                if (request.e()) return SetFilePermissions().ToString();
                else
                SetFilePermissionsValue(request.p());
            } else if (request.u("writetoprogressevent")) {
                if (request.e()) return Mq().ToString();
                else FF(request.p());
            } else if (request.u("extranullbytes")) {
                if (request.e()) return extraNullBytes.ToString();
                else extraNullBytes = request.u();
            } else if (request.u("UseBzip2Compression")) {
                if (request.e()) return UseBzip2Compression().ToString();
                else SetUseBzip2Compression(request.p());
            } else if (request.u("BlockSize")) {
                if (request.e()) return BlockSize().ToString();
                else SetBlockSize(request.u());
            } else if (request.u("TempPath")) {
                if (request.e()) return TempPath();
                else SetTempPath(request.s());
            } else if (request.u("SymlinkAction")) {
                if (request.e()) return SymlinkAction().ToString();
                else SetSymlinkAction(request.u());
            } else if (request.u("CompressionLevel")) {
                if (request.e()) return MY().ToString();
                else BH(request.u());
            } else if (request.u("InvalidCharReplacement")) {
                if (request.e()) return InvalidCharReplacement();
                else SetInvalidCharReplacement(request.s());
            } else
            {
                string val = await BaseGetPropertyAsync(request);
                return val;
            }
            return "";
        }

		private void ApplyPermissions(int index) {
			throw new ArchiveException(131, "Tar permissions are not supported in .NET.");
		}

		/// <summary>
		/// Compares full paths case-insensitively. An empty root means the current folder. The
		/// separator is appended so that root "/x/out" does not accept "/x/outer". Example:
		/// "/x/out/../etc" resolves to "/x/etc" and is rejected.
		/// </summary>
		private static bool IsInsideFolder(string root, string path) {
			string basePath = Path.GetFullPath(string.IsNullOrEmpty(root) ? "." : root);
			string fullPath = Path.GetFullPath(path);
			string trimmedBase = basePath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
			if (string.Equals(fullPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar), trimmedBase, StringComparison.OrdinalIgnoreCase)) return true;
			return fullPath.StartsWith(trimmedBase + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Handles one entry by its type. Folders are created under ayf after the IsInsideFolder
		/// test. Symlinks and hardlinks are reported with codes 134 and 135. Files are read through
		/// a window of y bytes starting at bom in archiveStream.
		/// </summary>
		protected internal override void ExtractEntry(int index) {
			TarHeader header = (TarHeader)entries[index];
			if(header.bop) {
				string path=ayf+((TarHandler)ayg[index]).MM();
				if (!IsInsideFolder(ayf, path)) {
					u("File has relative path outside the root folder.", 136, index, header.B, true);
				} else {
					ArchiveFile folder=new ArchiveFile(path);
					folder.EE();
					// The folder is checked with Em() after EE(), and failure raises 113.
					if (!folder.Em()) M(113, "Failed to create necessary directories.");
				}
			}else if(header.bon.Length>0) {
				u("The current file is a symlink, and extracting symlinked files is not supported on the current platform.", 134, index, header.B, symlinkAction == 0);
			}else if(header.boo.Length>0) {
				V("The current file is a hardlink, and extracting hardlinked files is not supported on the current platform.", 135, index, header.B);
			}
			else {
				// The stored seconds are converted back to milliseconds for the extracted file.
				StreamWrapper source = new PartialStreamSource(archiveStream, header.bom, header.y);
				V(((TarHandler)ayg[index]).MM(), ((TarHandler)ayg[index]).K(), source, header.c*1000, index, null);
			}
			if (filePermissions) ApplyPermissions(index);
		}

		/// <summary>
		/// Async twin of ExtractEntry; only the file case awaits.
		/// </summary>
		protected internal override async Task ExtractEntryAsync(int index) {
			TarHeader header = (TarHeader)entries[index];
			if(header.bop) {
				string path=ayf+((TarHandler)ayg[index]).MM();
				if (!IsInsideFolder(ayf, path)) {
					u("File has relative path outside the root folder.", 136, index, header.B, true);
				} else {
					ArchiveFile folder=new ArchiveFile(path);
					folder.EE();
					if (!folder.Em()) M(113, "Failed to create necessary directories.");
				}
			}else if(header.bon.Length>0) {
				u("The current file is a symlink, and extracting symlinked files is not supported on the current platform.", 134, index, header.B, symlinkAction == 0);
			}else if(header.boo.Length>0) {
				V("The current file is a hardlink, and extracting hardlinked files is not supported on the current platform.", 135, index, header.B);
			}
			else {
				StreamWrapper source = new PartialStreamSource(archiveStream, header.bom, header.y);
				await M(((TarHandler)ayg[index]).MM(), ((TarHandler)ayg[index]).K(), source, header.c*1000, index, null);
			}
			if (filePermissions) ApplyPermissions(index);

		}
		
		public string TempPath() {
			return tempPath;
		}

		public void SetTempPath(string value) {
			tempPath = value;
		}

		public void SetSymlinkAction(int value) {
			symlinkAction = value;
		}

		public int SymlinkAction() {
			return symlinkAction;
		}

		private Task BaseFlushAsync() => base.FlushAsync();

		private Task<string> BaseGetPropertyAsync(OptionRequest request) => base.GetPropertyAsync(request);

	}
}
