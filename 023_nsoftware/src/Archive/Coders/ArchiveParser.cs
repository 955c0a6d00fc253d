/*
 * Parses an archive's header database from a ReadStream into folders, pack stream byte ranges and
 * file entries. ReadDatabase drives the work. It checks the fixed 32-byte signature header, loads
 * the next header into memory, decodes that header first when it is packed, and then walks the
 * property ids consumed by ReadStreamsInfo and ReadFilesInfo. Every field reader shares
 * headerBuffer and headerPosition through ReadByte. ReadByte reads from the buffer while it holds
 * bytes and from the stream afterwards, so SetHeaderBuffer must run before header fields are
 * parsed. ArchiveExtractor also calls the static PrepareFolderCoders and DecodeFolder for file
 * data.
 */
namespace Archive.Coders
{
	internal class ArchiveParser
	{
		/// <summary>
		/// These are property ids as returned by ReadId. Every parse loop treats kEnd (0) as the
		/// end of the current section.
		/// </summary>
		private const int kEnd = 0;
		private const int kHeader = 1;
		private const int kArchiveProperties = 2;
		private const int kAdditionalStreamsInfo = 3;
		private const int kMainStreamsInfo = 4;
		private const int kFilesInfo = 5;
		private const int kPackInfo = 6;
		private const int kUnpackInfo = 7;
		private const int kSubStreamsInfo = 8;
		private const int kSize = 9;
		private const int kCRC = 10;
		private const int kFolder = 11;
		private const int kCodersUnpackSize = 12;
		private const int kNumUnpackStream = 13;
		private const int kEmptyStream = 14;
		private const int kEmptyFile = 15;
		private const int kAnti = 16;
		private const int kName = 17;
		private const int kCTime = 18;
		private const int kATime = 19;
		private const int kMTime = 20;
		private const int kWinAttributes = 21;
		private const int kStartPos = 24;
		private const int kDummy = 25;

		private byte majorVersion;
		private byte minorVersion;
		private ReadStream stream;
		private byte[] headerBuffer;
		private int headerPosition;
		private int headerLength;
		private string password;
		public bool HeaderEncrypted;
		public bool FolderEncrypted;
		/// <summary>
		/// These six bytes must match the start of the stream exactly, or ReadSignatureHeader
		/// throws.
		/// </summary>
		private byte[] signature = new byte[] {0x37, 0x7A, unchecked((byte)0xBC), unchecked((byte)0xAF), 0x27, 0x1C};
		/// <summary>
		/// These are filled by ReadDatabase. PackStreams holds absolute offsets into the archive
		/// stream, and Files holds one entry per file record.
		/// </summary>
		public FolderList Folders = new FolderList();
		public ChunkCatalog Files = new ChunkCatalog();
		public PropertyList PackStreams = new PropertyList();
		public ArchiveParser(ReadStream input, string password)
		{
			this.password = password;
			stream = input;
		}
		public string GetArchiveName()
		{
			return password;
		}
		/// <summary>
		/// The returned segment reads from the shared stream, so SetStream affects segments created
		/// afterwards.
		/// </summary>
		public SegmentReadStream GetPackStream(PackStreamInfo info)
		{
			return new SegmentReadStream(stream, info.Offset, info.Size);
		}
		public void Flush()
		{
			// An IOException from stream._RTA is rethrown as ArchiveException, so callers handle
			// only one exception type.
			try
			{
				stream._RTA();
			}
			catch (System.IO.IOException e)
			{
				throw new ArchiveException(e);
			}
		}
		public void SetStream(ReadStream input)
		{
			stream = input;
		}
		public void FlushIfOpen()
		{
			// Unlike Flush, this does nothing when no stream is set.
			if (stream != null)
			{
				try
				{
					stream._RTA();
				}
				catch (System.IO.IOException e)
				{
					throw new ArchiveException(e);
				}
			}
		}

