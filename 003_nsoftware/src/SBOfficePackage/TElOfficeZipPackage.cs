using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using SBOfficeCommon;
using SBOfficeXMLCore;

namespace SBOfficePackage
{
	/// <summary>An error of the package layer (absent from the first commit; named by TElOfficePackage).</summary>
	public class EElOfficePackageError : EElOfficeError
	{
		public EElOfficePackageError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
		public EElOfficePackageError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) { }
		public EElOfficePackageError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
	}

	/// <summary>
	/// A part of an OPC package (absent from the first commit), written from its callers (TElOfficePackage, the Open XML
	/// document/package and the signature handlers): its URI, storage path and content type, its relationships (read
	/// from the package on first use, written back by the package's Flush) and its data stream from the package.
	/// </summary>
	public class TElOfficePackagePart : SBBaseClasses.TSBDisposableBase
	{
		protected internal TElOfficePackage FPackage;
		protected internal string FPath;
		protected internal string FURI;
		protected internal string FContentType;
		protected internal long FSize;
		protected internal TElOfficeOpenXMLRelationships FRelationships;
		protected internal Stream FStream;

		public TElOfficePackagePart(TElOfficePackage Package, string Path, string URI, string ContentType, long Size) : base()
		{
			FPackage = Package;
			FPath = Path;
			FURI = URI;
			FContentType = ContentType;
			FSize = Size;
		}

		public string URI { get { return FURI; } }

		public string ContentType { get { return FContentType; } }

		public TElOfficeOpenXMLRelationships Relationships
		{
			get
			{
				if (FRelationships == null)
				{
					FRelationships = new TElOfficeOpenXMLRelationships();
					FPackage.ReadRelationships(FPath, FRelationships);
				}
				return FRelationships;
			}
		}

		public Stream GetStream()
		{
			return GetStream(true);
		}

		public Stream GetStream(bool ReadOnly)
		{
			// A writable request reaches the package even for a stream already handed out, so the package knows the
			// part changes.
			if (FStream == null || !ReadOnly)
				FStream = FPackage.GetStream(FPath, ReadOnly);
			return FStream;
		}

		public void CloseStream()
		{
			if (FStream != null)
				FPackage.CloseStream(FStream);
			FStream = null;
		}

		public override void Destroy()
		{
			CloseStream();
			FRelationships = null;
			base.Destroy();
		}
	}

	/// <summary>
	/// The zip form of an OPC package (absent from the first commit), written from its callers (the Open XML
	/// document/package, the signer engine's CompressionLevel setting) over System.IO.Compression: Open reads the
	/// entries into memory streams and extracts the package info; parts are stored at their URI without the leading
	/// "/", relationships under "_rels/NAME.rels"; Flush writes the relationships, content types and core properties
	/// back, then (unless read-only) the whole zip over the original stream, [Content_Types].xml first.
	/// </summary>
	public class TElOfficeZipPackage : TElOfficePackage
	{
		protected internal Stream FStream;
		protected internal bool FOwnStream;
		protected internal bool FModified;
		protected internal int FCompressionLevel = 6;
		protected internal List<string> FNames = new List<string>();
		protected internal Dictionary<string, MemoryStream> FEntries = new Dictionary<string, MemoryStream>(StringComparer.OrdinalIgnoreCase);

		public int CompressionLevel { get { return FCompressionLevel; } set { FCompressionLevel = value; } }

		public void Open(Stream Stream, bool OwnStream, bool ReadOnly)
		{
			FStream = Stream;
			FOwnStream = OwnStream;
			FNames.Clear();
			FEntries.Clear();
			try
			{
				Stream.Position = 0;
				using (ZipArchive Zip = new ZipArchive(Stream, ZipArchiveMode.Read, true))
					foreach (ZipArchiveEntry Entry in Zip.Entries)
					{
						if (Entry.FullName.EndsWith("/"))
							continue;
						MemoryStream Data = new MemoryStream();
						using (Stream S = Entry.Open())
							S.CopyTo(Data);
						FNames.Add(Entry.FullName);
						FEntries[Entry.FullName] = Data;
					}
			}
			catch (InvalidDataException E)
			{
				throw new EElOfficePackageError(733700, "Failed to open the package (" + E.Message + ")");
			}
			FIsReadOnly = ReadOnly;
			FModified = false;
			FOpened = true;
			ExtractPackageInfo();
		}

		/// <summary>Each zip entry but the content types and the relationship parts is a part; its content type comes
		/// from [Content_Types].xml.</summary>
		protected internal override void ReadParts()
		{
			foreach (string Name in FNames)
			{
				if (Name == "[Content_Types].xml" || Name.EndsWith(".rels", StringComparison.OrdinalIgnoreCase) && (Name.StartsWith("_rels/") || Name.Contains("/_rels/")))
					continue;
				string URI = ConvertPartURIToIRIName(Name);
				FParts.Add(new TElOfficePackagePart(this, Name, URI, GetContentType(URI), FEntries[Name].Length));
			}
		}

		static string ConvertPartURIToIRIName(string Name)
		{
			return SBOfficeXMLCore.__Global.NormalizePartURI(Uri.UnescapeDataString(Name));
		}

		protected internal override string GetPathFromURI(string URI)
		{
			return SBOfficeXMLCore.__Global.NormalizePartURI(URI).Substring(1);
		}

		protected internal override string GetRelationshipsPath(string PartPath)
		{
			return GetPathFromURI(SBOfficeXMLCore.__Global.GetRelationshipURI(PartPath == "" || PartPath == "/" ? "/" : "/" + PartPath));
		}

		protected internal override Stream CreateStream(string Path, long ExpectedStreamSize)
		{
			if (FIsReadOnly)
				throw new EElOfficePackageError(733698, "Failed to create part (package is read-only)");
			MemoryStream Data = new MemoryStream();
			if (!FEntries.ContainsKey(Path))
				FNames.Add(Path);
			FEntries[Path] = Data;
			FModified = true;
			return Data;
		}

		protected internal override Stream GetStream(string Path, bool ReadOnly)
		{
			MemoryStream Data;
			if (!FEntries.TryGetValue(Path, out Data))
				return null;
			if (!ReadOnly)
				FModified = true;
			Data.Position = 0;
			return Data;
		}

		protected internal override void DeleteStream(string Path)
		{
			if (FEntries.Remove(Path))
			{
				FNames.RemoveAll(n => string.Equals(n, Path, StringComparison.OrdinalIgnoreCase));
				FModified = true;
			}
		}

		protected internal override void CloseStream(Stream Stream)
		{
			if (Stream != null)
				Stream.Position = 0;
		}

		protected internal override void CloseStream(string Path)
		{
			MemoryStream Data;
			if (FEntries.TryGetValue(Path, out Data))
				Data.Position = 0;
		}

		public override void Flush()
		{
			if (!FOpened || FIsReadOnly)
				return;
			FlushParts();
			if (!FModified || FStream == null || !FStream.CanWrite)
				return;
			FStream.Position = 0;
			FStream.SetLength(0);
			WriteZip(FStream);
			FModified = false;
		}

		protected internal virtual void FlushParts()
		{
			FlushCoreProperties();
			FlushRelationships();
			FlushPackageRelationships();
			FlushContentTypes();
		}

		void WriteZip(Stream Output)
		{
			System.IO.Compression.CompressionLevel Level = FCompressionLevel == 0 ? System.IO.Compression.CompressionLevel.NoCompression : FCompressionLevel < 6 ? System.IO.Compression.CompressionLevel.Fastest : System.IO.Compression.CompressionLevel.Optimal;
			List<string> Names = new List<string>(FNames);
			if (Names.Remove("[Content_Types].xml"))
				Names.Insert(0, "[Content_Types].xml");
			// An OpenDocument package's mimetype entry comes first, without compression (ODF 1.2 part 3, 3.3; Mono still deflates it).
			if (Names.Remove("mimetype"))
				Names.Insert(0, "mimetype");
			using (ZipArchive Zip = new ZipArchive(Output, ZipArchiveMode.Create, true))
				foreach (string Name in Names)
				{
					MemoryStream Data = FEntries[Name];
					using (Stream S = Zip.CreateEntry(Name, Name == "mimetype" ? System.IO.Compression.CompressionLevel.NoCompression : Level).Open())
						S.Write(Data.GetBuffer(), 0, (int)Data.Length);
				}
		}

		/// <summary>The package as a zip (the pending changes written into it).</summary>
		public override Stream GetZipPackageStream()
		{
			if (!FIsReadOnly)
				FlushParts();
			MemoryStream Result = new MemoryStream();
			WriteZip(Result);
			Result.Position = 0;
			return Result;
		}

		public override void CloseZipPackageStream()
		{
		}

		public override void Close()
		{
			base.Close();
			FEntries.Clear();
			FNames.Clear();
			if (FOwnStream && FStream != null)
				FStream.Dispose();
			FStream = null;
		}
	}
}
