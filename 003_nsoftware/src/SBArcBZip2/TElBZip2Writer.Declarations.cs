// Minimal declarations written for the archive engines (issue 21): the BZip2 writer and reader are absent from the first commit
// (the first-commit processing units SBArcBZip2.cs/SBArcBZip2.pas.cs rest on the absent bzip2 context of SBBzip2). Only the
// members Core/ArchiveWriter2.cs, Core/ArchiveReader2.cs and Core/SecureBlackbox.2.cs name (the writer is passed where a
// reader is taken, so it derives from it): settings are held, opening, adding, writing and extracting raise EElArcError
// "not supported".
using System;
using System.IO;
using SBArcBase;

namespace SBArcBZip2
{
	public class TElBZip2Reader : TElBaseArchive
	{
		protected internal static void Unsupported() { throw new EElArcError(124932, "BZip2 archives are not supported"); }

		public TElBZip2Reader(SBBaseClasses.TSBComponentBase AOwner) : base(AOwner) { }
		public override void Open(string FileName, bool ReadOnly) { Unsupported(); }
		public override void Open(Stream Stream) { Unsupported(); }
		public override void Close() { FOpened = false; }
		/// <summary>Nothing is ever opened, so nothing is compressed.</summary>
		public long CompressedSize { get { return 0; } }
		public void Extract(Stream Output) { Unsupported(); }
		public void Extract(string OutputPath) { Unsupported(); }
		public new event TSBBzip2ProgressEvent OnProgress;
		public event TSBBzip2UserActionNeededEvent OnUserActionNeeded;
	}

	public class TElBZip2Writer : TElBZip2Reader
	{
		public TElBZip2Writer(SBBaseClasses.TSBComponentBase AOwner) : base(AOwner) { }
		public uint CompressionLevel { get; set; }
		public bool NewArchive { get { return false; } }
		public void CreateArchive() { Unsupported(); }
		public void Add(Stream Stream) { Unsupported(); }
		public void Add(string FileName) { Unsupported(); }
		public void Compress() { Unsupported(); }
		public void Compress(string FileName) { Unsupported(); }
		public void Compress(Stream Output) { Unsupported(); }
	}
}