		public static void DecodeFolder(Folder folder, PropertyList packStreams, string basePath, ReadStream input, IInputStream output)
		{
			// A fresh FolderCoder is created on every call, so no decoder state carries over from
			// one folder to the next.
			FolderCoder coder = new FolderCoder();
			coder.SetBasePath(basePath);
			coder.Reset();
			coder.DecodeFolder(folder, packStreams, input, output);
			coder.ClearState();
		}
		/// <summary>
		/// Builds one Coder per coder descriptor, in descriptor order, and attaches password or key
		/// data where a coder needs it. Headers use defaultPassword. File data asks the callback
		/// for a password by folder index.
		/// </summary>
		public static void PrepareFolderCoders(Folder folder, int folderIndex, IExtractCallback callback, bool isHeader, string defaultPassword)
		{
			// The existing coders are cleared first, so calling this again for the same folder
			// rebuilds the list instead of appending a second set.
			folder.Coders._efb();
			for (int i = 0;i < folder.CoderDescriptors._CnA();i++)
			{
				CoderInfo info = folder.CoderDescriptors._D1(i);
				Coder coder = Coder.CreateCoder(info, false);
				if (coder == null)
				{
					// Error code 250 is thrown when the descriptor's method has no coder.
					throw new ArchiveException(250, "Unsupported method: " + info.MethodName);
				}

				// Only coders reporting SupportsReadAhead need a password. A missing or empty
				// password ends the whole preparation with error code 105.
				if (coder.SupportsReadAhead())
				{
					string p = defaultPassword;
					if (!isHeader && callback != null)
					{
						p = callback._XrA(folderIndex);
					}
					if (p != null && p.Length > 0)
					{
						coder.SetFileName(p);
						AesCoder aes = (object)coder as AesCoder;
						if (aes != null)
						{
							// When the callback returns a non-empty stored key for this password,
							// that key is used and derivation is skipped. Otherwise DeriveKey
							// runs, and the derived key is handed to callback._Hl together with
							// the password.
							byte[] hash = null;
							if (!isHeader && callback != null)
							{
								hash = callback._Zy(p);
							}
							if (hash != null && hash.Length != 0)
							{
								aes.SetKey(hash);
							}
							else
							{
								try
								{
									aes.DeriveKey();
								}
								catch (CoderException e1)
								{
									throw new ArchiveException(e1);
								}
								if (!isHeader && callback != null)
								{
									callback._Hl(p, aes.GetKey());
								}
							}
						}
					}
					else
					{
						throw new ArchiveException(105, "A password is required, but was not supplied.");
					}
				}
				folder.Coders._Hpb(coder);
			}
		}
		/// <summary>
		/// Computes a 32-bit checksum over data[offset, offset+length) with a new ChecksumState.
		/// The result is compared with the stored header values as an int.
		/// </summary>
		private static int ComputeCrc(byte[] data, int offset, int length)
		{
			Checksums.ChecksumState crc = new Checksums.ChecksumState();
			crc._5eA(data, (uint)offset, (uint)length);
			return (int)crc._4h();
		}
		private static int ComputeCrc(byte[] data)
		{
			return ComputeCrc(data, 0, data.Length);
		}

		private void ReadSignatureHeader()
		{
			// The start header is 32 bytes: 6 signature, 2 version, 4 checksum, 8 offset, 8 size
			// and 4 checksum. A short stream fails here, before any field is parsed.
			byte[] sig = new byte[6 + 2 + 4 + 8 + 8 + 4];
			if (ReadBytes(sig, 0, 6 + 2 + 4 + 8 + 8 + 4) != (6 + 2 + 4 + 8 + 8 + 4))
			{
				throw new ArchiveException("Stream length is too short");
			}

			int offset = 0;
			for (; offset < signature.Length; offset++)
			{
				if (sig[offset] != signature[offset])
				{
					throw new ArchiveException("Invalid signature");
				}
			}

			majorVersion = sig[offset];
			offset++;
			minorVersion = sig[offset];
			offset++;

			// This value is checked against bytes 12..31 of the start header. The one read last is
			// checked against the next header body.
			int nextHeaderCrc = ReadInt32(sig, offset);
			offset = offset + 4;
			long nextHeaderOffset = ReadInt64(sig, offset);
			offset = offset + 8;
			long nextHeaderSize = ReadInt64(sig, offset);
			offset = offset + 8;
			int nextHeaderSizeCrc = ReadInt32(sig, offset);
			offset = offset + 4;
			byte[] header;

			// An all-zero start header carries no location for the next header. The next header is
			// instead searched for in at most the last 500 bytes of the stream.
			if (nextHeaderCrc == 0 && nextHeaderOffset == 0 && nextHeaderSize == 0 && nextHeaderSizeCrc == 0)
			{
				// The header fields are empty: search the tail of the stream for the 0x17 0x06 or 0x01 0x04 byte sequence.
				try
				{
					long fakeLen = stream._3Mb - stream._3AA();
					int maxLen = 500;
					if (fakeLen < maxLen)
					{
						maxLen = (int)fakeLen;
					}
					byte[] buf = new byte[maxLen];
					stream._EH(stream._3Mb - maxLen);
					stream._3k(buf, 0, maxLen);
					int i = 0;
					// The scan runs backwards, so the match closest to the end wins. Example: with
					// maxLen 500 and a match at i = 480, nextHeaderSize becomes 20 and the header
					// is the final 20 bytes.
					for (i = maxLen - 2; i >= 0; i--)
					{
						if ((buf[i] == 0x17 && buf[i + 1] == 0x06) || (buf[i] == 0x01 && buf[i + 1] == 0x04)) // 0x17 0x06 encoded bytes or 0x01 0x04 not encoded bytes.
						{
							break;
						}
					}
					if (i < 0)
					{
						// A stream of exactly 32 bytes holds only the start header, so the method
						// returns without setting a header buffer.
						if (stream._3Mb == 32)
						{
							// only the signature.
							return;
						}
						ThrowFormatInvalid("Cannot find next header.");
					}
					nextHeaderSize = maxLen - i;
					nextHeaderOffset = fakeLen - nextHeaderSize;
					// The expected checksum is computed from the bytes just found, so the body
					// check further on always passes in this fallback case.
					nextHeaderSizeCrc = ComputeCrc(buf, i, (int)nextHeaderSize);
				}
				catch (System.IO.IOException e)
				{
					throw new ArchiveException(e);
				}
			}
			else
			{
				// Normal 7z archive
				if (ComputeCrc(sig, 12, 20) != nextHeaderCrc)
				{
					ThrowFormatInvalid("Header invalid");
				}
			}

			try
			{
				// The offset counts from the end of the 32-byte start header, so an offset of 0
				// means the next header begins at byte 32.
				stream._EH(6 + 2 + 4 + 20 + nextHeaderOffset);
			}
			catch (System.IO.IOException e)
			{
				throw new ArchiveException(e);
			}
			// The header is read into one array, so sizes above int.MaxValue are rejected.
			if (nextHeaderSize > int.MaxValue)
			{
				throw new ArchiveException("The header size is:" + nextHeaderSize + ",This version does not support huge array.");
			}

			header = new byte[(int)nextHeaderSize];
			ReadBytes(header, 0, (int)nextHeaderSize);
			if (ComputeCrc(header) != nextHeaderSizeCrc)
			{
				ThrowFormatInvalid("Next header invalid");
			}
			// From here on, ReadByte serves bytes from this header until it is used up.
			SetHeaderBuffer(header, (int)nextHeaderSize);
		}
		private void SetHeaderBuffer(byte[] data, int length)
		{
			headerPosition = 0;
			headerLength = length;
			headerBuffer = data;
		}

