// The BZip2 writer and reader (absent from the first commit), written from the archive engines' calls (Core/ArchiveWriter2.cs,
// Core/ArchiveReader2.cs, Core/SecureBlackbox.2.cs) and SBArcTar's .tar.bz2, over BouncyCastle's bzip2 streams
// (Org.BouncyCastle.Utilities.Bzip2; the first-commit processing units SBArcBZip2.cs/SBArcBZip2.pas.cs rest on SBBzip2's
// context over the absent SBBzlib engine and stay out). The writer is passed where a reader is taken, so it derives from it.
using System;
using System.IO;
using Org.BouncyCastle.Utilities.Bzip2;
using SBArcBase;

namespace SBArcBZip2
{
	public class TElBZip2Reader : TElBaseArchive
	{
		protected internal byte[] FData;
		protected internal long FCompressedSize;
		protected internal TSBBzip2UserActionNeededEvent FOnUserActionNeeded;

		public TElBZip2Reader(SBBaseClasses.TSBComponentBase AOwner) : base(AOwner) { }

		/// <summary>The data of the bzip2 stream in Input (read to its end).</summary>
		protected internal static byte[] Decompress(Stream Input)
		{
			MemoryStream Output = new MemoryStream();
			using (CBZip2InputStream Z = new CBZip2InputStream(new MemoryStream(SBStreams.__Global.StreamReadAllFromCurrentPosition(Input))))
				Z.CopyTo(Output);
			return Output.ToArray();
		}

		protected internal static void Compress(byte[] Data, Stream Output)
		{
			MemoryStream Z = new MemoryStream();
			using (CBZip2OutputStream S = new CBZip2OutputStream(Z))
				S.Write(Data, 0, Data.Length);
			byte[] B = Z.ToArray();
			Output.Write(B, 0, B.Length);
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
			byte[] B = SBStreams.__Global.StreamReadAllFromCurrentPosition(FWorkStream);
			FCompressedSize = B.Length;
			FData = Decompress(new MemoryStream(B));
			FOpened = true;
		}

		public override void Close()
		{
			if (FOwnStream && FWorkStream != null)
				FWorkStream.Dispose();
			FWorkStream = null;
			FData = null;
			FOpened = false;
		}

		public long CompressedSize { get { return FCompressedSize; } }

		public void Extract(Stream Output)
		{
			Output.Write(FData, 0, FData.Length);
		}

		/// <summary>To the file OutputPath; an existing file is overwritten only when OnUserActionNeeded answers 4097, skipped on 4100.</summary>
		public void Extract(string OutputPath)
		{
			if (File.Exists(OutputPath))
			{
				int Action = 4098;
				if (FOnUserActionNeeded != null)
					FOnUserActionNeeded(this, 4100, "File already exists", OutputPath, ref Action);
				if (Action == 4100)
					return;
				if (Action != 4097)
					throw new EElArcError("File already exists");
			}
			if (SBStrUtils.__Global.PathCutLastComponent(OutputPath).Length > 0)
				System.IO.Directory.CreateDirectory(SBStrUtils.__Global.PathCutLastComponent(OutputPath));
			File.WriteAllBytes(OutputPath, FData);
		}

		public new event TSBBzip2ProgressEvent OnProgress;
		public event TSBBzip2UserActionNeededEvent OnUserActionNeeded { add { FOnUserActionNeeded += value; } remove { FOnUserActionNeeded -= value; } }
	}

	public class TElBZip2Writer : TElBZip2Reader
	{
		protected internal bool FNewArchive;

		public TElBZip2Writer(SBBaseClasses.TSBComponentBase AOwner) : base(AOwner) { }
		/// <summary>Held: BouncyCastle's stream always uses 900k blocks.</summary>
		public uint CompressionLevel { get; set; }
		public bool NewArchive { get { return FNewArchive; } }

		public void CreateArchive()
		{
			Close();
			FNewArchive = true;
			FOpened = true;
		}

		public void Add(Stream Stream) { FData = SBStreams.__Global.StreamReadAllFromCurrentPosition(Stream); }

		public void Add(string FileName) { FData = File.ReadAllBytes(FileName); }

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
			Compress(FData, Output);
		}
	}
}
