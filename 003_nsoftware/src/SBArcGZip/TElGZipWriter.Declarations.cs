// Minimal declarations written for the archive engines (issue 21): the GZip writer, reader and file attributes are absent from
// the first commit. Only the members Core/ArchiveWriter2.cs, Core/ArchiveReader2.cs and Core/SecureBlackbox.2.cs name:
// settings are held, opening, adding, writing and extracting raise EElArcError "not supported".
using System;
using System.IO;
using SBArcBase;

namespace SBArcGZip
{
	public class TElGZipFileAttributes : SBBaseClasses.TSBDisposableBase
	{
		public string FileName { get; set; } = "";
		public DateTime ModifyTime { get; set; }
		public long FileSize { get; set; }
	}

	public class TElGZipReader : TElBaseArchive
	{
		protected internal static void Unsupported() { throw new EElArcError(124932, "GZip archives are not supported"); }

		public TElGZipReader(SBBaseClasses.TSBComponentBase AOwner) : base(AOwner) { }
		public override void Open(string FileName, bool ReadOnly) { Unsupported(); }
		public override void Open(Stream Stream) { Unsupported(); }
		public override void Close() { FOpened = false; }
		public string FilenamesCharset { get; set; } = "";
		/// <summary>The file's attributes: none, as nothing is ever opened.</summary>
		public TElGZipFileAttributes Attributes { get { return null; } }
		public void Extract(Stream Output) { Unsupported(); }
		public void Extract(string OutputPath, string FileName) { Unsupported(); }
		public new event TSBGZipProgressEvent OnProgress;
		public event TSBGZipUserActionNeededEvent OnUserActionNeeded;
	}

	public class TElGZipWriter : TElGZipReader
	{
		public TElGZipWriter(SBBaseClasses.TSBComponentBase AOwner) : base(AOwner) { }
		public uint CompressionLevel { get; set; }
		public bool NewArchive { get { return false; } }
		public void CreateArchive() { Unsupported(); }
		public void Add(Stream Stream, string FileName) { Unsupported(); }
		public void Add(string FileName) { Unsupported(); }
		public void Compress() { Unsupported(); }
		public void Compress(string FileName) { Unsupported(); }
		public void Compress(Stream Output) { Unsupported(); }
	}
}