		/// <summary>
		/// Reads the start header and then the database. A database that does not open with kHeader
		/// is treated as packed: it is decoded and replaces the header buffer, and the parse then
		/// continues on the decoded bytes.
		/// </summary>
		public void ReadDatabase()
		{
			ReadSignatureHeader();
			int r = ReadId();
			if (r == -1)
			{
				return;
			}
			ArchiveBuffer buffer = new ArchiveBuffer();
			if (r != kHeader)
			{
				HeaderEncrypted = true;
				// The packed data begins after the 32-byte start header, so the start position is
				// 32. The extra ReadId consumes the first id of the decoded header.
				ReadPackedHeader(32, 0, buffer);
				r = ReadId();
			}
			else
			{
				HeaderEncrypted = false;
				FolderEncrypted = false;
			}
			r = ReadId();
			if (r == kArchiveProperties)
			{
				SkipArchiveProperties();
				r = ReadId();
			}
			if (r == kAdditionalStreamsInfo)
			{
				ReadPackedHeader(0, 0, buffer);
				r = ReadId();
			}
			LongList unpackSizes = new LongList();
			BitMap digestsDefined = new BitMap();
			IndexList digests = new IndexList();
			LongList packSizes = new LongList();
			BitMap packCrcDefined = new BitMap();
			IndexList packCrcs = new IndexList();
			IndexList numUnpackStreams = new IndexList();
			if (r == kMainStreamsInfo)
			{
				ReadStreamsInfo(buffer, 0, packSizes, packCrcDefined, packCrcs, Folders, numUnpackStreams, unpackSizes, digestsDefined, digests);
				// Pack streams sit back to back after the start header. Example: sizes 100 and 50
				// give offsets 32 and 132.
				long pos = 32;
				for (int i = 0;i < packSizes._CnA();i++)
				{
					PackStreamInfo info = new PackStreamInfo();
					info.Offset = pos;
					info.Size = packSizes._qb(i);
					info.Crc = packCrcs._3jb(i);
					pos += info.Size;
					PackStreams._Hpb(info);
				}
				int packIndex = 0;
				// Each folder takes the next run of pack streams, one per entry in its
				// PackStreams. Example: if folder 0 uses 1 stream and folder 1 uses 2, folder 1
				// gets global streams 1 and 2.
				for (int i = 0;i < Folders._CnA();i++)
				{
					Folder folder = Folders._OUA(i);
					folder.NumOutStreams = numUnpackStreams._3jb(i);
					folder.Substreams = new PropertyList();
					for (int j = 0;j < folder.PackStreams._CnA();j++)
					{
						folder.Substreams._Hpb(PackStreams._WFb(packIndex + j));
					}
					packIndex += folder.PackStreams._CnA();
				}
				r = ReadId();
			}
			IndexList properties = new IndexList();
			if (r == kEnd)
			{
				return;
			}
			if (r != kFilesInfo)
			{
				ThrowFormatInvalid();
			}
			// The properties list only records which sections were present. A non-empty packSizes
			// or digests list adds kPackInfo or kCRC.
			if (!packSizes._xF())
			{
				properties._Hpb(kPackInfo);
			}
			if (!digests._xF())
			{
				properties._Hpb(kCRC);
			}
			ReadFilesInfo(Files, properties, unpackSizes, digests, digestsDefined, buffer);
			int fileIndex = 0;
			// Files are assigned to folders in order. Entries without data are skipped, and each
			// folder takes exactly NumOutStreams entries that have data.
			for (int i = 0;i < Folders._CnA();i++)
			{
				Folder folder = Folders._OUA(i);
				int streamIndex = 0;
				while (streamIndex < folder.NumOutStreams)
				{
					ArchiveEntry entry = Files._EIb(fileIndex);
					entry.folderIndex = fileIndex;
					entry.hasAttributes = folder.UsesAes();
					if (!entry.HasData())
					{
						fileIndex++;
					}
					else
					{
						folder.FileIndices._Hpb(fileIndex);
						streamIndex++;
						fileIndex++;
					}
				}
			}
		}
		/// <summary>
		/// Reads ids until kEnd, discarding the archive properties between them.
		/// </summary>
		private void SkipArchiveProperties()
		{
			while(true)
			{
				int b = ReadId();
				if (b == kEnd)
				{
					break;
				}
				IgnoreProperty();
			}
		}
		/// <summary>
		/// A zero flag byte keeps reading the current header in place. A non-zero flag switches the
		/// header to buffer entry index, which must lie in 1..count-1.
		/// </summary>
		private void ReadExternal(ArchiveBuffer buffer)
		{
			if (ReadByte() != 0)
			{
				int index = ReadNumberInt();
				if (index <= 0 || index >= buffer._CnA())
				{
					ThrowFormatInvalid("Read External part data error");
				}
				SetHeaderBuffer(buffer._Smb(index), buffer._Smb(index).Length);
			}
		}

