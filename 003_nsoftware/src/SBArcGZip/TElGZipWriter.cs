// The GZip writer, reader and file attributes (absent from the first commit), written from the archive engines' calls
// (Core/ArchiveWriter2.cs, Core/ArchiveReader2.cs, Core/SecureBlackbox.2.cs) and SBArcTar's .tar.gz: one member of the gzip
// format (RFC 1952): the header with the file name and time, the raw deflate data (System.IO.Compression), the CRC-32
// (SBCRC) and the size. Reading checks both and refuses a mismatch.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using SBArcBase;

namespace SBArcGZip
{
	public class TElGZipFileAttributes : SBBaseClasses.TSBDisposableBase
	{
		public string FileName { get; set; } = "";
		public DateTime ModifyTime { get; set; } = DateTime.UtcNow;
		public long FileSize { get; set; }
	}

	public class TElGZipReader : TElBaseArchive
	{
		protected internal TElGZipFileAttributes FAttributes;
		protected internal byte[] FData;
		protected internal TSBGZipUserActionNeededEvent FOnUserActionNeeded;

		public TElGZipReader(SBBaseClasses.TSBComponentBase AOwner) : base(AOwner) { }

		static Encoding NameEncoding(string Charset)
		{
			return string.IsNullOrEmpty(Charset) ? Encoding.GetEncoding(28591) : Encoding.GetEncoding(Charset);
		}

		/// <summary>The data of the gzip member in Input (read to its end); its header's name, time and the size go to Attributes.</summary>
		protected internal static byte[] Inflate(Stream Input, TElGZipFileAttributes Attributes, string Charset)
		{
			byte[] B = SBStreams.__Global.StreamReadAllFromCurrentPosition(Input);
			if (B.Length < 18 || B[0] != 0x1f || B[1] != 0x8b || B[2] != 8)
				throw new EElArcError("Invalid GZip header");
			int Flags = B[3], P = 10;
			if ((Flags & 4) != 0)
				P += 2 + (B[P] | B[P + 1] << 8);
			if ((Flags & 8) != 0)
			{
				int Z = Array.IndexOf(B, (byte)0, P);
				Attributes.FileName = NameEncoding(Charset).GetString(B, P, Z - P);
				P = Z + 1;
			}
			if ((Flags & 16) != 0)
				P = Array.IndexOf(B, (byte)0, P) + 1;
			if ((Flags & 2) != 0)
				P += 2;
			Attributes.ModifyTime = SBDateUtils.__Global.UnixTimeToDateTime(BitConverter.ToUInt32(B, 4));
			MemoryStream Output = new MemoryStream();
			using (DeflateStream Z = new DeflateStream(new MemoryStream(B, P, B.Length - P - 8), CompressionMode.Decompress))
				Z.CopyTo(Output);
			byte[] Data = Output.ToArray();
			if (SBCRC.__Global.CRC32(Data, 0, Data.Length, 0) != BitConverter.ToUInt32(B, B.Length - 8)
				|| (uint)Data.Length != BitConverter.ToUInt32(B, B.Length - 4))
				throw new EElArcError("CRC mismatch");
			Attributes.FileSize = Data.Length;
			return Data;
		}

		/// <summary>Writes Data as one gzip member (level 0 stored, 1-5 fastest, else optimal deflate).</summary>
		protected internal static void Deflate(byte[] Data, Stream Output, string FileName, DateTime ModifyTime, uint Level, string Charset)
		{
			byte[] Name = NameEncoding(Charset).GetBytes(FileName ?? "");
			MemoryStream H = new MemoryStream();
			H.Write(new byte[] { 0x1f, 0x8b, 8, (byte)(Name.Length > 0 ? 8 : 0) }, 0, 4);
			H.Write(BitConverter.GetBytes((uint)Math.Max(0, SBDateUtils.__Global.DateTimeToUnixTime(ModifyTime))), 0, 4);
			H.Write(new byte[] { 0, 255 }, 0, 2);
			if (Name.Length > 0)
			{
				H.Write(Name, 0, Name.Length);
				H.WriteByte(0);
			}
			using (DeflateStream Z = new DeflateStream(H, Level == 0 ? CompressionLevel.NoCompression : Level < 6 ? CompressionLevel.Fastest : CompressionLevel.Optimal, true))
				Z.Write(Data, 0, Data.Length);
			H.Write(BitConverter.GetBytes(SBCRC.__Global.CRC32(Data, 0, Data.Length, 0)), 0, 4);
			H.Write(BitConverter.GetBytes((uint)Data.Length), 0, 4);
			H.WriteTo(Output);
		}

