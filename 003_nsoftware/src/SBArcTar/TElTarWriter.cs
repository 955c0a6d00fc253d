// The TAR reader and writer and the entry attributes (absent from the first commit), written from their callers: the archive
// engines (Core/ArchiveWriter2.cs, Core/ArchiveReader2.cs, Core/SecureBlackbox.2.cs) and the first-commit directory entry
// (TElTarArchiveDirectoryEntry, which saves an entry's ustar/pax header blocks and loads its attributes from a read header).
// Reading takes the 512-byte header blocks (checksum checked), pax 'x' path records and GNU 'L' long names, and builds the
// entry tree; the data stays in the work stream until Extract. The writer lays the tree out (headers by the entry, data padded
// to 512 bytes, two zero blocks at the end). cmGZip passes the whole tar through SBArcGZip's gzip member, cmBZip2 through
// SBArcBZip2's bzip2 stream.
using System;
using System.IO;
using System.Text;
using SBArcBase;
using SBTarEntities;
using SBTarUtils;

namespace SBArcTar
{
	public class TElTarFileAttributes : SBBaseClasses.TSBDisposableBase
	{
		public uint Mode { get; set; }
		public uint UID { get; set; }
		public uint GID { get; set; }
		public bool UIDAndGIDAvailable { get; set; }
		public ulong FileSize { get; set; }
		public DateTime ModifyTime { get; set; } = DateTime.UtcNow;
		public char FileTypeCode { get; set; } = '0';
		public string LinkName { get; set; } = "";
		public bool HasUStar { get; set; }
		public string UName { get; set; } = "";
		public string GName { get; set; } = "";
		public string DevMajor { get; set; } = "";
		public string DevMinor { get; set; } = "";
		public string Prefix { get; set; } = "";
	}

	public class TElTarReader : TElBaseArchive
	{
		protected internal TSBTarExtractionStartEvent FOnExtractionStart;
		protected internal TSBTarExtractionFinishedEvent FOnExtractionFinished;
		protected internal TSBTarUserActionNeededEvent FOnUserActionNeeded;

		public TElTarReader(SBBaseClasses.TSBComponentBase AOwner) : base(AOwner)
		{
			FDirectory = new TElTarArchiveDirectoryEntry(this);
			FDirectory.IsDirectory = true;
		}

		Encoding NameEncoding() { return string.IsNullOrEmpty(FilenamesCharset) ? Encoding.UTF8 : Encoding.GetEncoding(FilenamesCharset); }

		protected internal byte[] FilenameToBytes(string Name) { return NameEncoding().GetBytes(Name ?? ""); }

		protected internal void DoEntryAdded(TElTarArchiveDirectoryEntry Entry) { }

		protected internal void DoEntryRemoved(TElTarArchiveDirectoryEntry Entry) { }

		public override void Open(string FileName, bool ReadOnly)
		{
			SBUtils.__Global.CheckLicenseKey();
			FWorkStream = new FileStream(FileName, FileMode.Open, ReadOnly ? FileAccess.Read : FileAccess.ReadWrite, FileShare.Read);
			FOwnStream = true;
			FIsReadOnly = ReadOnly;
			InternalOpen();
		}

		public override void Open(Stream Stream)
		{
			SBUtils.__Global.CheckLicenseKey();
			FWorkStream = Stream;
			FOwnStream = false;
			InternalOpen();
		}