		/// <summary>
		/// Creates one ArchiveEntry per file record, fills entries from the tagged properties, and
		/// then assigns sizes and checksums in file order. Every property is an id, then a size,
		/// then its data, and kEnd stops the loop.
		/// </summary>
		private void ReadFilesInfo(ChunkCatalog files, IndexList properties, LongList sizes, IndexList crcs, BitMap crcDefined, ArchiveBuffer buffer)
		{
			files._efb();
			int count = ReadCount();
			for (int c = 0; c < count; c++)
			{
				ArchiveEntry entry = new ArchiveEntry();
				files._Hpb(entry);
			}
			properties._Hpb(kSize);
			BitMap emptyStreams = new BitMap();
			// This starts all false, so without a kEmptyStream property every file takes a size
			// and checksum from the stream lists.
			FillBoolList(emptyStreams, count, false); // all are unknown at first.
			BitMap emptyFiles = new BitMap();
			BitMap antiFiles = new BitMap();
			int emptyStreamCount = 0;
			while(true)
			{
				int id = ReadId();
				if (id == kEnd)
				{
					break;
				}
				long size = ReadNumber();
				bool add = true;
				bool readSize = true;
				// Ids above 2^30 are not interpreted, and their size bytes are skipped.
				if (id > (1 << 30))
				{
					add = readSize = false;
				}
				else
				{
					switch (id)
					{
						case kName:
						{
							ReadExternal(buffer);
							for (int i = 0; i < files._CnA(); i++)
							{
								files._EIb(i).name = ReadName();
							}
							break;
						}
						case kWinAttributes:
						{
							BitMap defined = new BitMap();
							ReadBoolVector(files._CnA(), defined);
							ReadExternal(buffer);
							for (int i = 0; i < count; i++)
							{
								ArchiveEntry entry = files._EIb(i);
								entry.hasCreationTime = defined._ouA(i);
								if (entry.hasCreationTime)
								{
									entry.attributes = ReadInt32();
								}
							}
							break;
						}
						case kEmptyStream:
						{
							// The number of set bits sizes the kEmptyFile and kAnti vectors, which
							// hold one bit per empty-stream file.
							ReadBitVector(count, emptyStreams);
							for (int i = 0; i < emptyStreams._CnA(); i++)
							{
								if (emptyStreams._ouA(i))
								{
									emptyStreamCount++;
								}
							}
							FillBoolList(emptyFiles, emptyStreamCount, false);
							FillBoolList(antiFiles, emptyStreamCount, false);
							break;
						}
						case kEmptyFile:
						{
							// This relies on kEmptyStream having come first. Otherwise
							// emptyStreamCount is 0 and no bits are read.
							ReadBitVector(emptyStreamCount, emptyFiles);
							break;
						}
						case kAnti:
						{
							ReadBitVector(emptyStreamCount, antiFiles);
							break;
						}
						case kStartPos:
						{
							LongList times = new LongList();
							ReadTimes(buffer, times, count);
							for (int i = 0; i < count; i++)
							{
								files._EIb(i).packSize = times._qb(i);
							}
							break;
						}
						case kCTime:
						{
							LongList times = new LongList();
							ReadTimes(buffer, times, count);
							for (int i = 0; i < count; i++)
							{
								files._EIb(i).writeTime = ArchiveEntry.FromFileTime(times._qb(i));
							}
							break;
						}
						case kATime:
						{
							LongList times = new LongList();
							ReadTimes(buffer, times, count);
							for (int i = 0; i < count; i++)
							{
								files._EIb(i).accessTime = ArchiveEntry.FromFileTime(times._qb(i));
							}
							break;
						}
						case kMTime:
						{
							LongList times = new LongList();
							ReadTimes(buffer, times, count);
							for (int i = 0; i < count; i++)
							{
								files._EIb(i).creationTime = ArchiveEntry.FromFileTime(times._qb(i));
							}
							break;
						}
						case kDummy:
						{
							// Every byte of the padding must be zero, or the header is rejected.
							for (long i = 0; i < size; i++)
							{
								if (ReadByte() != 0)
								{
									ThrowFormatInvalid();
								}
							}
							add = false;
							break;
						}
						default:
						{
							// Unknown ids are skipped using their declared size and are not
							// recorded in properties.
							add = readSize = false;
							break;
						}
					}
				}
				if (!readSize)
				{
					SkipBytes(size);
				}
				if (add)
				{
					properties._Hpb(id);
				}
			}
			// Files with a stream consume the size and checksum lists in order, and empty-stream
			// files consume emptyFiles in order. Example: emptyStreams [F,T,F] with emptyFiles [T]
			// makes file 1 an empty file rather than a directory, while files 0 and 2 take
			// sizes[0] and sizes[1].
			int emptyFileIndex = 0;
			int sizeIndex = 0;
			for (int i = 0; i < count; i++)
			{
				ArchiveEntry entry = files._EIb(i);
				if (!emptyStreams._ouA(i))
				{
					entry.isDirectory = false;
					entry.size = sizes._qb(sizeIndex);
					entry.index = crcs._3jb(sizeIndex);
					entry.isAnti = crcDefined._ouA(sizeIndex);
					sizeIndex++;
				}
				else
				{
					entry.isDirectory = !emptyFiles._ouA(emptyFileIndex);
					emptyFileIndex++;
					entry.size = 0;
					entry.isAnti = false;
				}
			}
		}