		public override void Open(string FileName, bool ReadOnly)
		{
			SBUtils.__Global.CheckLicenseKey();
			FWorkStream = new FileStream(FileName, FileMode.Open, FileAccess.Read, FileShare.Read);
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

		protected internal void InternalOpen()
		{
			FAttributes = new TElGZipFileAttributes();
			FData = Inflate(FWorkStream, FAttributes, FilenamesCharset);
			FOpened = true;
		}

		public override void Close()
		{
			if (FOwnStream && FWorkStream != null)
				FWorkStream.Dispose();
			FWorkStream = null;
			FData = null;
			FAttributes = null;
			FOpened = false;
		}

		public string FilenamesCharset { get; set; } = "";
		public TElGZipFileAttributes Attributes { get { return FAttributes; } }

		public void Extract(Stream Output)
		{
			Output.Write(FData, 0, FData.Length);
		}

		/// <summary>To OutputPath/FileName (the stored name when FileName is empty); an existing file is overwritten only when OnUserActionNeeded answers 4097, skipped on 4100.</summary>
		public void Extract(string OutputPath, string FileName)
		{
			string Path = SBStrUtils.__Global.PathConcatenate(OutputPath, string.IsNullOrEmpty(FileName) ? FAttributes.FileName : FileName);
			if (File.Exists(Path))
			{
				int Action = 4098;
				if (FOnUserActionNeeded != null)
					FOnUserActionNeeded(this, 4100, "File already exists", Path, ref Action);
				if (Action == 4100)
					return;
				if (Action != 4097)
					throw new EElArcError("File already exists");
			}
			if (!string.IsNullOrEmpty(OutputPath))
				System.IO.Directory.CreateDirectory(OutputPath);
			File.WriteAllBytes(Path, FData);
		}

		public new event TSBGZipProgressEvent OnProgress;
		public event TSBGZipUserActionNeededEvent OnUserActionNeeded { add { FOnUserActionNeeded += value; } remove { FOnUserActionNeeded -= value; } }
	}

	public class TElGZipWriter : TElGZipReader
	{
		protected internal bool FNewArchive;

		public TElGZipWriter(SBBaseClasses.TSBComponentBase AOwner) : base(AOwner) { }
		public uint CompressionLevel { get; set; } = 6;
		public bool NewArchive { get { return FNewArchive; } }

		public void CreateArchive()
		{
			Close();
			FNewArchive = true;
			FOpened = true;
		}

		/// <summary>The file's data: the rest of Stream.</summary>
		public void Add(Stream Stream, string FileName)
		{
			FData = SBStreams.__Global.StreamReadAllFromCurrentPosition(Stream);
			FAttributes = new TElGZipFileAttributes() { FileName = FileName, FileSize = FData.Length };
		}

		public void Add(string FileName)
		{
			FData = File.ReadAllBytes(FileName);
			FAttributes = new TElGZipFileAttributes() { FileName = SBStrUtils.__Global.PathLastComponent(FileName), FileSize = FData.Length, ModifyTime = File.GetLastWriteTimeUtc(FileName) };
		}

		/// <summary>Over the opened archive.</summary>
		public void Compress()
		{
			if (FWorkStream == null)
				throw new EElArcError("No output stream");
			FWorkStream.SetLength(0);
			Compress(FWorkStream);
		}

		public void Compress(string FileName)
		{
			using (FileStream Output = new FileStream(FileName, FileMode.Create, FileAccess.Write))
				Compress(Output);
		}

		public void Compress(Stream Output)
		{
			Deflate(FData, Output, FAttributes.FileName, FAttributes.ModifyTime, CompressionLevel, FilenamesCharset);
		}
	}
}
