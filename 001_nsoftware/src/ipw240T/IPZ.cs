/*
 * Reads, writes, appends to, deletes from and updates ZIP archives that live in a file, a byte
 * array or a stream, keeping one entry list (files) shared with the base class. Scanning opens a
 * ZipReader, reads the directory and rebuilds files from its entries; extraction then reuses that
 * reader through BeginExtract, ExtractFile and EndExtract. Compression opens an IZipWriter in
 * OpenWriter and runs each selected file through CompressFile and WriteEntry, then finishes the
 * archive unless CloseArchiveAfterCompress is false, in which case compressState keeps the writer
 * open for later calls. Append, Delete and Update work on an archive file on disk and rescan
 * afterwards so files matches the new contents.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace ipw240T {

	/// <summary>
	/// Implements IArchiveDataListener so that OpenWriter can hand this instance to a
	/// ZipStreamWriter as its listener, which routes written data back through OnDataWritten into
	/// the progress event.
	/// </summary>
	internal class IPZ : IPZipBase, IArchiveDataListener
	{
		/// <summary>
		/// The reader is shared by scanning, extraction, delete, update and password checks;
		/// AppendAsync replaces it with a ZipAppender, which is then cast back when writing new
		/// entries.
		/// </summary>
		protected internal ZipReader reader;

		/// <summary>
		/// Progress for streamed output comes through here, using the running bytesProcessed total
		/// kept by WriteEntry and the count of the block just written.
		/// </summary>
		public void OnDataWritten(byte[] buffer, int offset, int count)
		{
			FireProgress(buffer, count, archiveFile, bytesProcessed);
		}

		public void SetStartingOffset(long value)
		{
			startingOffset = value;
		}

		public long GetStartingOffset()
		{
			return startingOffset;
		}

		public bool GetInheritPermissions()
		{
			return inheritPermissions;
		}

		public void SetInheritPermissions(bool value)
		{
			inheritPermissions = value;
		}

		/// <summary>
		/// Null becomes the empty string, and an empty string means no archive-wide password, so
		/// WriteEntry falls back to each file's own password. The value is pushed to every file
		/// already listed, and LoadEntries copies it into each file it creates later.
		/// </summary>
		public virtual void SetPassword(string value)
		{
			password = value == null ? "" : value;
			for (int i = 0; i < files.Count; i++)
			{
				((ZipFileBase)files[i]).SetPassword(password);
			}
		}

		public bool GetEnableDeleteFileEvents()
		{
			return enableDeleteFileEvents;
		}

		public bool GetCloseArchiveAfterCompress()
		{
			return closeArchiveAfterCompress;
		}

		public void SetCloseArchiveAfterCompress(bool value)
		{
			closeArchiveAfterCompress = value;
		}

		public int GetCompressionMethod()
		{
			return compressionMethod;
		}

		public void SetCompressionMethod(int value)
		{
			compressionMethod = value;
		}

		public int GetSubAllocSize()
		{
			return subAllocSize;
		}

		public void SetSubAllocSize(int value)
		{
			subAllocSize = value;
		}

		public int GetMaximumModelOrder()
		{
			return maximumModelOrder;
		}

		public void SetMaximumModelOrder(int value)
		{
			maximumModelOrder = value;
		}

		public string GetComment()
		{
			return comment;
		}

		/// <summary>
		/// Null is stored as the empty string so later comparisons and writer calls never see null.
		/// </summary>
		public void SetComment(string value)
		{
			if (value == null) value = "";
			comment = value;
		}

		public override FileList GetFiles()
		{
			return files;
		}

		/// <summary>
		/// The base class and LoadEntries grow the list through this factory; because every element
		/// is an IPZFile, the per-file casts in ConfigAsync hold.
		/// </summary>
		override protected internal void AddFile()
		{
			files.Add(new IPZFile());
		}

		/// <summary>
		/// Turns a per-file password into bytes for the reader: an empty password gives an empty
		/// array, an empty encoding falls back to ASCII, and any other encoding name is used as
		/// given.
		/// </summary>
		private byte[] GetPasswordBytes(string passwordString)
		{
			if (passwordString.Equals(""))
				return new byte[0];
			else if (encoding.Equals(""))
				return StringUtil.ToAsciiBytes(passwordString);
			else return StringUtil.GetBytes(passwordString, encoding);
		}

		public void SetMarkAsText(bool value)
		{
			markAsText = value;
		}

		public bool GetMarkAsText()
		{
			return markAsText;
		}

		public void SetEnableStreamingEncryption(bool value)
		{
			enableStreamingEncryption = value;
		}

		public bool GetEnableStreamingEncryption()
		{
			return enableStreamingEncryption;
		}

		/// <summary>
		/// Like SetPassword, the flag is copied to every listed file as well as kept for
		/// WriteEntry, which uses it only when the archive-wide password is set.
		/// </summary>
		public void SetAesGenerateUniqueKeys(bool value)
		{
			aesGenerateUniqueKeys = value;
			for (int i = 0; i < files.Count; i++)
			{
				((ZipFileBase)files[i]).SetAesGenerateUniqueKeys(value);
			}
		}

		public bool GetAesGenerateUniqueKeys()
		{
			return aesGenerateUniqueKeys;
		}

		/// <summary>
		/// Clearing archiveBytes makes a newly chosen file name win over an earlier in-memory
		/// archive, because OpenReader reads from the byte array whenever it is non-empty.
		/// </summary>
		public override void SetArchiveFile(string value)
		{
			base.SetArchiveFile(value);
			archiveBytes = null;
		}

		/// <summary>
		/// Handles configuration keywords. A get returns the current value as a string; a set
		/// stores the parsed value and returns the empty string. Keywords starting with "Files."
		/// use keyWord.Index to pick an element of files, and any keyword not matched here is
		/// passed to the base class.
		/// </summary>
		override protected internal async Task<string> ConfigAsync(IPKeyWord keyWord)
		{
			if (keyWord.Equals("StartingOffset"))
			{
				if (keyWord.IsGet())
					return GetStartingOffset().ToString();
				SetStartingOffset(keyWord.GetLong());
				return "";
			}
			if (keyWord.Equals("markastext"))
			{
				if (keyWord.IsGet())
					return GetMarkAsText().ToString();
				SetMarkAsText(keyWord.GetBool());
				return "";
			}
			if (keyWord.Equals("writetoprogressevent"))
			{
				if (keyWord.IsGet())
					return GetWriteToProgressEvent().ToString();
				SetWriteToProgressEvent(keyWord.GetBool());
				return "";
			}
			if (keyWord.Equals("enablestreamingencryption"))
			{
				if (keyWord.IsGet())
					return GetEnableStreamingEncryption().ToString();
				SetEnableStreamingEncryption(keyWord.GetBool());
				return "";
			}
			if (keyWord.Equals("aesgenerateuniquekeys"))
			{
				if (keyWord.IsGet())
					return GetAesGenerateUniqueKeys().ToString();
				SetAesGenerateUniqueKeys(keyWord.GetBool());
				return "";
			}
			if (keyWord.Equals("ignoreversion"))
			{
				if (keyWord.IsGet())
					return ignoreVersion.ToString();
				ignoreVersion = keyWord.GetBool();
				return "";
			}
			// Gets or sets the compression level of the file at keyWord.Index; WriteEntry later
			// replaces a negative level with defaultCompressionLevel.
			if (keyWord.Equals("Files.CompressionLevel"))
			{
				if (keyWord.IsGet() && keyWord.Index < files.Count)
					return ((IPZFile)files[keyWord.Index]).GetCompressionLevel().ToString();
				((IPZFile)files[keyWord.Index]).SetCompressionLevel(keyWord.GetInt());
				return "";
			}
			// The salt is shown as hex for 8 bytes fixed by ToFixedLength, and a hex value that is
			// set is turned back into 8 bytes before it is stored on the file.
			if (keyWord.Equals("Files.Salt"))
			{
				if (keyWord.IsGet() && keyWord.Index < files.Count)
				{
					byte[] salt = ((IPZFile)files[keyWord.Index]).GetSalt();
					return StringUtil.ToHex(StringUtil.ToFixedLength(8, salt));
				}
				byte[] newSalt = StringUtil.FromFixedLength(8, StringUtil.FromHex(keyWord.GetStr()));
				((IPZFile)files[keyWord.Index]).SetSalt(newSalt);
				return "";
			}
			if (keyWord.Equals("UseFileModifiedByte"))
			{
				if (keyWord.IsGet())
					return useFileModifiedByte.ToString();
				useFileModifiedByte = keyWord.GetBool();
				return "";
			}
			if (keyWord.Equals("InheritPermissions"))
			{
				if (keyWord.IsGet())
					return inheritPermissions.ToString();
				inheritPermissions = keyWord.GetBool();
				return "";
			}
			if (keyWord.Equals("CompressionMethod"))
			{
				if (keyWord.IsGet())
					return GetCompressionMethod().ToString();
				SetCompressionMethod(keyWord.GetInt());
				return "";
			}
			if (keyWord.Equals("SubAllocSize"))
			{
				if (keyWord.IsGet())
					return GetSubAllocSize().ToString();
				SetSubAllocSize(keyWord.GetInt());
				return "";
			}
			if (keyWord.Equals("MaximumModelOrder"))
			{
				if (keyWord.IsGet())
					return GetMaximumModelOrder().ToString();
				SetMaximumModelOrder(keyWord.GetInt());
				return "";
			}
			if (keyWord.Equals("BlockSize"))
			{
				if (keyWord.IsGet())
					return blockSize.ToString();
				blockSize = keyWord.GetInt();
				return "";
			}
			if (keyWord.Equals("CloseArchiveAfterCompress"))
			{
				if (keyWord.IsGet())
					return GetCloseArchiveAfterCompress().ToString();
				SetCloseArchiveAfterCompress(keyWord.GetBool());
				return "";
			}
			// Read-only: the hash is filled in by CompressFile from WriteEntry or by LoadEntries
			// when scanning, so a set is accepted and ignored.
			if (keyWord.Equals("Files.FileHash"))
			{
				if (keyWord.IsGet() && keyWord.Index < files.Count)
					return ((IPZFile)files[keyWord.Index]).GetFileHash();
				return "";
			}
			if (keyWord.Equals("forceZip64Format"))
			{
				if (keyWord.IsGet())
					return forceZip64Format.ToString();
				forceZip64Format = keyWord.GetBool();
				return "";
			}
			if (keyWord.Equals("usePlatformCompressionApi"))
			{
				if (keyWord.IsGet())
					return usePlatformCompressionApi.ToString();
				usePlatformCompressionApi = keyWord.GetBool();
				return "";
			}
			if (keyWord.Equals("EnableDeleteFileEvents"))
			{
				if (keyWord.IsGet())
					return enableDeleteFileEvents.ToString();
				enableDeleteFileEvents = keyWord.GetBool();
				return "";
			}
			// Get only. keyWord.Index selects the entry, and a negative index makes
			// VerifyPasswordAsync check every encrypted entry; this may trigger a scan.
			if (keyWord.Equals("VerifyPassword"))
			{
				if (keyWord.IsGet())
				{
					bool verified = await VerifyPasswordAsync(keyWord.Index);
					return verified.ToString();
				}
				return "";
			}
			if (keyWord.Equals("UseIBM437AsDefaultEncoding"))
			{
				if (keyWord.IsGet())
					return useIBM437AsDefaultEncoding.ToString();
				useIBM437AsDefaultEncoding = keyWord.GetBool();
				return "";
			}
			// Any keyword not handled above is resolved by the base class.
			return await base.ConfigAsync(keyWord);
		}

		/// <summary>
		/// Holds an in-memory archive. Null or empty means the archive comes from inputStream or
		/// archiveFile. AppendAsync, DeleteAsync and UpdateAsync refuse to run while it holds data.
		/// </summary>
		private byte[] archiveBytes = null;

		protected internal string comment = "";

		internal bool markAsText = false;

		internal bool enableStreamingEncryption = false;

		internal bool aesGenerateUniqueKeys = false;

		private bool ignoreVersion = false;

		private bool useFileModifiedByte = false;

		private bool inheritPermissions = false;

		/// <summary>
		/// Archive-wide password; when non-empty it overrides each file's password, AES key flag
		/// and encryption algorithm in WriteEntry.
		/// </summary>
		private string password = "";

		/// <summary>
		/// Algorithm applied with the archive-wide password. The value 0 makes WriteEntry compute
		/// the CRC before it writes the header, or use the modified-time byte when
		/// useFileModifiedByte is set.
		/// </summary>
		private int encryptionAlgorithm = 0;

		private long startingOffset = 0L;

		/// <summary>
		/// Selects the compressor in CreateCompressor (0 Deflate, 1 PPMd, 2 BZip2) and the method
		/// number that WriteEntry records in each entry.
		/// </summary>
		private int compressionMethod = 0;

		/// <summary>
		/// Passed with maximumModelOrder to PpmdCompressor when compressionMethod is 1.
		/// </summary>
		private int subAllocSize = 64;

		private int maximumModelOrder = 16;

		/// <summary>
		/// Passed to Bzip2Compressor when compressionMethod is 2.
		/// </summary>
		private int blockSize = 9;

		private bool closeArchiveAfterCompress = true;

		/// <summary>
		/// STATE_IDLE makes the next Compress open a new writer. STATE_OPEN, set by OpenWriter when
		/// closeArchiveAfterCompress is false, makes later Compress calls add entries to the writer
		/// that is still open.
		/// </summary>
		private int compressState = STATE_IDLE;

		private bool forceZip64Format = false;

		private bool useIBM437AsDefaultEncoding = true;

		/// <summary>
		/// Set by LoadEntries and cleared by ResetSettings; UpdateAsync requires it, and
		/// VerifyPasswordAsync scans first when it is false.
		/// </summary>
		private bool scanned = false;

		private bool enableDeleteFileEvents = false;

		private bool usePlatformCompressionApi = false;

		/// <summary>
		/// Created by OpenWriter and released to null once the archive is finished; while
		/// compressState is STATE_OPEN it lasts across several Compress calls.
		/// </summary>
		internal IZipWriter writer = null;

		/// <summary>
		/// The event sink is kept only when it implements IZipEvents; otherwise events keeps
		/// whatever the base constructor set.
		/// </summary>
		public IPZ(object eventSink, object owner) : base(owner)
		{
			if (eventSink is IZipEvents)
			{
				events = (IZipEvents)eventSink;
			}
		}

		/// <summary>
		/// The CRC has to be known before the entry header is written, so the source is read
		/// through once ahead of compression. A path is read to its end (Read returns -1) and then
		/// closed. A stream is read to its end while the bytes are counted, and then moved back by
		/// that count so WriteEntry reads the same data again; for example, 10,000 bytes read gives
		/// Seek(-10000).
		/// </summary>
		private long ComputeCrc(string path, DataStream stream)
		{
			if (stream == null)
			{
				FileInputStream input = new FileInputStream(path);
				byte[] buffer = new byte[BufferSize];
				int read = 0;
				Crc32 crc = new Crc32();
				while ((read = input.Read(buffer, 0, BufferSize)) != -1)
					crc.Update(buffer, 0, read);
				input.Close();
				return crc.GetValue();
			}
			else
			{
				long total = 0L;
				byte[] buffer = new byte[BufferSize];
				int read = 0;
				Crc32 crc = new Crc32();
				while ((read = stream.Read(buffer, 0, BufferSize)) != -1)
				{
					total += read;
					crc.Update(buffer, 0, read);
				}
				stream.Seek(-total);
				if (!stream.CanSeek())
				{
					throw new ZipException(106, "The input stream does not support seeking. Please use a stream that supports seeking.");
				}
				return crc.GetValue();
			}
		}

		/// <summary>
		/// Async form of ComputeCrc with the same two paths; the stream is moved back by the byte
		/// total so the data can be read again.
		/// </summary>
		private async Task<long> ComputeCrcAsync(string path, DataStream stream)
		{
			if (stream == null)
			{
				FileInputStream input = new FileInputStream(path);
				byte[] buffer = new byte[BufferSize];
				int read = 0;
				Crc32 crc = new Crc32();
				while ((read = await input.ReadAsync(buffer, 0, BufferSize)) != -1)
					crc.Update(buffer, 0, read);
				input.Close();
				return crc.GetValue();
			}
			else
			{
				long total = 0L;
				byte[] buffer = new byte[BufferSize];
				int read = 0;
				Crc32 crc = new Crc32();
				while ((read = await stream.ReadAsync(buffer, 0, BufferSize)) != -1)
				{
					total += read;
					crc.Update(buffer, 0, read);
				}
				stream.Seek(-total);
				if (!stream.CanSeek())
				{
					throw new ZipException(106, "The input stream does not support seeking. Please use a stream that supports seeking.");
				}
				return crc.GetValue();
			}
		}

		/// <summary>
		/// Writes one entry: builds its ZipEntry metadata, writes the header, then copies data from
		/// the stream (or from the file at path when readFromDisk is set) through entryWriter,
		/// computing the optional hash as it goes. It returns null when cancelled, and then no
		/// EndEntry is written.
		/// </summary>
		public ZipEntry WriteEntry(string name, string path, int attributes, string entryComment, DataStream stream, long modifiedTime, IZipWriter entryWriter, int fileEncryptionAlgorithm, string filePassword, bool fileAesUniqueKeys, int compressionLevel, bool readFromDisk, byte[] salt)
		{
			// Only file and appender writers report progress from this loop; ZipStreamWriter
			// instances get this class as their IArchiveDataListener in OpenWriter instead.
			bool reportProgress = entryWriter is ZipFileWriter || entryWriter is ZipAppender;
			ZipEntry entry = new ZipEntry(name);
			// Streams and entries with no disk data use the DOS time passed in; files read from
			// disk take the file's own last-modified time.
			if (stream != null || !readFromDisk)
				entry.SetModifiedTime(modifiedTime);
			else
				entry.SetModifiedTime(new LocalFile(path).LastModified());
			entry.SetAttributes(attributes);
			entry.SetComment(entryComment);
			entry.SetMarkAsText(GetMarkAsText());
			// Attribute bit 16 or a directory path makes a stored entry of size zero with only a
			// header written; no data and no EndEntry follow.
			if (IsDirectory(path) || (attributes & 16) == 16)
			{
				entry.SetCompressionMethod(0);
				entry.SetVersionNeeded(10);
				entry.SetCompressedSize(0L);
				entry.SetSize(0L);
				entryWriter.WriteEntryHeader(entry);
			}
			else
			{
				// A negative level means use defaultCompressionLevel. Level 0 stores the data
				// (method 0) whatever compressionMethod says; for example, level -1 with a default
				// of 0 also gives a stored entry.
				if (compressionLevel < 0)
				{
					compressionLevel = defaultCompressionLevel;
				}
				entry.SetCompressionLevel(compressionLevel);
				if (compressionLevel == 0)
				{
					entry.SetCompressionMethod(0);
					entry.SetVersionNeeded(10);
				}
				else
				{
					// Maps the chosen method to the ZIP method number: 8 Deflate, 98 PPMd, 12
					// BZip2. Only Deflate passes the level to the writer.
					switch (compressionMethod)
					{
						case 0:
							entry.SetCompressionMethod(8);
							entryWriter.SetCompressionLevel(compressionLevel);
							break;
						case 1:
							entry.SetCompressionMethod(98);
							break;
						case 2:
							entry.SetCompressionMethod(12);
							break;
					}
				}
				// The archive-wide password wins. With password "" and filePassword "x", the entry
				// uses "x" with the file's algorithm and AES key flag. With password "a", it uses
				// "a", aesGenerateUniqueKeys and encryptionAlgorithm, ignoring the file's
				// settings.
				if (!password.Equals("") || !filePassword.Equals(""))
				{
					entry.SetEncoding(encoding);
					entry.SetPassword(password.Equals("") ? filePassword : password);
					entry.SetEncrypted(true);
					entry.SetAesGenerateUniqueKeys(password.Equals("") ? fileAesUniqueKeys : aesGenerateUniqueKeys);
					entry.SetSalt(salt);
					fileEncryptionAlgorithm = password.Equals("") ? fileEncryptionAlgorithm : encryptionAlgorithm;
					// Algorithm 0 needs a check value before the data: either a full CRC pre-pass
					// over the source, or the modified-time byte when useFileModifiedByte is set.
					// An entry with neither a stream nor disk data gets CRC 0.
					if (fileEncryptionAlgorithm == 0)
					{
						if (!useFileModifiedByte)
							entry.SetCrc(stream != null || readFromDisk ? ComputeCrc(path, stream) : 0L);
						else
							entry.SetUseModifiedByte(true);
					}
					else
					{
						entry.SetEncryptionAlgorithm(fileEncryptionAlgorithm);
					}
				}
				// Zip64 is turned on when the source is longer than 4,200,000,000 bytes, or always
				// when forceZip64Format is set.
				if (stream != null)
				{
					if (stream.BaseStream.Length > 4200000000L)
						entry.SetZip64(true);
				}
				else if (new LocalFile(path).Length() > 4200000000L)
				{
					entry.SetZip64(true);
				}
				if (forceZip64Format)
				{
					entry.SetZip64(true);
				}
				// The header must be written before any data, and it carries the CRC and Zip64
				// settings chosen above.
				entryWriter.WriteEntryHeader(entry);
				// A file on disk is opened only now, after the header, so the optional CRC
				// pre-pass and the data copy each open the file themselves.
				if (stream == null & readFromDisk)
				{
					stream = new FileInputStream(path);
				}
				if (stream != null)
				{
					// An empty hash algorithm name means no hash is computed; a name the factory
					// rejects is reported as ZipException 300.
					HashAlgorithm hash = null;
					if (!StringUtil.IsNullOrEmpty(GetHashAlgorithm()))
					{
						try
						{
							hash = HashFactory.Create(GetHashAlgorithm());
						}
						catch (CryptographicException)
						{
							throw new ZipException(300, "Not supported hash algorithm:" + GetHashAlgorithm());
						}
					}
					byte[] buffer = new byte[BufferSize];
					int read = 0;
					try
					{
						byte[] hashOutput = new byte[BufferSize];
						// Each block is added to bytesProcessed, reported, hashed and written, and
						// OnBlockProcessed runs after it. The loop ends at end of data (-1) or as
						// soon as cancelled is set.
						while ((read = stream.Read(buffer, 0, BufferSize)) != -1 && !cancelled)
						{
							bytesProcessed = bytesProcessed + read;
							if (reportProgress)
							{
								FireProgress(null, 0, archiveFile, bytesProcessed);
							}
							if (read > 0 && hash != null)
							{
								try
								{
									// TransformBlock copies the input into hashOutput, which is as
									// large as buffer and therefore holds any block that was read.
									hash.TransformBlock(buffer, 0, read, hashOutput, 0);
								}
								catch (CryptographicException ex)
								{
									throw new ZipException(301, "Error computing hash:" + ZipException.GetMessage(ex));
								}
							}
							entryWriter.Write(buffer, 0, read);
							OnBlockProcessed(0);
						}
						if (hash != null)
						{
							try
							{
								// Finalising with an empty block makes hash.Hash available, and it
								// is then stored on the entry.
								hash.TransformFinalBlock(ByteArrays.Empty, 0, 0);
							}
							catch (CryptographicException ex)
							{
								throw new ZipException(301, "Error computing hash:" + ZipException.GetMessage(ex));
							}
							entry.SetFileHash(hash.Hash);
						}
					}
					finally
					{
						// The stream is closed whether the copy succeeds or throws; this includes
						// a stream supplied by the caller.
						stream.Close();
					}
				}
				// A cancelled entry is left without EndEntry and null is returned; CompressFile
				// and AppendAsync test cancelled before using the result.
				if (cancelled)
				{
					return null;
				}
				entryWriter.EndEntry();
			}
			return entry;
		}

		/// <summary>
		/// Async form of WriteEntry with the same metadata rules, encryption choices, Zip64
		/// threshold and hashing. A directory entry returns right after its header.
		/// </summary>
		public async Task<ZipEntry> WriteEntryAsync(string name, string path, int attributes, string entryComment, DataStream stream, long modifiedTime, IZipWriter entryWriter, int fileEncryptionAlgorithm, string filePassword, bool fileAesUniqueKeys, int compressionLevel, bool readFromDisk, byte[] salt)
		{
			bool reportProgress = entryWriter is ZipFileWriter || entryWriter is ZipAppender;
			ZipEntry entry = new ZipEntry(name);
			if (stream != null || !readFromDisk)
				entry.SetModifiedTime(modifiedTime);
			else
				entry.SetModifiedTime(new LocalFile(path).LastModified());
			entry.SetAttributes(attributes);
			entry.SetComment(entryComment);
			entry.SetMarkAsText(GetMarkAsText());
			if (IsDirectory(path) || (attributes & 16) == 16)
			{
				entry.SetCompressionMethod(0);
				entry.SetVersionNeeded(10);
				entry.SetCompressedSize(0L);
				entry.SetSize(0L);
				await entryWriter.WriteEntryHeaderAsync(entry);
				return entry;
			}
			if (compressionLevel < 0)
			{
				compressionLevel = defaultCompressionLevel;
			}
			entry.SetCompressionLevel(compressionLevel);
			if (compressionLevel == 0)
			{
				entry.SetCompressionMethod(0);
				entry.SetVersionNeeded(10);
			}
			else
			{
				switch (compressionMethod)
				{
					case 0:
						entry.SetCompressionMethod(8);
						entryWriter.SetCompressionLevel(compressionLevel);
						break;
					case 1:
						entry.SetCompressionMethod(98);
						break;
					case 2:
						entry.SetCompressionMethod(12);
						break;
				}
			}
			if (!password.Equals("") || !filePassword.Equals(""))
			{
				entry.SetEncoding(encoding);
				entry.SetPassword(password.Equals("") ? filePassword : password);
				entry.SetEncrypted(true);
				entry.SetAesGenerateUniqueKeys(password.Equals("") ? fileAesUniqueKeys : aesGenerateUniqueKeys);
				entry.SetSalt(salt);
				fileEncryptionAlgorithm = password.Equals("") ? fileEncryptionAlgorithm : encryptionAlgorithm;
				if (fileEncryptionAlgorithm == 0)
				{
					if (!useFileModifiedByte)
						entry.SetCrc(stream != null || readFromDisk ? await ComputeCrcAsync(path, stream) : 0L);
					else
						entry.SetUseModifiedByte(true);
				}
				else
				{
					entry.SetEncryptionAlgorithm(fileEncryptionAlgorithm);
				}
			}
			if (stream != null)
			{
				if (stream.BaseStream.Length > 4200000000L)
					entry.SetZip64(true);
			}
			else if (new LocalFile(path).Length() > 4200000000L)
			{
				entry.SetZip64(true);
			}
			if (forceZip64Format)
			{
				entry.SetZip64(true);
			}
			await entryWriter.WriteEntryHeaderAsync(entry);
			if (stream == null & readFromDisk)
			{
				stream = new FileInputStream(path);
			}
			if (stream != null)
			{
				HashAlgorithm hash = null;
				if (!StringUtil.IsNullOrEmpty(GetHashAlgorithm()))
				{
					try
					{
						hash = HashFactory.Create(GetHashAlgorithm());
					}
					catch (CryptographicException)
					{
						throw new ZipException(300, "Not supported hash algorithm:" + GetHashAlgorithm());
					}
				}
				byte[] buffer = new byte[BufferSize];
				int read = 0;
				try
				{
					byte[] hashOutput = new byte[BufferSize];
					while ((read = await stream.ReadAsync(buffer, 0, BufferSize)) != -1 && !cancelled)
					{
						bytesProcessed = bytesProcessed + read;
						if (reportProgress)
						{
							FireProgress(null, 0, archiveFile, bytesProcessed);
						}
						if (read > 0 && hash != null)
						{
							try
							{
								hash.TransformBlock(buffer, 0, read, hashOutput, 0);
							}
							catch (CryptographicException ex)
							{
								throw new ZipException(301, "Error computing hash:" + ZipException.GetMessage(ex));
							}
						}
						await entryWriter.WriteAsync(buffer, 0, read);
						await OnBlockProcessedAsync(0);
					}
					if (hash != null)
					{
						try
						{
							hash.TransformFinalBlock(ByteArrays.Empty, 0, 0);
						}
						catch (CryptographicException ex)
						{
							throw new ZipException(301, "Error computing hash:" + ZipException.GetMessage(ex));
						}
						entry.SetFileHash(hash.Hash);
					}
				}
				finally
				{
					stream.Close();
				}
			}
			if (cancelled)
			{
				return null;
			}
			await entryWriter.EndEntryAsync();
			return entry;
		}

		/// <summary>
		/// Compresses files[index]. It is skipped when ShouldSkip says so or when its path leaves
		/// the root (error 136); the BeginFile handler may change the skip flag through the
		/// one-element array. A directory with no input stream gets fresh attributes from disk. The
		/// Password event may replace the password for this write only, without storing it on the
		/// file. When not cancelled, CRC, hash, algorithm and method are copied back from the
		/// written entry and the file is marked as in the archive.
		/// </summary>
		protected internal virtual void CompressFile(int index, IZipWriter entryWriter)
		{
			bool[] skip = new bool[]{ ShouldSkip(((ZipFileBase)files[index]).GetDecompressedName(), index) };
			if (!IsInsideRoot(index))
			{
				skip[0] = true;
				FireError("File has relative path outside the root folder.", 136, index, ((ZipFileBase)files[index]).GetCompressedName(), true);
			}
			FireBeginFile(index, skip);
			if (!skip[0])
			{
				ZipFileBase file = (ZipFileBase)files[index];
				if (file.GetInputStream() == null && IsDirectory(file.GetDecompressedName()))
				{
					int directoryAttributes = GetFileAttributes(new LocalFile(file.GetDecompressedName()), true);
					file.SetAttributes(directoryAttributes);
				}
				int attributes = file.GetAttributes();
				string filePassword = file.GetPassword();
				if (filePassword == null) filePassword = "";
				string[] passwordHolder = new string[]{ filePassword };
				FirePassword(index, passwordHolder);
				if (!filePassword.Equals(passwordHolder[0]))
				{
					filePassword = passwordHolder[0];
				}
				// The modified time is turned into DOS time here; WriteEntry uses it only for
				// streams and entries with no disk data.
				ZipEntry entry = WriteEntry(file.GetCompressedName(), file.GetDecompressedName(), attributes, file.GetComment(), file.GetInputStream(), DateUtil.ToDosTime(((ZipFileBase)files.Get(index)).GetModifiedTime()), entryWriter, file.GetEncryptionAlgorithm(), filePassword, file.GetAesGenerateUniqueKeys(), file.GetCompressionLevel(), file.IsReadFromDisk(), file.GetSalt());
				if (!cancelled)
				{
					file.SetCrc(entry.GetCrc());
					file.SetFileHash(entry.GetFileHash());
					file.SetEncryptionAlgorithm(entry.GetEncryptionAlgorithm());
					file.SetInArchive(true);
					file.SetCompressionMethod(entry.GetCompressionMethod());
					FireEndFile(index);
				}
			}
		}

		/// <summary>
		/// Async form of CompressFile with the same skip checks, password event and copy-back of
		/// entry results.
		/// </summary>
		protected internal virtual async Task CompressFileAsync(int index, IZipWriter entryWriter)
		{
			bool[] skip = new bool[]{ ShouldSkip(((ZipFileBase)files[index]).GetDecompressedName(), index) };
			if (!IsInsideRoot(index))
			{
				skip[0] = true;
				FireError("File has relative path outside the root folder.", 136, index, ((ZipFileBase)files[index]).GetCompressedName(), true);
			}
			FireBeginFile(index, skip);
			if (!skip[0])
			{
				ZipFileBase file = (ZipFileBase)files[index];
				if (file.GetInputStream() == null && IsDirectory(file.GetDecompressedName()))
				{
					int directoryAttributes = GetFileAttributes(new LocalFile(file.GetDecompressedName()), true);
					file.SetAttributes(directoryAttributes);
				}
				int attributes = file.GetAttributes();
				string filePassword = file.GetPassword();
				if (filePassword == null) filePassword = "";
				string[] passwordHolder = new string[]{ filePassword };
				FirePassword(index, passwordHolder);
				if (!filePassword.Equals(passwordHolder[0]))
				{
					filePassword = passwordHolder[0];
				}
				ZipEntry entry = await WriteEntryAsync(file.GetCompressedName(), file.GetDecompressedName(), attributes, file.GetComment(), file.GetInputStream(), DateUtil.ToDosTime(((ZipFileBase)files.Get(index)).GetModifiedTime()), entryWriter, file.GetEncryptionAlgorithm(), filePassword, file.GetAesGenerateUniqueKeys(), file.GetCompressionLevel(), file.IsReadFromDisk(), file.GetSalt());
				if (!cancelled)
				{
					file.SetCrc(entry.GetCrc());
					file.SetFileHash(entry.GetFileHash());
					file.SetEncryptionAlgorithm(entry.GetEncryptionAlgorithm());
					file.SetInArchive(true);
					file.SetCompressionMethod(entry.GetCompressionMethod());
					FireEndFile(index);
				}
			}
		}

		/// <summary>
		/// Linear search with exact, case-sensitive string comparison on the stored compressed
		/// names.
		/// </summary>
		public bool ContainsFile(string name)
		{
			for (int i = 0; i < files.Count; i++)
				if (((ZipFileBase)files[i]).GetCompressedName().Equals(name)) return true;
			return false;
		}

		/// <summary>
		/// Adds the pending entries in files to an archive file that already exists on disk.
		/// In-memory archives, streamed archives and an empty file name are rejected with 121, and
		/// a missing file with 119. Name clashes are settled through the Overwrite event; replaced
		/// entries are deleted first, the new ones are then appended, and the archive is rescanned.
		/// </summary>
		public async Task AppendAsync()
		{
			if (IsBusy()) ThrowError(125, "Component is busy.");
			if (archiveBytes != null && archiveBytes.Length != 0)
			{
				ThrowError(121, "Append not supported for in-memory archives.");
			}
			else if (inputStream != null)
			{
				ThrowError(121, "Append not supported for streamed archives.");
			}
			else if (archiveFile.Length == 0)
			{
				ThrowError(121, "Append not supported for in-memory archives.");
			}
			else if (!new LocalFile(archiveFile).Exists())
			{
				ThrowError(119, "A valid archive filename must be specified.");
			}
			bool closed = false;
			try
			{
				try
				{
					// A second instance loads the existing entries so this instance's pending
					// files stay untouched. It answers ContainsFile and serves as the listener for
					// DeleteEntriesAsync.
					IPZ existing = new IPZ(events, new object());
					existing.SetInheritPermissions(GetInheritPermissions());
					existing.SetRecurseSubdirectories(GetRecurseSubdirectories());
					existing.SetArchiveFile(GetArchiveFile());
					if (IsBusy())
					{
						ThrowError(125, "Component is busy.");
					}
					// Both branches open a ZipAppender on the archive and load its entries into
					// existing; the else branch also sets state to 1.
					if (state == 1 && !reader.IsOpen())
					{
						reader = new ZipAppender(archiveFile, CreateCompressor(), encoding, events);
						existing.LoadEntries(reader);
					}
					else
					{
						state = 1;
						reader = new ZipAppender(archiveFile, CreateCompressor(), encoding, events);
						existing.LoadEntries(reader);
					}
					bool[] addFlags = new bool[files.Count];
					bool[] replaceFlags = new bool[reader.EntryCount];
					bool replacing = false;
					int addCount = 0;
					totalBytes = 0L;
					bytesProcessed = 0L;
					// Each file that is not excluded is sorted out. A file that is not in the
					// archive and has neither a disk name nor a stream becomes a header-only
					// entry: ReadFromDisk false, a trailing slash or backslash sets directory bit
					// 16, and a zero time becomes the current time. Every other file is marked
					// ReadFromDisk.
					for (int i = 0; i < files.Count; i++)
					{
						addFlags[i] = false;
						if (!IsExcluded(i))
						{
							ZipFileBase file = (ZipFileBase)files[i];
							if (!file.IsInArchive() && StringUtil.IsNullOrEmpty(file.GetDecompressedName()) && file.GetInputStream() == null)
							{
								file.SetReadFromDisk(false);
								if (file.GetCompressedName().EndsWith("/", StringComparison.Ordinal) || file.GetCompressedName().EndsWith("\\", StringComparison.Ordinal))
								{
									file.SetAttributes(file.GetAttributes() | 16);
								}
								if (file.GetModifiedTime() == 0L)
								{
									long now = SystemClock.CurrentTime();
									now = DateUtil.FromDosTime(now);
									file.SetModifiedTime(now);
								}
							}
							else
							{
								file.SetReadFromDisk(true);
							}
							// Header-only entries start out as added. Disk-backed files are added
							// only if their name is free, or if the Overwrite handler renames them
							// or allows replacement.
							bool add = !file.IsReadFromDisk();
							// On a clash the Overwrite handler gets the name and overwriteFiles. A
							// new name adds the file under that name. Keeping the name with
							// overwrite true marks the first existing entry of that name for
							// deletion. A disk file with neither gets error 133 and is not added.
							if (!file.IsInArchive() && !ShouldSkip(file.GetDecompressedName(), i))
							{
								if (!existing.ContainsFile(file.GetCompressedName()))
								{
									add = true;
								}
								else
								{
									string name = file.GetCompressedName();
									string[] newName = new string[]{ name };
									bool[] overwrite = new bool[]{ overwriteFiles };
									FireOverwrite(newName, overwrite);
									bool renamed = !name.Equals(newName[0]);
									bool replace = overwrite[0];
									if (replace | renamed)
									{
										if (renamed)
										{
											add = true;
											file.SetCompressedName(newName[0]);
										}
										else if (replace)
										{
											add = true;
											for (int j = 0; j < reader.EntryCount; j++)
											{
												if (name.Equals(reader.GetEntry(j).GetName()))
												{
													replaceFlags[j] = true;
													break;
												}
											}
											replacing = true;
										}
									}
								}
								if (!add)
								{
									FireFileError("File already exists in the archive.", 133, i, file.GetCompressedName());
								}
							}
							// totalBytes adds the length of each added stream, or the file size,
							// for the Zip64 check further down.
							if (add)
							{
								addFlags[i] = true;
								if (file.GetInputStream() != null)
									totalBytes = totalBytes + file.GetInputStream().BaseStream.Length;
								else
									totalBytes = totalBytes + file.GetSize();
								addCount++;
							}
						}
					}
					// Replaced entries are removed before anything is appended. Because the
					// deletion rewrites the archive, the reader is closed and a fresh ZipAppender
					// is opened on the result.
					if (replacing)
					{
						state = 2;
						await reader.DeleteEntriesAsync(replaceFlags, existing);
						CloseReader();
						reader = new ZipAppender(archiveFile, CreateCompressor(), encoding, events);
						state = 1;
					}
					if (addCount > 0)
					{
						((ZipAppender)reader).SetComment(GetComment());
						// Zip64 is turned on when the current archive size plus the new bytes
						// passes 4,200,000,000.
						if (new LocalFile(archiveFile).Length() + totalBytes > 4200000000L)
						{
							((ZipAppender)reader).SetZip64(true);
						}
						// ZIP64 is used once the existing entries plus the new ones exceed
						// 65,534.
						if (reader.EntryCount + addCount > 65534)
						{
							((ZipAppender)reader).SetZip64(true);
						}
						// state 2 marks the write phase. Each added file passes the same root
						// check and BeginFile event as in CompressFile, but is written with an
						// empty comment and its stored password, and no Password event is raised.
						state = 2;
						for (int i = 0; i < files.Count; i++)
						{
							if (addFlags[i])
							{
								bool[] skip = new bool[1];
								if (!IsInsideRoot(i))
								{
									skip[0] = true;
									FireError("File has relative path outside the root folder.", 136, i, ((ZipFileBase)files[i]).GetCompressedName(), true);
								}
								FireBeginFile(i, skip);
								if (!skip[0])
								{
									ZipFileBase file = (ZipFileBase)files[i];
									int attributes = file.GetAttributes();
									await WriteEntryAsync(file.GetCompressedName(), file.GetDecompressedName(), attributes, "", file.GetInputStream(), DateUtil.ToDosTime(file.GetModifiedTime()), (ZipAppender)reader, file.GetEncryptionAlgorithm(), file.GetPassword(), file.GetAesGenerateUniqueKeys(), file.GetCompressionLevel(), file.IsReadFromDisk(), file.GetSalt());
									if (!cancelled)
									{
										file.SetInArchive(true);
										FireEndFile(i);
									}
								}
							}
						}
						// A cancelled append is aborted through the appender; otherwise
						// FinishAsync completes the archive.
						if (cancelled)
							await ((ZipAppender)reader).AbortAsync();
						else
							await ((ZipAppender)reader).FinishAsync();
					}
					// The reader is closed before the rescan, so ScanAsync can open its own reader
					// on the changed file; the rescan rebuilds files from the finished archive.
					CloseReader();
					closed = true;
					state = 0;
					if (!cancelled)
					{
						await ScanAsync();
					}
					cancelled = false;
				}
				catch (IOException ex)
				{
					HandleException(ex);
				}
			}
			finally
			{
				// state is left at 1 only when the rescan set it; the reader is closed here if the
				// normal path did not get that far.
				if (state != 1) state = 0;
				if (!closed)
				{
					try
					{
						CloseReader();
					}
					catch (IOException ex)
					{
						HandleException(ex);
					}
				}
			}
		}

		/// <summary>
		/// Rescans, then flags every entry whose name matches filter and does not match
		/// excludedFiles. The reader removes the flagged entries with this instance as listener,
		/// and a second scan refreshes files unless the operation was cancelled.
		/// </summary>
		public async Task DeleteAsync(string filter)
		{
			if (IsBusy())
			{
				ThrowError(125, "Component is busy.");
			}
			if (archiveBytes != null && archiveBytes.Length != 0)
			{
				ThrowError(122, "Delete not supported for in-memory archives.");
			}
			try
			{
				await ScanAsync();
				await reader.OpenFileAsync();
				state = 2;
				bool[] delete = new bool[files.Count];
				for (int i = 0; i < files.Count; i++)
					delete[i] = MatchesPattern(((ZipFileBase)files[i]).GetCompressedName(), filter, false) && !MatchesPattern(((ZipFileBase)files[i]).GetCompressedName(), excludedFiles, false);
				await reader.DeleteEntriesAsync(delete, this);
				state = 1;
				if (!cancelled)
				{
					await ScanAsync();
				}
				cancelled = false;
			}
			catch (IOException ex)
			{
				HandleException(ex);
			}
			finally
			{
				if (state != 1) state = 0;
			}
		}

		/// <summary>
		/// Needs an earlier scan. The current files, which hold the caller's pending changes, are
		/// copied before the rescan, because ScanAsync rebuilds files from disk. A file whose Clone
		/// throws is kept as the same object. Entries matching filter but not excludedFiles are
		/// then updated from that copy.
		/// </summary>
		public async Task UpdateAsync(string filter)
		{
			if (IsBusy())
			{
				ThrowError(125, "Component is busy.");
			}
			if (archiveBytes != null && archiveBytes.Length != 0)
			{
				ThrowError(122, "Delete not supported for in-memory archives.");
			}
			if (!scanned)
			{
				ThrowError(116, "Please scan the archive first before updating.");
			}
			try
			{
				FileList updatedFiles = new FileList();
				for (int i = 0; i < files.Count; i++)
				{
					try
					{
						updatedFiles.Add(((ZipFileBase)files[i]).Clone());
					}
					catch (Exception)
					{
						updatedFiles.Add((ZipFileBase)files[i]);
					}
				}
				await ScanAsync();
				await reader.OpenFileAsync();
				state = 2;
				bool[] update = new bool[files.Count];
				for (int i = 0; i < files.Count; i++)
					update[i] = MatchesPattern(((ZipFileBase)files[i]).GetCompressedName(), filter, false) && !MatchesPattern(((ZipFileBase)files[i]).GetCompressedName(), excludedFiles, false);
				await reader.UpdateEntriesAsync(update, updatedFiles, this);
				state = 1;
				if (!cancelled)
				{
					await ScanAsync();
				}
				cancelled = false;
			}
			catch (IOException ex)
			{
				HandleException(ex);
			}
			finally
			{
				if (state != 1) state = 0;
			}
		}

		/// <summary>
		/// Any compressionMethod outside 0, 1 and 2 falls back to Deflate.
		/// </summary>
		public Compressor CreateCompressor()
		{
			Compressor compressor;
			switch (compressionMethod)
			{
				case 0:
					compressor = new DeflateCompressor();
					break;
				case 1:
					compressor = new PpmdCompressor(GetMaximumModelOrder(), GetSubAllocSize());
					break;
				case 2:
					compressor = new Bzip2Compressor(blockSize);
					break;
				default:
					compressor = new DeflateCompressor();
					break;
			}
			return compressor;
		}

		/// <summary>
		/// Picks the writer. If streamOutput and outputStream are both set, a stream writer with
		/// this as listener; if only outputStream, a stream writer without a listener; if
		/// streamOutput with no file name, a stream writer with a null stream and this as listener;
		/// if streamOutput with a file, a stream writer over a new output file; otherwise a
		/// random-access file writer.
		/// </summary>
		private void OpenWriter()
		{
			LocalFile file = archiveFile.Equals("") ? null : new LocalFile(archiveFile);
			Compressor compressor = CreateCompressor();
			if (streamOutput && outputStream != null)
			{
				writer = new ZipStreamWriter(outputStream, compressor, encoding, this);
			}
			else if (outputStream != null)
			{
				writer = new ZipStreamWriter(outputStream, compressor, encoding, null);
			}
			else if (streamOutput && file == null)
			{
				writer = new ZipStreamWriter(null, compressor, encoding, this);
			}
			else if (streamOutput)
			{
				writer = new ZipStreamWriter(new FileOutputStream(file), compressor, encoding, this);
			}
			else
			{
				writer = new ZipFileWriter(new RandomAccessFile(file, "rw"), compressor, encoding);
			}
			writer.SetStartingOffset(GetStartingOffset());
			writer.SetOwnsStream(true);
			writer.SetComment(comment);
			// Zip64 is turned on when the total input passes 4,200,000,000 bytes, when it is
			// forced, or when there are 65,534 or more files; for example, 65,534 files gives
			// !(65534 < 65534), which is true.
			if (totalBytes > 4200000000L || forceZip64Format) writer.SetZip64(true);
			if (!(files.Count < 65534)) writer.SetZip64(true);
			// An archive-wide password with streamed output is refused with error 106 unless
			// enableStreamingEncryption is set.
			if (!password.Equals("") && (streamOutput || outputStream != null))
			{
				if (!enableStreamingEncryption)
				{
					ThrowError(106, "Streaming not supported while encrypting zip files.");
				}
			}
			// Leaving the writer open lets later Compress calls add entries before the archive is
			// finished.
			if (!GetCloseArchiveAfterCompress())
			{
				compressState = STATE_OPEN;
			}
		}

		/// <summary>
		/// Resets compressState and state, then closes the writer unless the caller's outputStream
		/// is meant to stay open; errors from that close are ignored. IOExceptions go to
		/// HandleException, ZipExceptions are thrown again as they are, and anything else becomes
		/// ZipException 700 with the type name.
		/// </summary>
		private void HandleCompressException(Exception ex)
		{
			compressState = STATE_IDLE;
			try
			{
				if ((outputStream == null || closeOutputStream) && writer != null) writer.Close();
			}
			catch (Exception)
			{
			}
			state = 0;
			if (ex is IOException)
			{
				HandleException((IOException)ex);
			}
			else
			{
				if (ex is ZipException)
				{
					throw (ZipException)ex;
				}
				string typeName = ex.GetType().Name;
				string message = "Unknown exception type (" + typeName + "): " + ZipException.GetMessage(ex);
				throw new ZipException(700, message);
			}
		}

		/// <summary>
		/// The first call, with compressState idle, checks CanCompress and opens the writer. A
		/// later call while the writer is open only refreshes the selection. The archive is
		/// finished and closed only when CloseArchiveAfterCompress is set. After cancellation the
		/// archive file is deleted, ignoring errors, and ResetAsync also clears the password,
		/// comment and other settings in ResetSettings.
		/// </summary>
		public override async Task CompressAsync()
		{
			try
			{
				if (compressState == STATE_IDLE)
				{
					if (!CanCompress()) return;
					state = 2;
					OpenWriter();
				}
				else
				{
					UpdateSelection();
				}
				for (int i = 0; i < files.Count; i++)
					if (selected[i] && !cancelled) await CompressFileAsync(i, writer);
				if (GetCloseArchiveAfterCompress())
				{
					if (!cancelled) await writer.FinishAsync();
					if (outputStream == null || closeOutputStream) writer.Close();
					writer = null;
					compressState = STATE_IDLE;
				}
			}
			catch (Exception ex)
			{
				HandleCompressException(ex);
			}
			state = 0;
			if (cancelled)
			{
				try
				{
					new LocalFile(archiveFile).Delete();
				}
				catch (Exception)
				{
				}
				await ResetAsync();
			}
		}

		/// <summary>
		/// Sync form of CompressAsync with the same open, continue, finish and cancel steps.
		/// </summary>
		public override void Compress()
		{
			try
			{
				if (compressState == STATE_IDLE)
				{
					if (!CanCompress()) return;
					state = 2;
					OpenWriter();
				}
				else
				{
					UpdateSelection();
				}
				for (int i = 0; i < files.Count; i++)
					if (selected[i] && !cancelled) CompressFile(i, writer);
				if (GetCloseArchiveAfterCompress())
				{
					if (!cancelled) writer.Finish();
					if (outputStream == null || closeOutputStream) writer.Close();
					writer = null;
					compressState = STATE_IDLE;
				}
			}
			catch (Exception ex)
			{
				HandleCompressException(ex);
			}
			state = 0;
			if (cancelled)
			{
				try
				{
					new LocalFile(archiveFile).Delete();
				}
				catch (Exception)
				{
				}
				Reset();
			}
		}

		/// <summary>
		/// An explicit encoding wins; otherwise IBM437 is used when useIBM437AsDefaultEncoding is
		/// set, and if not the empty or null value is returned. Only readers use this; writers get
		/// the encoding field directly.
		/// </summary>
		private string GetEncoding()
		{
			if (!StringUtil.IsNullOrEmpty(encoding))
			{
				return encoding;
			}
			else if (useIBM437AsDefaultEncoding)
			{
				return "IBM437";
			}
			else return encoding;
		}

		/// <summary>
		/// Replaces files with one IPZFile per entry in the reader. DOS times are converted back,
		/// both names have U+00A0 replaced by 'á', the archive password is copied in, permissions
		/// default to 0, and every file is marked as in the archive. The archive comment is taken
		/// over and scanned is set.
		/// </summary>
		private void LoadEntries(ZipReader source)
		{
			files.Clear();
			for (int i = 0; i < source.EntryCount; i++)
			{
				ZipEntry entry = source.GetEntry(i);
				AddFile();
				((ZipFileBase)files.Get(i)).SetModifiedTime(DateUtil.FromDosTime(entry.GetModifiedTime()));
				((ZipFileBase)files[i]).SetCompressedName(NormalizeName(entry.GetName()).Replace('\u00a0', 'á'));
				((ZipFileBase)files[i]).SetDecompressedName(ToLocalPath(entry.GetName()).Replace('\u00a0', 'á'));
				((ZipFileBase)files[i]).SetFileHash(entry.GetFileHash());
				((ZipFileBase)files[i]).SetEncryptionAlgorithm(entry.GetEncryptionAlgorithm());
				((ZipFileBase)files[i]).SetAttributes(entry.GetAttributes());
				((ZipFileBase)files[i]).SetComment(entry.GetComment());
				((ZipFileBase)files[i]).SetPassword(password);
				((ZipFileBase)files[i]).SetEncrypted(entry.IsEncrypted());
				((ZipFileBase)files[i]).SetCrc(entry.GetCrc());
				((ZipFileBase)files[i]).SetPermissions(entry.HasPermissions() ? entry.GetPermissions() : 0);
				((ZipFileBase)files[i]).SetInArchive(true);
			}
			comment = source.Comment;
			scanned = true;
		}

		/// <summary>
		/// Source order is inputStream first, then archiveFile when archiveBytes is null or empty
		/// (an empty name gives error 119), then archiveBytes. Any previous reader is closed first.
		/// </summary>
		private void OpenReader()
		{
			if (reader != null) CloseReader();
			if (inputStream != null)
			{
				reader = new ZipReader(inputStream, GetEncoding(), events, ignoreVersion);
			}
			else if (archiveBytes == null || archiveBytes.Length == 0)
			{
				if (archiveFile.Equals("")) ThrowError(119, "A valid archive filename must be specified.");
				reader = new ZipReader(archiveFile, GetEncoding(), events, ignoreVersion);
			}
			else
			{
				reader = new ZipReader(archiveBytes, GetEncoding(), events, ignoreVersion);
			}
		}

		/// <summary>
		/// Leaves state at 1 after a scan. The reader releases its file but is kept for extraction,
		/// which reopens it in BeginExtract. On any failure files and the selection are cleared
		/// before HandleException runs.
		/// </summary>
		public override async Task ScanAsync()
		{
			if (IsBusy()) ThrowError(125, "Component is busy.");
			state = 1;
			try
			{
				OpenReader();
				await reader.ReadDirectoryAsync();
				reader.SetUsePlatformCompressionApi(usePlatformCompressionApi);
				LoadEntries(reader);
				reader.ReleaseFile();
			}
			catch (Exception ex)
			{
				files.Clear();
				ResetSelection();
				HandleException(ex);
			}
		}

		public override void Scan()
		{
			if (IsBusy()) ThrowError(125, "Component is busy.");
			state = 1;
			try
			{
				OpenReader();
				reader.ReadDirectory();
				reader.SetUsePlatformCompressionApi(usePlatformCompressionApi);
				LoadEntries(reader);
				reader.ReleaseFile();
			}
			catch (Exception ex)
			{
				files.Clear();
				ResetSelection();
				HandleException(ex);
			}
		}

		/// <summary>
		/// An empty per-file password leaves the reader's current password in place.
		/// </summary>
		override protected internal void SetEntryPassword(int index)
		{
			string filePassword = ((ZipFileBase)files[index]).GetPassword();
			if (!filePassword.Equals("")) reader.SetPassword(GetPasswordBytes(filePassword));
		}

		override protected internal void BeginExtract()
		{
			reader.OpenFile();
		}

		override protected internal async Task BeginExtractAsync()
		{
			await reader.OpenFileAsync();
		}

		override protected internal void EndExtract()
		{
			reader.ReleaseFile();
		}

		protected internal void CloseReader()
		{
			if (reader != null)
			{
				reader.Close();
			}
		}

		/// <summary>
		/// Creates the directory only when extracting to disk without an output stream and with a
		/// non-empty name; the path is extractPath joined directly to the decompressed name.
		/// Failure gives error 113.
		/// </summary>
		private void CreateDirectoryEntry(int index)
		{
			ZipFileBase file = (ZipFileBase)files[index];
			if (file.GetDecompressedName().Length > 0 && extractToDisk && file.GetOutputStream() == null)
			{
				string path = extractPath + file.GetDecompressedName();
				if (!new LocalFile(path).Exists())
				{
					bool created = new LocalFile(path).MakeDirectories();
					if (!created) ThrowError(113, "Failed to create necessary directories.");
				}
			}
		}

		/// <summary>
		/// Attributes are applied only to files written to disk under a non-empty name, and not
		/// after cancellation.
		/// </summary>
		private void ApplyAttributes(int index, bool extracted)
		{
			ZipFileBase file = (ZipFileBase)files[index];
			if (file.GetOutputStream() == null & extracted && !cancelled && extractToDisk && !file.GetDecompressedName().Equals(""))
				SetFileAttributes(new LocalFile(extractPath + file.GetDecompressedName()), file.GetAttributes());
		}

		/// <summary>
		/// Entries with attribute bit 16 only create a directory; other entries are extracted and
		/// then get their attributes. On ZipException 105 the Password event is raised; an empty
		/// reply throws the error again, otherwise the new password is stored, given to the reader
		/// and the extraction is retried, again for each further 105.
		/// </summary>
		override protected internal void ExtractFile(int index)
		{
			try
			{
				ZipEntry entry = reader.GetEntry(index);
				if ((entry.GetAttributes() & 16) != 0)
				{
					CreateDirectoryEntry(index);
				}
				else
				{
					ZipFileBase file = (ZipFileBase)files[index];
					bool extracted = ExtractEntry(file.GetDecompressedName(), file.GetCompressedName(), reader.GetEntryStream(index), reader.GetEntry(index).GetModifiedTime(), index, file.GetOutputStream());
					ApplyAttributes(index, extracted);
				}
			}
			catch (IOException ex)
			{
				HandleException(ex);
			}
			catch (ZipException ex)
			{
				if (ex.GetCode() == 105)
				{
					string[] newPassword = new string[]{ "" };
					FirePassword(index, newPassword);
					if (newPassword[0].Length == 0)
					{
						throw;
					}
					((ZipFileBase)files[index]).SetPassword(newPassword[0]);
					SetEntryPassword(index);
					ExtractFile(index);
				}
				else
				{
					throw;
				}
			}
		}

		/// <summary>
		/// Same flow as ExtractFile. The ZipException is kept in error and dealt with after the try
		/// block, so the retry is awaited outside the catch.
		/// </summary>
		override protected internal async Task ExtractFileAsync(int index)
		{
			ZipException error = null;
			try
			{
				ZipEntry entry = reader.GetEntry(index);
				if ((entry.GetAttributes() & 16) != 0)
				{
					CreateDirectoryEntry(index);
				}
				else
				{
					ZipFileBase file = (ZipFileBase)files[index];
					bool extracted = await ExtractEntryAsync(file.GetDecompressedName(), file.GetCompressedName(), reader.GetEntryStream(index), reader.GetEntry(index).GetModifiedTime(), index, file.GetOutputStream());
					ApplyAttributes(index, extracted);
				}
			}
			catch (IOException ex)
			{
				HandleException(ex);
			}
			catch (ZipException ex)
			{
				error = ex;
			}
			if (error != null)
			{
				if (error.GetCode() == 105)
				{
					string[] newPassword = new string[]{ "" };
					FirePassword(index, newPassword);
					if (newPassword[0].Length == 0)
					{
						throw error;
					}
					((ZipFileBase)files[index]).SetPassword(newPassword[0]);
					SetEntryPassword(index);
					await ExtractFileAsync(index);
				}
				else
				{
					throw error;
				}
			}
		}

		/// <summary>
		/// Closes the shared reader at the end of an operation when one exists.
		/// </summary>
		override protected internal void EndOperation()
		{
			if (reader != null) CloseReader();
		}

		/// <summary>
		/// Clears the password (on every file too), comment, text flag, offset, scan flag and
		/// Zip64, platform-API and delete-event options, and marks the writer idle. Fields not set
		/// here, such as compressionMethod and inheritPermissions, keep their values.
		/// </summary>
		private void ResetSettings()
		{
			SetPassword("");
			SetComment("");
			SetMarkAsText(false);
			startingOffset = 0L;
			scanned = false;
			usePlatformCompressionApi = false;
			forceZip64Format = false;
			enableDeleteFileEvents = false;
			compressState = STATE_IDLE;
		}

		public override async Task ResetAsync()
		{
			await base.ResetAsync();
			ResetSettings();
		}

		public override void Reset()
		{
			base.Reset();
			ResetSettings();
		}

		/// <summary>
		/// Scans first when needed. For each chosen encrypted entry it opens the entry stream after
		/// setting that entry's password. The first failure to open gives false and stops the loop;
		/// unencrypted entries always pass. Other exceptions are swallowed, leaving the result as
		/// it was, and the reader's file is released in every case.
		/// </summary>
		public async Task<bool> VerifyPasswordAsync(int index)
		{
			bool valid = true;
			if (!scanned)
			{
				await ScanAsync();
			}
			try
			{
				try
				{
					await reader.OpenFileAsync();
					for (int i = 0; i < reader.Entries.Length; i++)
					{
						if (index < 0 || index == i)
						{
							ZipEntry entry = reader.Entries[i];
							SetEntryPassword(i);
							if (entry.IsEncrypted())
							{
								DataStream stream = null;
								try
								{
									try
									{
										stream = reader.GetEntryStream(i);
									}
									catch (Exception)
									{
										valid = false;
										break;
									}
								}
								finally
								{
									if (stream != null)
									{
										try
										{
											stream.Close();
										}
										catch (Exception)
										{
										}
									}
								}
							}
						}
					}
				}
				catch (Exception)
				{
				}
			}
			finally
			{
				try
				{
					reader.ReleaseFile();
				}
				catch (Exception)
				{
				}
			}
			return valid;
		}

		/// <summary>
		/// The handler can replace passwordHolder[0]; callers read the new value back from the
		/// array.
		/// </summary>
		public void FirePassword(int index, string[] passwordHolder)
		{
			if (events != null && events is IZipEvents)
			{
				((IZipEvents)events).FirePassword(index, passwordHolder);
			}
		}

		/// <summary>
		/// Values for compressState: idle means no writer is kept between Compress calls, open
		/// means one is.
		/// </summary>
		private static int STATE_IDLE = 0;
		private static int STATE_OPEN = 1;
	}

}