		private void ThrowFormatInvalid()
		{
			throw new ArchiveException("Format invalid");
		}
		private void ThrowFormatInvalid(string message)
		{
			throw new ArchiveException("Format invalid:" + message);
		}
		/// <summary>
		/// Dispatches the pack, unpack and substream sections until kEnd. It returns the pack
		/// position from ReadPackInfo, or 0 when there was no pack section. Any other id is a
		/// format error.
		/// </summary>
		private long ReadStreamsInfo(ArchiveBuffer buffer, long packPosition, LongList packSizes, BitMap packCrcDefined, IndexList packCrcs, FolderList folders, IndexList numUnpackStreams, LongList unpackSizes, BitMap digestsDefined, IndexList digests)
		{
			long os = 0;
			while(true)
			{
				int type = ReadId();
				if (type > (1 << 30))
				{
					ThrowFormatInvalid();
				}
				switch (type)
				{
					case kEnd:
					{
						return os;
					}
					case kPackInfo:
					{
						os = ReadPackInfo(packPosition, packSizes, packCrcDefined, packCrcs);
						break;
					}
					case kUnpackInfo:
					{
						ReadUnpackInfo(buffer, folders);
						break;
					}
					case kSubStreamsInfo:
					{
						ReadSubStreamsInfo(folders, numUnpackStreams, unpackSizes, digestsDefined, digests);
						break;
					}
					default:
					{
						ThrowFormatInvalid();
						break;
					}
				}
			}
		}