		/// <summary>Reads the entry tree from FWorkStream (inflated first for cmGZip).</summary>
		protected internal void InternalOpen()
		{
			if (CompressionMethod != TSBTarCompressMethod.cmNone)
			{
				FWorkStream = new MemoryStream(CompressionMethod == TSBTarCompressMethod.cmGZip ? SBArcGZip.TElGZipReader.Inflate(FWorkStream, new SBArcGZip.TElGZipFileAttributes(), "") : SBArcBZip2.TElBZip2Reader.Decompress(FWorkStream));
				FOwnStream = true;
			}
			Directory.Clear();
			FWorkStream.Position = 0;
			string LongName = null;
			long MetaStart = -1;
			byte[] Block = new byte[SBTarUtils.__Global.HeaderSize];
			while (FWorkStream.Read(Block, 0, Block.Length) == Block.Length && Array.Exists(Block, b => b != 0))
			{
				long Start = FWorkStream.Position - Block.Length;
				TElTarFileHeader Header = new TElTarFileHeader();
				Header.Base.LoadFromBuffer(Block);
				if (SBTarUtils.__Global.Oct2Dec(Encoding.ASCII.GetString(Header.Base.CheckSum)) != SBTarUtils.__Global.CheckSum(Block))
					throw new EElTarError(SBTarUtils.__Global.SInvalidCheckSum);
				Header.HasUStar = Encoding.ASCII.GetString(Block, SBTarUtils.__Global.BaseSize, 5) == "ustar";
				if (Header.HasUStar)
					Header.UStar.LoadFromBuffer(SBBufferUtils.__Global.CloneArray(Block, SBTarUtils.__Global.BaseSize, SBTarUtils.__Global.UStarSize));
				long Size = SBTarUtils.__Global.Oct2Dec(Encoding.ASCII.GetString(Header.Base.Size));
				long DataStart = FWorkStream.Position;
				FWorkStream.Position = DataStart + (Size + 511) / 512 * 512;
				char Type = (char)Block[156];
				if (Type == 'x' || Type == 'g' || Type == 'L')
				{
					byte[] Data = new byte[Size];
					FWorkStream.Position = DataStart;
					FWorkStream.Read(Data, 0, Data.Length);
					FWorkStream.Position = DataStart + (Size + 511) / 512 * 512;
					if (Type == 'L')
						LongName = NameEncoding().GetString(SBBufferUtils.__Global.TrimTrailingZeros(Data));
					if (Type == 'x')
						foreach (string Record in Encoding.UTF8.GetString(Data).Split('\n'))
							if (Record.IndexOf(" path=") >= 0)
								LongName = Record.Substring(Record.IndexOf(" path=") + 6);
					if (MetaStart < 0)
						MetaStart = Start;
					continue;
				}
				string Name = LongName;
				if (Name == null)
				{
					Name = NameEncoding().GetString(SBBufferUtils.__Global.TrimTrailingZeros(Header.Base.Name));
					string Prefix = Header.HasUStar ? NameEncoding().GetString(SBBufferUtils.__Global.TrimTrailingZeros(Header.UStar.Prefix)) : "";
					if (Prefix.Length > 0)
						Name = Prefix + "/" + Name;
				}
				while (Name.StartsWith("./"))
					Name = Name.Substring(2);
				if (Name.Length == 0)
					continue;
				if (Type == '5' && !Name.EndsWith("/"))
					Name = Name + "/";
				Header.LocalHeaderOffset = MetaStart < 0 ? Start : MetaStart;
				Header.LocalHeaderSize = DataStart - Header.LocalHeaderOffset;
				TElTarArchiveDirectoryEntry Entry = Directory.AddNewEntry(Name);
				if (Entry == null)
					throw new EElTarError(SBTarUtils.__Global.SInvalidPath);
				Entry.LoadFromTarFileHeader(Header);
				Entry.FCompressedSize = (ulong)Size;
				Entry.FAlreadyCompressed = true;
				LongName = null;
				MetaStart = -1;
			}
			FOpened = true;
		}

		public override void Close()
		{
			Directory.Clear();
			if (FOwnStream && FWorkStream != null)
				FWorkStream.Dispose();
			FWorkStream = null;
			FOpened = false;
		}

		public TElTarArchiveDirectoryEntry Directory { get { return FDirectory as TElTarArchiveDirectoryEntry; } }
		public TSBTarCompressMethod CompressionMethod { get; set; }
		public string FilenamesCharset { get; set; } = "";

