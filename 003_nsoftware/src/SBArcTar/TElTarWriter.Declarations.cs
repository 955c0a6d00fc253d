// Minimal declarations written for the archive engines (issue 21): the TAR writer and reader are absent from the first commit
// and the first-commit TElTarArchiveDirectoryEntry.cs rests on the absent SBTarEntities/SBTarUtils units. Only the members
// Core/ArchiveWriter2.cs, Core/ArchiveReader2.cs and Core/SecureBlackbox.2.cs name: settings are held, opening, adding,
// writing and extracting raise EElArcError "not supported".
using System;
using System.IO;
using SBArcBase;

namespace SBArcTar
{
	public class TElTarArchiveDirectoryEntry : TElArchiveDirectoryEntry
	{
		protected internal string FFileName = "";
		protected internal ulong FFileSize, FCompressedSize;
		protected internal DateTime FCreated, FModified, FAccessed;

		public TElTarArchiveDirectoryEntry(TElBaseArchive Owner) : base(Owner) { }

		protected internal override ulong GetCompressedSize() { return FCompressedSize; }
		protected internal override DateTime GetFileDateCreated() { return FCreated; }
		protected internal override DateTime GetFileDateModified() { return FModified; }
		protected internal override DateTime GetFileDateAccessed() { return FAccessed; }
		protected internal override string GetFileName() { return FFileName; }
		protected internal override ulong GetFileSize() { return FFileSize; }
		protected internal override void SetCompressedSize(ulong Value) { FCompressedSize = Value; }
		protected internal override void SetFileDateCreated(DateTime Value) { FCreated = Value; }
		protected internal override void SetFileDateModified(DateTime Value) { FModified = Value; }
		protected internal override void SetFileDateAccessed(DateTime Value) { FAccessed = Value; }
		protected internal override void SetFileName(string Value) { FFileName = Value ?? ""; }
		protected internal override void SetFileSize(ulong Value) { FFileSize = Value; }

		public TElTarArchiveDirectoryEntry this[int Index] { get { return InternalGetEntries(Index) as TElTarArchiveDirectoryEntry; } }
		public string Path { get { return FFileName; } }
		public string ExtractionPath { get; set; } = "";
		public Stream ExtractionStream { get; set; }
		public Stream InputStream { get; set; }
		/// <summary>No entries are ever loaded, so none is found.</summary>
		public TElTarArchiveDirectoryEntry EntryWithPath(string Path) { return null; }
	}

	public class TElTarReader : TElBaseArchive
	{
		protected internal static void Unsupported() { throw new EElArcError(124932, "TAR archives are not supported"); }

		public TElTarReader(SBBaseClasses.TSBComponentBase AOwner) : base(AOwner) { FDirectory = new TElTarArchiveDirectoryEntry(this); }
		public override void Open(string FileName, bool ReadOnly) { Unsupported(); }
		public override void Open(Stream Stream) { Unsupported(); }
		public override void Close() { FOpened = false; }
		public TElTarArchiveDirectoryEntry Directory { get { return FDirectory as TElTarArchiveDirectoryEntry; } }
		public TSBTarCompressMethod CompressionMethod { get; set; }
		public string FilenamesCharset { get; set; } = "";
		public void Extract(TElTarArchiveDirectoryEntry Entry, string OutputPath) { Unsupported(); }
		public event TSBTarExtractionStartEvent OnExtractionStart;
		public event TSBTarExtractionFinishedEvent OnExtractionFinished;
		public new event TSBTarProgressEvent OnProgress;
		public event TSBTarUserActionNeededEvent OnUserActionNeeded;
	}

	public class TElTarWriter : TElTarReader
	{
		public TElTarWriter(SBBaseClasses.TSBComponentBase AOwner) : base(AOwner) { }
		public uint CompressionLevel { get; set; }
		public bool UsePax { get; set; }
		public bool UseUStar { get; set; }
		public bool ForceUStar { get; set; }
		public bool NewArchive { get { return false; } }
		public void CreateArchive() { Unsupported(); }
		public TElTarArchiveDirectoryEntry MakeDir(string Path) { Unsupported(); return null; }
		public TElTarArchiveDirectoryEntry Add(TElTarArchiveDirectoryEntry Dir, Stream Stream, string Name, long Size, object Attributes) { Unsupported(); return null; }
		public TElTarArchiveDirectoryEntry Add(TElTarArchiveDirectoryEntry Dir, byte[] Buffer, int StartIndex, int Count, string Name, long Size, object Attributes) { Unsupported(); return null; }
		public TElTarArchiveDirectoryEntry Add(TElTarArchiveDirectoryEntry Dir, string FileName, long Size, object Attributes) { Unsupported(); return null; }
		public void Remove(string Path) { Unsupported(); }
		public void Compress() { Unsupported(); }
		public void Compress(string FileName) { Unsupported(); }
		public void Compress(Stream Output) { Unsupported(); }
		public event TSBTarCompressionStartEvent OnCompressionStart;
		public event TSBTarCompressionFinishedEvent OnCompressionFinished;
	}
}