		/// <summary>
		/// Works out how many unpacked streams each folder holds, plus their sizes and checksums.
		/// It fills the caller's lists, which ReadFilesInfo then consumes per file.
		/// </summary>
		private void ReadSubStreamsInfo(FolderList folders, IndexList numUnpackStreams, LongList unpackSizes, BitMap digestsDefined, IndexList digests)
		{
			numUnpackStreams._efb();

			int type;
			for (;;)
			{
				type = ReadId();
				if (type == kNumUnpackStream)
				{
					for (int i = 0; i < folders._CnA(); i++)
					{
						numUnpackStreams._Hpb(ReadNumberInt());
					}
				}
				else if (type == kCRC || type == kSize || type == kEnd)
				{
					break;
				}
				else
				{
					IgnoreProperty();
				}
			}
			// Without a kNumUnpackStream record, each folder holds exactly one stream.
			if (numUnpackStreams._xF())
			{
				for (int i = 0; i < folders._CnA(); i++)
				{
					numUnpackStreams._Hpb(1);
				}
			}

			for (int i = 0; i < numUnpackStreams._CnA(); i++)
			{
				int numSubStreams = numUnpackStreams._3jb(i);
				if (numSubStreams != 0)
				{
					long sum = 0;
					// For n streams only n-1 sizes are stored, and the last is the remainder of
					// the folder's unpack size. Example: a folder of 1000 bytes with 3 streams and
					// stored sizes 200 and 300 gets a last size of 500.
					for (int j = 1; j < numSubStreams; j++)
					{
						if (type == kSize)
						{
							long size = ReadNumber();
							unpackSizes._Hpb(size);
							sum += size;
						}
					}
					unpackSizes._Hpb(folders._OUA(i).GetUnpackSize() - sum);
				}
			}
			if (type == kSize)
			{
				type = ReadId();
			}

			// os counts streams that need an explicit checksum, and dos counts all streams. A
			// folder with one stream and a folder checksum reuses that checksum instead.
			int os = 0;
			int dos = 0;
			for (int i = 0; i < folders._CnA(); i++)
			{
				int numSubStreams = numUnpackStreams._3jb(i);
				if (numSubStreams != 1 || !folders._OUA(i).HasCrc)
				{
					os += numSubStreams;
				}
				dos += numSubStreams;
			}

			for (;;)
			{
				if (type == kCRC)
				{
					BitMap defined = new BitMap();
					IndexList crcs = new IndexList();
					ReadHashDigests(os, defined, crcs);
					int digestIndex = 0;
					for (int i = 0; i < folders._CnA(); i++)
					{
						int numSubStreams = numUnpackStreams._3jb(i);
						Folder folder = folders._OUA(i);

						if (numSubStreams == 1 && folder.HasCrc)
						{
							digestsDefined._Hpb(true);
							digests._Hpb(folder.UnpackCrc);
						}
						else
						{
							for (int j = 0;j < numSubStreams;j++)
							{
								digestsDefined._Hpb(defined._ouA(digestIndex));
								digests._Hpb(crcs._3jb(digestIndex));
								digestIndex++;
							}
						}
					}
				}
				else if (type == kEnd)
				{
					// With no checksum section, every stream gets an undefined flag and a checksum
					// of 0, so the lists still have one entry per stream.
					if (digestsDefined._xF())
					{
						FillBoolList(digestsDefined, dos, false);
						digests._efb();
						for (int i = 0; i < dos; i++)
						{
							digests._Hpb(0);
						}
					}
					return;
				}
				else
				{
					IgnoreProperty();
				}
				type = ReadId();
			}
		}
		/// <summary>
		/// Reads the pack position, the stream count, the sizes and any checksums. Without
		/// checksums, crcDefined and crcs are filled with false and 0 per stream.
		/// </summary>
		private long ReadPackInfo(long packPosition, LongList packSizes, BitMap crcDefined, IndexList crcs)
		{

			// The parameter is overwritten, so the value passed in is never used.
			packPosition = ReadNumber();
			int numPackStreams = ReadCount();
			WaitAttribute(kSize);
			packSizes._efb();
			for (int i = 0; i < numPackStreams; i++)
			{
				packSizes._Hpb(ReadNumber());
			}

			int id;
			for (;;)
			{
				id = ReadId();
				if (id == kCRC)
				{
					ReadHashDigests(numPackStreams, crcDefined, crcs);
					continue;
				}
				if (id == kEnd)
				{
					break;
				}
				IgnoreProperty();
			}
			if (crcDefined._xF())
			{
				FillBoolList(crcDefined, numPackStreams, false);
				crcs._efb();
				for (int i = 0; i < numPackStreams; i++)
				{
					crcs._Hpb(0);
				}
			}
			return packPosition;
		}
		private void ReadBoolVector(int count, BitMap bits)
		{
			// A zero byte means a bit per item follows. Any other byte means every item is defined
			// and no bits are stored.
			if (ReadByte() == 0)
			{
				ReadBitVector(count, bits);
				return;
			}
			bits._efb();
			for (int i = 0; i < count; i++)
			{
				bits._Hpb(true);
			}
		}
		private void ReadHashDigests(int count, BitMap defined, IndexList crcs)
		{
			ReadBoolVector(count, defined);
			crcs._efb();
			for (int i = 0; i < count; i++)
			{
				// Undefined entries take 0 and consume no header bytes.
				int crc = 0;
				if (defined._ouA(i))
				{
					crc = ReadInt32();
				}
				crcs._Hpb(crc);
			}
		}
		/// <summary>
		/// Reads the folder records, each folder's unpack sizes and the optional per-folder
		/// checksum. Folders are created in order, so folder i matches unpack size group i and
		/// checksum i.
		/// </summary>
		private void ReadUnpackInfo(ArchiveBuffer buffer, FolderList folders)
		{
			WaitAttribute(kFolder);
			int numFolders = ReadNumberInt();
			ReadExternal(buffer);
			// Each folder takes at least one header byte, so a count above the remaining bytes
			// cannot be valid.
			if (numFolders < 0 || numFolders > RemainingHeaderBytes())
			{
				ThrowFormatInvalid();
			}
			folders._efb();
			for (int i = 0; i < numFolders; i++)
			{
				Folder folder = new Folder();
				folders._Hpb(folder);
				ReadFolder(folder);
			}

			WaitAttribute(kCodersUnpackSize);
			for (int i = 0; i < numFolders; i++)
			{
				Folder folder = folders._OUA(i);
				// The number of sizes read per folder is the sum of its coders' NumOutStreams.
				int numStreams = folder.GetNumInStreams();
				for (int j = 0; j < numStreams; j++)
				{
					folder.UnpackSizes._Hpb(ReadNumber());
				}
			}

			for (;;)
			{
				int b = ReadId();
				if (b == kCRC)
				{
					BitMap defined = new BitMap();
					IndexList crcs = new IndexList();
					ReadHashDigests(numFolders, defined, crcs);
					for (int i = 0; i < numFolders; i++)
					{
						Folder folder = folders._OUA(i);
						folder.HasCrc = defined._ouA(i);
						folder.UnpackCrc = crcs._3jb(i);
					}
					continue;
				}
				if (b == kEnd)
				{
					return;
				}
				IgnoreProperty();
			}
		}
		/// <summary>
		/// Decodes a packed header and replaces the header buffer with the result. Only the first
		/// folder is decoded. Its pack streams are laid out from offset 0 in a memory copy, and the
		/// bytes are read from startPosition plus the pack position.
		/// </summary>
		private long ReadPackedHeader(long startPosition, long packPosition, ArchiveBuffer buffer)
		{
			LongList packSizes = new LongList();
			BitMap packCrcDefined = new BitMap();
			IndexList packCrcs = new IndexList();
			FolderList folders = new FolderList();
			IndexList numUnpackStreams = new IndexList();
			LongList unpackSizes = new LongList();
			BitMap digestsDefined = new BitMap();
			IndexList digests = new IndexList();

			long packLen = ReadStreamsInfo(null, packPosition, packSizes, packCrcDefined, packCrcs, folders, numUnpackStreams, unpackSizes, digestsDefined, digests);

			if (folders._CnA() == 0 || packSizes._CnA() == 0)
			{
				ThrowFormatInvalid();
			}
			Folder folder = folders._OUA(0);
			PropertyList packStreams = new PropertyList();
			long pos = 0;
			for (int i = 0; i < packSizes._CnA(); i++)
			{
				PackStreamInfo info = new PackStreamInfo();
				info.Offset = pos;
				info.Size = packSizes._qb(i);
				info.Crc = packCrcs._3jb(i);
				pos += info.Size;
				packStreams._Hpb(info);
			}
			FolderEncrypted = folder.UsesAes();
			folder.NumOutStreams = 1;

			long len = packSizes._qb(0);
			// Allowed values: the first packed size lies in 0..int.MaxValue, the pack position is
			// non-negative, and startPosition + packLen + len ends no later than stream._3Mb.
			if (len < 0 || len > int.MaxValue || packLen < 0 || startPosition + packLen > stream._3Mb - len)
			{
				ThrowFormatInvalid("Packed header size invalid");
			}
			byte[] bs = new byte[(int)len];
			new SegmentReadStream(stream, startPosition + packLen, len).Read(bs, 0, bs.Length);

			ReadStream packedStream = null;
			try
			{
				packedStream = new ReadStream(bs);
			}
			catch (System.IO.IOException e1)
			{
				throw new ArchiveException(e1);
			}
			// Headers are decoded with the password given to the constructor, because no callback
			// exists at this point.
			PrepareFolderCoders(folder, 0, null, true, password);

			OutputBuffer output = new OutputBuffer("");
			DecodeFolder(folder, packStreams, "", packedStream, output);
			byte[] header = output.GetBuffer();

			if (folder.HasCrc)
			{
				// check CRC.
				Checksums.ChecksumState c = new Checksums.ChecksumState();
				c._moA();
				// Only the first output.GetLength() bytes are checked, and both sides are masked
				// to 32 bits before the compare. A mismatch throws error 253.
				c._BJ(header, 0, (int)output.GetLength());
				if ((c._4h() & 0xFFFFFFFFL) != (folder.UnpackCrc & 0xFFFFFFFFL))
				{
					throw new ArchiveException(253, "Decompressed header CRC failed.");
				}
			}
			SetHeaderBuffer(header, header.Length);
			return packLen;
		}
		/// <summary>
		/// Reads a folder's coder list, its bind pairs and its packed input stream indices.
		/// </summary>
		private void ReadFolder(Folder folder)
		{
			int numCoders = ReadCount();
			folder.CoderDescriptors._efb();
			int numInStreams = 0, numOutStreams = 0, i;
			for (i = 0; i < numCoders; i++)
			{
				int b = ReadByte();
				// The low four bits give the method id length, 0x10 flags explicit stream counts,
				// 0x20 flags properties, and a set 0x80 bit rejects the record.
				int idSize = b & 15;
				byte[] buf = new byte[idSize];
				ReadBytes(buf, 0, idSize);
				if (idSize > 8)
				{
					ThrowFormatInvalid();
				}
				// The id bytes are big-endian. Example: bytes 03 01 01 give id 0x030101.
				long id = 0L;
				for (int j = 0; j < idSize; j++)
				{
					long part = (long)buf[idSize - 1 - j] & 0xFF;
					id |= part << (8 * j);
				}
				CoderInfo info = CoderInfo.FromId(id);
				folder.CoderDescriptors._Hpb(info);

				if ((b & 0x10) != 0)
				{
					info.NumInStreams = ReadNumberInt();
					info.NumOutStreams = ReadNumberInt();
				}
				else
				{
					info.NumInStreams = 1;
					info.NumOutStreams = 1;
				}
				if ((b & 0x20) != 0)
				{
					int plen = ReadCount();
					info.Properties = new byte[plen];
					ReadBytes(info.Properties, 0, plen);
				}
				if ((b & 0x80) != 0)
				{
					ThrowFormatInvalid();
				}
				numInStreams = numInStreams + info.NumInStreams;
				numOutStreams = numOutStreams + info.NumOutStreams;
			}
			// Each coder output except the final one is bound to some input. Example: two coders
			// with one input and one output each give 1 bind pair, 2 inputs and 1 packed stream.
			int numBindPairs = numOutStreams - 1;
			folder.BindPairs._efb();
			for (i = 0; i < numBindPairs; i++)
			{
				BindPair pair = new BindPair();
				pair.InIndex = ReadNumberInt();
				pair.OutIndex = ReadNumberInt();
				folder.BindPairs._Hpb(pair);
			}

			if (numInStreams < numBindPairs)
			{
				ThrowFormatInvalid();
			}
			int numPackedStreams = numInStreams - numBindPairs;
			folder.PackStreams._efb();
			// With a single packed stream, its index is not stored. It is the first input no bind
			// pair points at, and there must be exactly one such input.
			if (numPackedStreams == 1)
			{
				for (i = 0; i < numInStreams; i++)
				{
					if (folder.FindBindPairForInStream(i) < 0)
					{
						folder.PackStreams._Hpb(i);
						break;
					}
				}
				if (folder.PackStreams._CnA() != 1)
				{
					ThrowFormatInvalid();
					return;
				}
				return;
			}
			for (i = 0; i < numPackedStreams; i++)
			{
				folder.PackStreams._Hpb(ReadNumberInt());
			}
		}
		/// <summary>
		/// Clears the list and refills it with count copies of value.
		/// </summary>
		private static void FillBoolList(BitMap list, int count, bool value)
		{
			list._efb();
			for (int i = 0; i < count; i++)
			{
				list._Hpb(value);
			}
		}
		private static int ReadUInt16(byte[] data, int offset)
		{
			int rps = 0;
			for (int i = 0; i < 2; i++)
			{
				int b = data[offset + i];
				rps |= (b & 0xFF) << (i * 8);
			}
			return rps;
		}
		/// <summary>
		/// Little-endian. Example: bytes 01 02 00 00 give 513.
		/// </summary>
		private static int ReadInt32(byte[] data, int offset)
		{
			int rps = 0;
			for (int i = 0; i < 4; i++)
			{
				int b = data[offset + i];
				rps |= (b & 0xFF) << (i * 8);
			}
			return rps;
		}
		private static long ReadInt64(byte[] data, int offset)
		{
			// The high half comes from offset+4. Both halves are masked so a negative low word
			// cannot sign-extend into the high bits.
			return (uint.MaxValue & ReadInt32(data, offset + 4)) << 32 | (uint.MaxValue & ReadInt32(data, offset));
		}
		/// <summary>
		/// Reads a defined vector and an optional external switch, then one 8-byte value per
		/// defined item. Undefined items get 0.
		/// </summary>
		private void ReadTimes(ArchiveBuffer buffer, LongList times, int count)
		{
			BitMap defined = new BitMap();
			ReadBoolVector(count, defined);
			ReadExternal(buffer);
			for (int i = 0; i < count; i++)
			{
				long v = 0;
				if (defined._ouA(i))
				{
					v = ReadInt64();
				}
				times._Hpb(v);
			}
		}
		/// <summary>
		/// Bits are taken most significant first, and a new byte is read every 8 items. Example:
		/// 0xA0 with count 3 gives true, false, true.
		/// </summary>
		private void ReadBitVector(int count, BitMap bits)
		{
			bits._efb();
			int current = 0;
			int mask = 0;
			for (int i = 0; i < count; i++)
			{
				if (mask == 0)
				{
					current = ReadByte();
					mask = 0x80;
				}
				bits._Hpb((current & mask) != 0);
				mask >>= 1;
			}
		}
		/// <summary>
		/// Reads ids until attribute is found. Hitting kEnd throws, and each other id has one
		/// further byte consumed after it.
		/// </summary>
		private void WaitAttribute(int attribute)
		{
			for (;;)
			{
				int b = ReadId();
				if (b == attribute)
				{
					return;
				}
				if (b == kEnd)
				{
					ThrowFormatInvalid();
				}
				ReadByte();
			}
		}
		private void IgnoreProperty()
		{
		}
		private void SkipBytes(long count)
		{
			for (long i = 0; i < count; i++)
			{
				ReadByte();
			}
		}
		/// <summary>
		/// Names are little-endian 16-bit code units, each added as a char until a zero unit is
		/// read.
		/// </summary>
		private string ReadName()
		{
			ArchiveCore.PathBuilder buffer = new ArchiveCore.PathBuilder();
			byte[] bs = new byte[2];
			for (;;)
			{
				ReadBytes(bs, 0, 2);
				int b = ReadUInt16(bs, 0);
				if (b == 0)
				{
					return buffer._Gs();
				}
				buffer._nB((char)b);
			}
		}