		/// <summary>
		/// Extracts Entry (a directory: everything under it) to the entry's ExtractionStream or ExtractionPath as
		/// OnExtractionStart leaves them, else under OutputPath by the entry's path (with none of them: "No output stream").
		/// An existing file is overwritten only when OnUserActionNeeded answers 4097, skipped on 4100.
		/// </summary>
		public void Extract(TElTarArchiveDirectoryEntry Entry, string OutputPath)
		{
			bool Extract = true;
			if (FOnExtractionStart != null)
				FOnExtractionStart(this, Entry, ref Extract);
			if (!Extract)
				return;
			if (Entry.IsDirectory)
			{
				for (int i = 0; i < Entry.EntriesCount; i++)
					this.Extract(Entry[i], OutputPath);
			}
			else
			{
				Stream Output = Entry.ExtractionStream;
				string Path = !string.IsNullOrEmpty(Entry.ExtractionPath) ? Entry.ExtractionPath : string.IsNullOrEmpty(OutputPath) ? "" : SBStrUtils.__Global.PathConcatenate(OutputPath, Entry.Path);
				if (Output == null && Path.Length == 0)
					throw new EElTarError(SBTarUtils.__Global.SNoOutputStream);
				if (Output == null && File.Exists(Path))
				{
					int Action = 4098;
					if (FOnUserActionNeeded != null)
						FOnUserActionNeeded(this, 4100, "File already exists", Entry, Path, ref Action);
					if (Action == 4100)
						return;
					if (Action != 4097)
						throw new EElTarError(SBTarUtils.__Global.SFileAlreadyExists);
				}
				if (Output == null)
					Output = new FileStream(Path, FileMode.Create, FileAccess.Write);
				try
				{
					SBStreams.__Global.CopyStream(FWorkStream, Output, Entry.LocalHeaderOffset + Entry.LocalHeaderSize, (long)Entry.FileSize, false);
				}
				finally
				{
					if (Output != Entry.ExtractionStream)
						Output.Dispose();
				}
			}
			if (FOnExtractionFinished != null)
				FOnExtractionFinished(this, Entry);
		}

		public event TSBTarExtractionStartEvent OnExtractionStart { add { FOnExtractionStart += value; } remove { FOnExtractionStart -= value; } }
		public event TSBTarExtractionFinishedEvent OnExtractionFinished { add { FOnExtractionFinished += value; } remove { FOnExtractionFinished -= value; } }
		public new event TSBTarProgressEvent OnProgress;
		public event TSBTarUserActionNeededEvent OnUserActionNeeded { add { FOnUserActionNeeded += value; } remove { FOnUserActionNeeded -= value; } }
	}

	public class TElTarWriter : TElTarReader
	{
		protected internal bool FNewArchive;
		protected internal TSBTarCompressionStartEvent FOnCompressionStart;
		protected internal TSBTarCompressionFinishedEvent FOnCompressionFinished;

		public TElTarWriter(SBBaseClasses.TSBComponentBase AOwner) : base(AOwner) { }
		public uint CompressionLevel { get; set; } = 6;
		public bool UsePax { get; set; } = true;
		public bool UseUStar { get; set; } = true;
		public bool ForceUStar { get; set; }
		public bool NewArchive { get { return FNewArchive; } }

		public void CreateArchive()
		{
			Close();
			FNewArchive = true;
			FOpened = true;
		}

		TElTarArchiveDirectoryEntry NewEntry(TElTarArchiveDirectoryEntry Dir, string Name, Stream Input)
		{
			TElTarArchiveDirectoryEntry Entry = Dir.AddNewEntry(Name);
			Entry.InputStream = Input;
			Entry.FAlreadyCompressed = false;
			Entry.FileSize = (ulong)Input.Length;
			return Entry;
		}

		/// <summary>A directory (and those above it); an existing one is returned.</summary>
		public TElTarArchiveDirectoryEntry MakeDir(string Path)
		{
			return Directory.AddEntry(SBStrUtils.__Global.ZipPathTrim(Path) + "/");
		}

		/// <summary>A file with the rest of Stream as its data (Size and Attributes are not used: the data gives the size).</summary>
		public TElTarArchiveDirectoryEntry Add(TElTarArchiveDirectoryEntry Dir, Stream Stream, string Name, long Size, object Attributes)
		{
			return NewEntry(Dir, Name, new MemoryStream(SBStreams.__Global.StreamReadAllFromCurrentPosition(Stream)));
		}

		public TElTarArchiveDirectoryEntry Add(TElTarArchiveDirectoryEntry Dir, byte[] Buffer, int StartIndex, int Count, string Name, long Size, object Attributes)
		{
			MemoryStream Input = new MemoryStream();
			Input.Write(Buffer, StartIndex, Count);
			return NewEntry(Dir, Name, Input);
		}