		private int ReadId()
		{
			return (int)ReadNumber();
		}
		private int ReadNumberInt()
		{
			return (int)ReadNumber();
		}
		/// <summary>
		/// This is 0 when no header buffer is active, so ReadCount then rejects every count above
		/// 0.
		/// </summary>
		private int RemainingHeaderBytes()
		{
			return headerBuffer != null ? headerLength - headerPosition : 0;
		}
		private int ReadCount()
		{
			int n = ReadNumberInt();
			if (n < 0 || n > RemainingHeaderBytes())
			{
				ThrowFormatInvalid();
			}
			return n;
		}

		/// <summary>
		/// Variable-length number. Each leading set bit of the first byte adds one following byte
		/// (low byte first), and the first byte's remaining bits form the top part. Example: 0x05
		/// gives 5, and 0x81 0x02 gives 2 + (1 &lt;&lt; 8) = 258. The value 0xFF reads eight more
		/// bytes.
		/// </summary>
		private long ReadNumber()
		{
			int first = ReadByte();
			int mask = 128;
			long v = 0;
			for (int i = 0; i < 8; i++)
			{
				if ((first & mask) == 0)
				{
					long high = first & (mask - 1);
					v += high << (8 * i);
					return v;
				}
				v |= (((long)ReadByte()) << (8 * i));
				mask >>= 1;
			}
			return v;
		}