		/// <summary>The disk file FileName, under its own name.</summary>
		public TElTarArchiveDirectoryEntry Add(TElTarArchiveDirectoryEntry Dir, string FileName, long Size, object Attributes)
		{
			TElTarArchiveDirectoryEntry Entry = NewEntry(Dir, SBStrUtils.__Global.PathLastComponent(FileName), new FileStream(FileName, FileMode.Open, FileAccess.Read, FileShare.Read));
			Entry.FileDateModified = File.GetLastWriteTimeUtc(FileName);
			return Entry;
		}

		public void Remove(string Path)
		{
			Directory.RemoveEntry(Path);
		}

		/// <summary>Over the opened archive.</summary>
		public void Compress()
		{
			MemoryStream Output = new MemoryStream();
			Compress(Output);
			FWorkStream.SetLength(0);
			Output.WriteTo(FWorkStream);
		}

		public void Compress(string FileName)
		{
			MemoryStream Output = new MemoryStream();
			Compress(Output);
			File.WriteAllBytes(FileName, Output.ToArray());
		}

		public void Compress(Stream Output)
		{
			MemoryStream Tar = new MemoryStream();
			WriteEntries(Directory, Tar);
			Tar.Write(new byte[2 * SBTarUtils.__Global.HeaderSize], 0, 2 * SBTarUtils.__Global.HeaderSize);
			if (CompressionMethod == TSBTarCompressMethod.cmGZip)
				SBArcGZip.TElGZipReader.Deflate(Tar.ToArray(), Output, "", DateTime.UtcNow, CompressionLevel, "");
			else if (CompressionMethod == TSBTarCompressMethod.cmBZip2)
				SBArcBZip2.TElBZip2Reader.Compress(Tar.ToArray(), Output);
			else
				Tar.WriteTo(Output);
		}

		/// <summary>Each entry's header blocks and data (its input stream, or the stored data of an opened archive's entry).</summary>
		void WriteEntries(TElTarArchiveDirectoryEntry Dir, Stream Tar)
		{
			for (int i = 0; i < Dir.EntriesCount; i++)
			{
				TElTarArchiveDirectoryEntry Entry = Dir[i];
				bool Compress = true;
				if (FOnCompressionStart != null)
					FOnCompressionStart(this, Entry, ref Compress);
				if (!Compress)
					continue;
				byte[] Data = new byte[0];
				if (Entry.IsDirectory)
					Entry.Attributes.FileTypeCode = '5';
				else if (Entry.InputStream != null)
				{
					Entry.InputStream.Position = 0;
					Data = SBStreams.__Global.StreamReadAllFromCurrentPosition(Entry.InputStream);
				}
				else if (Entry.FAlreadyCompressed)
				{
					Data = new byte[Entry.FileSize];
					FWorkStream.Position = Entry.LocalHeaderOffset + Entry.LocalHeaderSize;
					FWorkStream.Read(Data, 0, Data.Length);
				}
				if (!Entry.FAlreadyCompressed)
					Entry.Attributes.HasUStar = UseUStar || ForceUStar;
				if (Entry.Attributes.Mode == 0)
					Entry.Attributes.Mode = (uint)(Entry.IsDirectory ? 0x1ED : 0x1A4);
				Entry.FileSize = (ulong)Data.Length;
				if (!Entry.SaveHeaderToStream(Tar, UsePax, UseUStar, ForceUStar))
					throw new EElTarError(SBTarUtils.__Global.SErrorWriteStream);
				Tar.Write(Data, 0, Data.Length);
				Tar.Write(new byte[(512 - Data.Length % 512) % 512], 0, (512 - Data.Length % 512) % 512);
				if (FOnCompressionFinished != null)
					FOnCompressionFinished(this, Entry);
				if (Entry.IsDirectory)
					WriteEntries(Entry, Tar);
			}
		}

		public event TSBTarCompressionStartEvent OnCompressionStart { add { FOnCompressionStart += value; } remove { FOnCompressionStart -= value; } }
		public event TSBTarCompressionFinishedEvent OnCompressionFinished { add { FOnCompressionFinished += value; } remove { FOnCompressionFinished -= value; } }
	}
}