		private int ReadInt32()
		{
			byte[] data = new byte[4];
			ReadBytes(data, 0, 4);
			return ReadInt32(data, 0);
		}

        private long ReadInt64()
        {
			byte[] data = new byte[8];
			ReadBytes(data, 0, 8);
			return ReadInt64(data, 0);
		}

		/// <summary>
		/// Stops at the end of data and returns how many bytes were stored.
		/// </summary>
		private int ReadBytes(byte[] data, int offset, int count)
		{
			int rs = 0;
			for (int i = 0; i < count; i++)
			{
				int dst = offset + i;
				if (dst >= data.Length)
				{
					break;
				}
				data[dst] = (byte)ReadByte();
				rs++;
			}
			return rs;
		}

		private int ReadByte()
		{
			if (headerBuffer != null && headerBuffer.Length != 0)
			{
				byte b = headerBuffer[headerPosition];
				headerPosition++;
				// Once the last buffered byte is consumed, the buffer is dropped and later reads
				// come from the stream.
				if (headerPosition >= headerBuffer.Length || headerPosition >= headerLength)
				{
					headerBuffer = null;
					headerPosition = 0;
					headerLength = 0;
				}
				return (int)b & 0xFF;
			}
			try
			{
				int b = stream._uFb();
				return (int)b & 0xFF;
			}
			catch (System.IO.IOException e)
			{
				throw new ArchiveException(e);
			}
		}
	}

}
