/*
 * Reads zip, self-extracting zip, tar (plain, gzip or bzip2 compressed), gzip and bzip2 archives
 * from a file, stream or byte array, and extracts their entries to disk, to a caller's stream or
 * to an in-memory buffer. An Open method builds a format-specific reader through
 * CreateArchiveObject, opens it and fills FEntries with one record per archive entry. Extract and
 * ExtractAll then drive that reader. For each entry, its start callback finds the entry's record
 * in FEntries, works out the output path and lets the event dispatcher skip or redirect it; its
 * finish callback collects buffered output and signature results. Gzip and bzip2 archives hold a
 * single entry, which ExtractGZip and ExtractBZip2 extract directly instead of through callbacks.
 * Only one archive can be open at a time: the Open methods raise an error while FArchive is set,
 * and CloseArchive clears it.
 */
#pragma warning disable 108

using System;

namespace sbx240M
{
	[IPToolbox("ArchiveReader", 8707, "")]
	public class ArchiveReader : ComponentBase
	{
		/// <summary>
		/// Archive type codes accepted as AType by CreateArchiveObject and the Open methods, and
		/// returned by ArchiveType; atUnknown is held only while a reader is being built.
		/// </summary>
		private const int atUnknown = 0;
		private const int atZip = 1;
		private const int atGZip = 2;
		private const int atBZip2 = 3;
		private const int atTar = 4;
		private const int atTarGZip = 5;
		private const int atTarBZip2 = 6;
		private const int atZipSFX = 7;

		/// <summary>
		/// Output target codes: dsFile writes to a path, dsStream writes to FOutputStream, and
		/// dsBuffer writes to a fresh memory stream whose contents end up in FOutputBytes.
		/// FDataSource holds the current code, and event handlers may change it for each entry.
		/// </summary>
		private const int dsFile = 0;
		private const int dsStream = 1;
		private const int dsBuffer = 2;

		/// <summary>
		/// Operation code given to every entry at open time; an entry whose Operation differs
		/// starts with Skip set when BeforeExtractFile fires.
		/// </summary>
		private const int foExtract = 4;

		/// <summary>
		/// Values of FSigningResult after a zip entry's signature is checked: valid or invalid as
		/// reported by the reader, unknown when no check ran, and failure when the check threw.
		/// </summary>
		private const int srValid = 0;
		private const int srUnknown = 1;
		private const int srInvalid = 2;
		private const int srFailure = 4;

		/// <summary>
		/// Null when the dispatcher given to the constructor is not an EventDispatcher; every
		/// handler then skips its event, and extraction uses the stored settings.
		/// </summary>
		protected  EventDispatcher  FEvents;
		/// <summary>
		/// The open format-specific reader, or null when nothing is open; the Open methods use it
		/// as the already-open flag.
		/// </summary>
		protected  SBArcBase.TElBaseArchive  FArchive;
		protected  int  FArchiveType;
		/// <summary>
		/// Stream built from the bytes passed to OpenArchiveBytes; it backs the reader until
		/// CloseArchive frees it.
		/// </summary>
		protected  System.IO.Stream  FInputStream;
		/// <summary>
		/// Per-entry buffer that the start callbacks create when output goes to dsBuffer and that
		/// the finish callbacks drain into FOutputBytes.
		/// </summary>
		protected  System.IO.Stream  FMemoryStream;
		protected  int  FDataSource;
		/// <summary>
		/// One record per archive entry, filled at open time. The start callbacks look entries up
		/// here by path, and an archive entry missing from this list is not extracted.
		/// </summary>
		protected  TArchivedFileEntryList  FEntries;
		protected  System.IO.Stream  FOutputStream;
		protected  byte[] FOutputBytes;
		protected  string  FTempPath;
		protected  bool  FOverwriteFiles;
		/// <summary>
		/// FDestPath, FBaseEntryPath and FPreservePaths are set by Extract and ExtractAll, and the
		/// start callbacks read them while the reader extracts.
		/// </summary>
		protected  string  FDestPath;
		/// <summary>
		/// Path of the directory entry passed to Extract, or empty; when paths are not preserved it
		/// decides how much of each entry path is dropped.
		/// </summary>
		protected  string  FBaseEntryPath;
		protected  bool  FPreservePaths;
		protected  string  FPassword;
		/// <summary>
		/// The Own lists are allocated once and never replaced; FDecryptionCertificates and
		/// FCertificates point either to them or to null.
		/// </summary>
		protected  CertificateList  FOwnDecryptionCertificates;
		protected  CertificateList  FDecryptionCertificates;
		protected  CertificateList  FOwnCertificates;
		protected  CertificateList  FCertificates;
		/// <summary>
		/// Certificate and algorithm from the last signature that RaiseOnZipEnd checked.
		/// </summary>
		protected  Certificate  FSigningCertificate;
		protected  string  FSigningAlgorithm;
		protected  int  FSigningResult;
		protected  string  FFilenamesCharset;
		
		
		/// <summary>
		/// Returns the component to its default state: it closes any open archive, empties the
		/// owned certificate lists and frees the signing certificate. The constructor and Reset
		/// both call it, so the lists must already exist. The defaults are the zip format and file
		/// output.
		/// </summary>
		private void Objects_Init()
		{
			ArchiveReader t = this as ArchiveReader;
			
			if (FArchive != null) t.CloseArchive();
			FOwnDecryptionCertificates.Clear();
			FOwnCertificates.Clear();
			object CertRef = FSigningCertificate;
			Helpers.FreeAndNil(ref CertRef);
			FSigningCertificate = (Certificate)CertRef;
			FOutputStream = null;
			FArchiveType = atZip;
			FDataSource = dsFile;
			FSigningResult = srUnknown;
			FPassword = "";
			FSigningAlgorithm = "";
			FTempPath = "";
			FOutputBytes = SBUtils.__Global.EmptyArray();
			FOverwriteFiles = false;
			FFilenamesCharset = "";
		}
		
		
		/// <summary>
		/// Builds the reader for AType, copies the stored password and filename charset into it,
		/// hooks its callbacks to this class's handlers, and then empties FEntries. FArchiveType is
		/// set to atUnknown first and to AType only after the switch, so if the switch exits
		/// through an exception, the field does not name a format that has no reader.
		/// </summary>
		protected  void   CreateArchiveObject(int  AType)
		{
			FArchiveType = atUnknown;

			switch (AType)
			{
				
				// The password is copied now; a later password reaches the reader only through
				// RaiseOnZipPassword, which hands over FPassword after its event fires. Only this
				// case turns RestoreAttributes off; SetConfigValue can turn it back on while the
				// archive is open.
				case atZip:
					FArchive = new SBArcZip.TElZipReader((SBBaseClasses.TSBComponentBase)null);
					(FArchive as SBArcZip.TElZipReader).Password = FPassword;
					(FArchive as SBArcZip.TElZipReader).OnExtractionStart += RaiseOnZipStart;
					(FArchive as SBArcZip.TElZipReader).OnExtractionFinished += RaiseOnZipEnd;
					(FArchive as SBArcZip.TElZipReader).OnProgress += RaiseOnZipProgress;
					(FArchive as SBArcZip.TElZipReader).OnPasswordNeeded += RaiseOnZipPassword;
					(FArchive as SBArcZip.TElZipReader).OnPrivateKeyNeeded += RaiseOnZipDecryptionCert;
					(FArchive as SBArcZip.TElZipReader).OnUserActionNeeded += RaiseOnZipOverwrite;
					(FArchive as SBArcZip.TElZipReader).RestoreAttributes = false;
					// An empty or null charset leaves the reader's own default in place; the same
					// test guards each case below that sets a charset.
					if ((FFilenamesCharset == null ? 0 : FFilenamesCharset.Length) > 0) (FArchive as SBArcZip.TElZipReader).FilenamesCharset = FFilenamesCharset;
					break;
				
				
				// Same wiring as plain zip, plus self-extracting stub settings taken from a
				// resource.
				case atZipSFX:
					FArchive = new SBArcZip.TElZipReader((SBBaseClasses.TSBComponentBase)null);
					(FArchive as SBArcZip.TElZipReader).SFXEnabled = true;
					(FArchive as SBArcZip.TElZipReader).StubSource = SBArcZip.TSBZIPStubSource.ssResource;
					(FArchive as SBArcZip.TElZipReader).StubName = "CONSOLE";
					(FArchive as SBArcZip.TElZipReader).Password = FPassword;
					(FArchive as SBArcZip.TElZipReader).OnExtractionStart += RaiseOnZipStart;
					(FArchive as SBArcZip.TElZipReader).OnExtractionFinished += RaiseOnZipEnd;
					(FArchive as SBArcZip.TElZipReader).OnProgress += RaiseOnZipProgress;
					(FArchive as SBArcZip.TElZipReader).OnPasswordNeeded += RaiseOnZipPassword;
					(FArchive as SBArcZip.TElZipReader).OnPrivateKeyNeeded += RaiseOnZipDecryptionCert;
					(FArchive as SBArcZip.TElZipReader).OnUserActionNeeded += RaiseOnZipOverwrite;
					if ((FFilenamesCharset == null ? 0 : FFilenamesCharset.Length) > 0) (FArchive as SBArcZip.TElZipReader).FilenamesCharset = FFilenamesCharset;
					break;
					
				// The three tar cases differ only in CompressionMethod and share the same tar
				// handlers.
				case atTar:
					FArchive = new SBArcTar.TElTarReader((SBBaseClasses.TSBComponentBase)null);
					(FArchive as SBArcTar.TElTarReader).CompressionMethod = SBArcTar.TSBTarCompressMethod.cmNone;
					(FArchive as SBArcTar.TElTarReader).OnExtractionStart += RaiseOnTarStart;
					(FArchive as SBArcTar.TElTarReader).OnExtractionFinished += RaiseOnTarEnd;
					(FArchive as SBArcTar.TElTarReader).OnProgress += RaiseOnTarProgress;
					(FArchive as SBArcTar.TElTarReader).OnUserActionNeeded += RaiseOnTarOverwrite;
					if ((FFilenamesCharset == null ? 0 : FFilenamesCharset.Length) > 0) (FArchive as SBArcTar.TElTarReader).FilenamesCharset = FFilenamesCharset;
					break;
				
				case atTarGZip:
					FArchive = new SBArcTar.TElTarReader((SBBaseClasses.TSBComponentBase)null);
					(FArchive as SBArcTar.TElTarReader).CompressionMethod = SBArcTar.TSBTarCompressMethod.cmGZip;
					(FArchive as SBArcTar.TElTarReader).OnExtractionStart += RaiseOnTarStart;
					(FArchive as SBArcTar.TElTarReader).OnExtractionFinished += RaiseOnTarEnd;
					(FArchive as SBArcTar.TElTarReader).OnProgress += RaiseOnTarProgress;
					(FArchive as SBArcTar.TElTarReader).OnUserActionNeeded += RaiseOnTarOverwrite;
					if ((FFilenamesCharset == null ? 0 : FFilenamesCharset.Length) > 0) (FArchive as SBArcTar.TElTarReader).FilenamesCharset = FFilenamesCharset;
					break;
					
				case atTarBZip2:
					FArchive = new SBArcTar.TElTarReader((SBBaseClasses.TSBComponentBase)null);
					(FArchive as SBArcTar.TElTarReader).CompressionMethod = SBArcTar.TSBTarCompressMethod.cmBZip2;
					(FArchive as SBArcTar.TElTarReader).OnExtractionStart += RaiseOnTarStart;
					(FArchive as SBArcTar.TElTarReader).OnExtractionFinished += RaiseOnTarEnd;
					(FArchive as SBArcTar.TElTarReader).OnProgress += RaiseOnTarProgress;
					(FArchive as SBArcTar.TElTarReader).OnUserActionNeeded += RaiseOnTarOverwrite;
					if ((FFilenamesCharset == null ? 0 : FFilenamesCharset.Length) > 0) (FArchive as SBArcTar.TElTarReader).FilenamesCharset = FFilenamesCharset;
					break;
					
				// Gzip and bzip2 readers get only progress and overwrite handlers; ExtractGZip and
				// ExtractBZip2 extract their single entry and fire the before and after events
				// themselves.
				case atGZip:
					FArchive = new SBArcGZip.TElGZipReader((SBBaseClasses.TSBComponentBase)null);
					(FArchive as SBArcGZip.TElGZipReader).OnProgress += RaiseOnGZipProgress;
					(FArchive as SBArcGZip.TElGZipReader).OnUserActionNeeded += RaiseOnGZipOverwrite;
					if ((FFilenamesCharset == null ? 0 : FFilenamesCharset.Length) > 0) (FArchive as SBArcGZip.TElGZipReader).FilenamesCharset = FFilenamesCharset;
					break;
					
				// The bzip2 reader is given no filename charset.
				case atBZip2:
					FArchive = new SBArcBZip2.TElBZip2Reader((SBBaseClasses.TSBComponentBase)null);
					(FArchive as SBArcBZip2.TElBZip2Reader).OnProgress += RaiseOnBZip2Progress;
					(FArchive as SBArcBZip2.TElBZip2Reader).OnUserActionNeeded += RaiseOnBZip2Overwrite;
					break;
					
				// Unknown codes, including atUnknown, stop here.
				default:
					Helpers.RaiseError(40894467, "Unsupported archive type");
					break;
					
			}
			
			FArchiveType = AType;
			// OwnsObjects is switched on only for the Clear and switched back off in finally, so
			// the flag is false again even if Clear throws.
			FEntries.OwnsObjects = true;
			try
			{
				FEntries.Clear();
			}
			finally
			{
				FEntries.OwnsObjects = false;
			}
		}
		
		/// <summary>
		/// Walks a zip directory depth first, adding one record per entry with Operation set to
		/// foExtract and Selected set, and recursing into each subdirectory right after adding it.
		/// For a root holding a/ and c.txt, where a/ holds b.txt, the order is a/, a/b.txt, c.txt.
		/// </summary>
		protected  void   AddZipArchiveEntries(SBArcZip.TElZipArchiveDirectoryEntry  ADir)
		{
			ArchiveReader t = this as ArchiveReader;
			
			System.Int32 EntryInd;
			System.Int32 EntryStart;
			System.Int32 EntryEnd;
			
			EntryStart = 0;
			EntryEnd = ADir.EntriesCount - 1;
			for (EntryInd = EntryStart; EntryInd <= EntryEnd; EntryInd++)
			{
				TArchivedFileEntry NewEntry = new TArchivedFileEntry();
				try
				{
					NewEntry.AssignFromZip(ADir[EntryInd]);
					NewEntry.Operation = foExtract;
					NewEntry.Selected = true;
					FEntries.Add(NewEntry);
				}
				finally
				{
					// The local record is freed here right after Add, on success and failure
					// alike; FEntries is set up with CopyOnAdd in the constructor.
					object EntryRef = NewEntry;
					Helpers.FreeAndNil(ref EntryRef);
					NewEntry = (TArchivedFileEntry)(EntryRef);
				}
				
				// The recursion runs after the directory itself was added, so a parent always
				// precedes its children in FEntries.
				if (ADir[EntryInd].IsDirectory) t.AddZipArchiveEntries(ADir[EntryInd]);
			}
		}
		
		/// <summary>
		/// Tar counterpart of AddZipArchiveEntries, with the same depth-first order and the same
		/// add-then-free handling of each record.
		/// </summary>
		protected  void   AddTarArchiveEntries(SBArcTar.TElTarArchiveDirectoryEntry  ADir)
		{
			ArchiveReader t = this as ArchiveReader;
			
			System.Int32 EntryInd;
			System.Int32 EntryStart;
			System.Int32 EntryEnd;
			
			EntryStart = 0;
			EntryEnd = ADir.EntriesCount - 1;
			for (EntryInd = EntryStart; EntryInd <= EntryEnd; EntryInd++)
			{
				TArchivedFileEntry NewEntry = new TArchivedFileEntry();
				try
				{
					NewEntry.AssignFromTar(ADir[EntryInd]);
					NewEntry.Operation = foExtract;
					NewEntry.Selected = true;
					FEntries.Add(NewEntry);
				}
				finally
				{
					object EntryRef = NewEntry;
					Helpers.FreeAndNil(ref EntryRef);
					NewEntry = (TArchivedFileEntry)(EntryRef);
				}
				
				if (ADir[EntryInd].IsDirectory) t.AddTarArchiveEntries(ADir[EntryInd]);
			}
		}
		
		/// <summary>
		/// A gzip archive holds one entry, built from the reader's attributes; with no attributes,
		/// the archive is reported as invalid and FEntries stays empty.
		/// </summary>
		protected  void   AddGZipEntries(SBArcGZip.TElGZipReader  AReader)
		{
			
			if (AReader.Attributes != null)
			{
				TArchivedFileEntry NewEntry = new TArchivedFileEntry();
				try
				{
					NewEntry.AssignFromGZip(AReader.Attributes);
					NewEntry.Operation = foExtract;
					NewEntry.Selected = true;
					FEntries.Add(NewEntry);
				}
				finally
				{
					object EntryRef = NewEntry;
					Helpers.FreeAndNil(ref EntryRef);
					NewEntry = (TArchivedFileEntry)(EntryRef);
				}
				
			}
			else Helpers.RaiseError(40894477, "Invalid archive");
		}
		
		/// <summary>
		/// Adds the single bzip2 entry, named after the last path component of AFilename; the
		/// stream and byte openers pass an empty name.
		/// </summary>
		protected  void   AddBZip2Entries(SBArcBZip2.TElBZip2Reader  AReader, string  AFilename)
		{
			TArchivedFileEntry NewEntry = new TArchivedFileEntry();
			try
			{
				NewEntry.AssignFromBZip2(AReader, SBStrUtils.__Global.PathLastComponent(AFilename));
				NewEntry.Operation = foExtract;
				NewEntry.Selected = true;
				FEntries.Add(NewEntry);
			}
			finally
			{
				object EntryRef = NewEntry;
				Helpers.FreeAndNil(ref EntryRef);
				NewEntry = (TArchivedFileEntry)(EntryRef);
			}
		}
		
		/// <summary>
		/// Extracts the single gzip entry, firing BeforeExtractFile before it and AfterExtractFile
		/// after it. The output path is the entry's TargetPath when that is set, otherwise APath;
		/// the handler may then change the data source and the path, and choose to skip.
		/// </summary>
		protected  void   ExtractGZip(TArchivedFileEntry  AArchFile, string  APath)
		{
			string FilePath;
			
			if (SBStrUtils.__Global.StringIsEmpty(AArchFile.TargetPath())) FilePath = APath; else FilePath = AArchFile.TargetPath();
			bool DoExtract;
			if (FEvents != null)
			{
				bool[] Skip;
				// Skip starts true for an entry not marked for extraction, so the handler sees
				// that choice and can reverse it.
				if (AArchFile.Operation == foExtract) Skip = new bool[]{false}; else Skip = new bool[]{true};
				// One-element arrays carry values the handler may change; they are copied back
				// after the event.
				int[] DataSource = new int[]{AArchFile.DataSource};
				string[] ExtractionPath = new string[]{FilePath};
				FEvents.FireBeforeExtractFile(AArchFile.Path(), AArchFile.Size(), DataSource, ExtractionPath, Skip);
				// FDataSource is updated only when events exist; without them, the value left by
				// Objects_Init or by an earlier event decides the target.
				FDataSource = DataSource[0];
				FilePath = ExtractionPath[0];
				DoExtract = !(Skip[0]);
			}
			else DoExtract = true;
			
			if (DoExtract)
			{
				switch (FDataSource)
				{
					
					case dsStream:
						// Stream output needs a stream set through SetOutputStream first.
						if (FOutputStream == null) Helpers.RaiseError(1048578, "Neither output filename nor output stream have been provided");
						(FArchive as SBArcGZip.TElGZipReader).Extract(FOutputStream);
						break;
						
					case dsBuffer:
						// In buffer mode, a temporary memory stream receives the data, its
						// contents go to FOutputBytes, and the stream is freed in finally.
						System.IO.Stream MemStream = new System.IO.MemoryStream();
						try
						{
							(FArchive as SBArcGZip.TElGZipReader).Extract(MemStream);
							FOutputBytes = SBStreams.__Global.StreamReadAll(MemStream);
						}
						finally
						{
							object StreamRef = MemStream;
							Helpers.FreeAndNil(ref StreamRef);
							MemStream = (System.IO.Stream)(StreamRef);
						}
						
						break;
						
					// For files, the reader takes the folder and the file name separately, so the
					// path is split at its last component: out/data.txt becomes out and data.txt.
					default:
						(FArchive as SBArcGZip.TElGZipReader).Extract(SBStrUtils.__Global.PathCutLastComponent(FilePath), SBStrUtils.__Global.PathLastComponent(FilePath));
						break;
						
				}
				
				// AfterExtractFile fires only for entries that were not skipped.
				if (FEvents != null) FEvents.FireAfterExtractFile(AArchFile.Path(), AArchFile.Size(), FDataSource);
			}
		}
		
		/// <summary>
		/// Bzip2 counterpart of ExtractGZip, with the same event and target handling; for files,
		/// the reader receives the whole path instead of a separate folder and name.
		/// </summary>
		protected  void   ExtractBZip2(TArchivedFileEntry  AArchFile, string  APath)
		{
			string FilePath;
			
			if (SBStrUtils.__Global.StringIsEmpty(AArchFile.TargetPath())) FilePath = APath; else FilePath = AArchFile.TargetPath();
			bool DoExtract;
			if (FEvents != null)
			{
				bool[] Skip;
				if (AArchFile.Operation == foExtract) Skip = new bool[]{false}; else Skip = new bool[]{true};
				int[] DataSource = new int[]{AArchFile.DataSource};
				string[] ExtractionPath = new string[]{FilePath};
				FEvents.FireBeforeExtractFile(AArchFile.Path(), AArchFile.Size(), DataSource, ExtractionPath, Skip);
				FDataSource = DataSource[0];
				FilePath = ExtractionPath[0];
				DoExtract = !(Skip[0]);
			}
			else DoExtract = true;
			
			if (DoExtract)
			{
				switch (FDataSource)
				{
					
					case dsStream:
						if (FOutputStream == null) Helpers.RaiseError(1048578, "Neither output filename nor output stream have been provided");
						(FArchive as SBArcBZip2.TElBZip2Reader).Extract(FOutputStream);
						break;
						
					case dsBuffer:
						System.IO.Stream MemStream = new System.IO.MemoryStream();
						try
						{
							(FArchive as SBArcBZip2.TElBZip2Reader).Extract(MemStream);
							FOutputBytes = SBStreams.__Global.StreamReadAll(MemStream);
						}
						finally
						{
							object StreamRef = MemStream;
							Helpers.FreeAndNil(ref StreamRef);
							MemStream = (System.IO.Stream)(StreamRef);
						}
						
						break;
						
					default:
						(FArchive as SBArcBZip2.TElBZip2Reader).Extract(FilePath);
						break;
						
				}
				
				if (FEvents != null) FEvents.FireAfterExtractFile(AArchFile.Path(), AArchFile.Size(), FDataSource);
			}
		}
		
		/// <summary>
		/// Called by the zip reader before each entry. It finds the entry's record in FEntries,
		/// works out the output path, lets BeforeExtractFile change it, handles an existing file
		/// and creates the parent folder. It then tells the reader where to write through
		/// ExtractionPath or ExtractionStream. Setting Confirm to false makes the reader skip the
		/// entry.
		/// </summary>
		protected  void   RaiseOnZipStart(System.Object  Sender, SBArcZip.TElZipArchiveDirectoryEntry  Entry, ref bool  Confirm)
		{
			Confirm = true;
			// Directories are confirmed without further work; their files get their own callbacks.
			if (Entry.IsDirectory) return;

			TArchivedFileEntry Attributes = null;
			
			System.Int32 ArchFileIndex;
			System.Int32 ArchFileStart;
			System.Int32 ArchFileEnd;
			
			ArchFileStart = 0;
			ArchFileEnd = FEntries.get_Count() - 1;
			// Takes the first record whose path matches; an entry with no record is skipped.
			for (ArchFileIndex = ArchFileStart; ArchFileIndex <= ArchFileEnd; ArchFileIndex++)
				if (SBStrUtils.__Global.StringEquals(FEntries.GetItem(ArchFileIndex).Path(), Entry.Path, true))
				{
					Attributes = FEntries.GetItem(ArchFileIndex);
					break;
				}
			
			if (Attributes == null)
			{
				Confirm = false;
				return;
			}

			string FilePath;
			
			// A TargetPath on the record is used as given; otherwise the path is built from the
			// destination folder and the entry path, then checked below.
			if (SBStrUtils.__Global.StringIsEmpty(Attributes.TargetPath()))
			{
				// Three layouts, with FDestPath set to out and the entry docs/a/b.txt: preserving
				// paths gives out/docs/a/b.txt; with no base entry, only the file name is kept,
				// giving out/b.txt; otherwise the base directory's leading part is cut off.
				if (FPreservePaths) FilePath = SBStrUtils.__Global.PathConcatenate(FDestPath, Entry.Path); else if (SBStrUtils.__Global.StringIsEmpty(FBaseEntryPath)) FilePath = SBStrUtils.__Global.PathConcatenate(FDestPath, SBStrUtils.__Global.ZipPathLastComponent(Entry.Path)); else
				{
					string BaseDir = SBStrUtils.__Global.ZipPathCutLastComponent(FBaseEntryPath);
					// The prefix is removed by length alone, without comparing text: if the cut
					// base is docs/ (5 characters), docs/a/b.txt becomes a/b.txt and the result is
					// out/a/b.txt.
					FilePath = SBStrUtils.__Global.PathConcatenate(FDestPath, SBStrUtils.__Global.StringRemove(Entry.Path, 0, (BaseDir == null ? 0 : BaseDir.Length)));
				}
				// An entry whose built path resolves outside FDestPath, for example through ..
				// components, is skipped.
				if (!IsPathInsideFolder(FDestPath, FilePath))
				{
					Confirm = false;
					return;
				}
			}
			else FilePath = Attributes.TargetPath();
			if (FEvents != null)
			{
				bool[] Skip;
				if (Attributes.Operation == foExtract) Skip = new bool[]{false}; else Skip = new bool[]{true};
				int[] DataSource = new int[]{Attributes.DataSource};
				string[] ExtractionPath = new string[]{FilePath};
				FEvents.FireBeforeExtractFile(Attributes.Path(), Attributes.Size(), DataSource, ExtractionPath, Skip);
				FDataSource = DataSource[0];
				FilePath = ExtractionPath[0];
				// The handler's Skip flag decides Confirm, and the path and data source it returns
				// are used from here on.
				Confirm = !(Skip[0]);
			}
			
			if (Confirm)
			{
				
				if (FDataSource == dsFile)
				{
					
					// An existing file is deleted first when overwriting is on; otherwise the
					// entry is skipped.
					if (System.IO.File.Exists(FilePath))
					{
						if (FOverwriteFiles) System.IO.File.Delete(FilePath); else
						{
							Confirm = false;
							return;
						}
						
					}
					
					SBDiskFSAdapter.TElDiskFileSystemAdapter DFA = new SBDiskFSAdapter.TElDiskFileSystemAdapter();
					try
					{
						System.String ParentDir;
						ParentDir = SBStrUtils.__Global.PathCutLastComponent(FilePath);
						// Missing parent folders are created. The parent entry's attributes are
						// applied only when DirectoryMake returned 0, the parent is a directory
						// entry and RestoreAttributes is on.
						if (!DFA.DirectoryExists(ParentDir))
						{
							System.Int32 tmpErrCode;
							tmpErrCode = DFA.DirectoryMake(ParentDir);
							if (tmpErrCode == 0)
								if ((Entry.Parent != null && Entry.Parent.IsDirectory) && (FArchive as SBArcZip.TElZipReader).RestoreAttributes)
									(FArchive as SBArcZip.TElZipReader).SetEntryAttributes(Entry.Parent, ParentDir);
						}
					}
					finally
					{
						object DFARef = DFA;
						Helpers.FreeAndNil(ref DFARef);
						DFA = (SBDiskFSAdapter.TElDiskFileSystemAdapter)(DFARef);
					}
					
				}
				// Both targets are cleared before one is set, so a value left from an earlier
				// extraction cannot reach the reader.
				Entry.ExtractionPath = "";
				Entry.ExtractionStream = null;
				switch (FDataSource)
				{
					
					case dsStream:
						if (FOutputStream == null) Helpers.RaiseError(1048578, "Neither output filename nor output stream have been provided");
						Entry.ExtractionStream = FOutputStream;
						break;
						
					// A new buffer is made for each entry; RaiseOnZipEnd drains it into
					// FOutputBytes and frees it.
					case dsBuffer:
						this.FMemoryStream = new System.IO.MemoryStream();
						Entry.ExtractionStream = this.FMemoryStream;
						break;
						
					default:
						Entry.ExtractionPath = FilePath;
						break;
						
				}
			}
		}
		
		/// <summary>
		/// Called by the zip reader after each entry. It moves buffered output into FOutputBytes,
		/// checks every signature on the entry, and then fires AfterExtractFile for the entry's
		/// record.
		/// </summary>
		protected  void   RaiseOnZipEnd(System.Object  Sender, SBArcZip.TElZipArchiveDirectoryEntry  Entry)
		{
			if (Entry.IsDirectory) return;
			
			object RefObj;
			// Each buffered entry replaces FOutputBytes, so extracting a folder of three files
			// into a buffer leaves only the last file's bytes.
			if (this.FMemoryStream != null)
			{
				FOutputBytes = SBStreams.__Global.StreamReadAll(this.FMemoryStream);
				RefObj = this.FMemoryStream;
				Helpers.FreeAndNil(ref RefObj);
				this.FMemoryStream = (System.IO.Stream)RefObj;
				this.FMemoryStream = null;
			}
			
			System.Int32 SignInd;
			System.Int32 SignStart;
			System.Int32 SignEnd;
			
			
			SBArcZip.TElZipStrongEncryptionSignatureInfo SignInfo;
			System.Boolean Valid;
			if (Entry.Signed)
			{
				
				SignStart = 0;
				SignEnd = Entry.SignatureCount - 1;
				// Result, certificate and algorithm are reset for each signature, so after the
				// loop they describe the last one; with a signature count of zero, the loop does
				// not run.
				for (SignInd = SignStart; SignInd <= SignEnd; SignInd++)
				{
					FSigningResult = srUnknown;
					
					RefObj = FSigningCertificate;
					Helpers.FreeAndNil(ref RefObj);
					FSigningCertificate = (Certificate)RefObj;
					SignInfo = Entry.get_Signatures(SignInd);
					
					FSigningAlgorithm = AlgorithmNames.HashAlgorithmName((int)(SignInfo.HashAlgorithm));
					Valid = true;
					
					if (FEvents != null)
					{
						bool[] ValidateSignature = new bool[]{true};
						bool[] ValidateChain = new bool[]{true};
						FEvents.FireSignatureFound(SignInfo.Issuer.SaveToDNString(), SignInfo.SerialNumber, Helpers.EmptyBytes(), SignInfo.SigningCertificate != null, ValidateSignature, ValidateChain);
						// A handler that clears ValidateSignature leaves the result at srUnknown;
						// ValidateChain is passed but not read back.
						Valid = ValidateSignature[0];
					}
					
					// Runs for every signature, including those whose check is skipped.
					CertificateHelpers.CopyCertificates(FOwnCertificates, (FArchive as SBArcZip.TElZipReader).SigningCertificates, true);
					
					if (Valid)
					{
						
						try
						{
							// Any exception from validation or from copying the certificate
							// becomes srFailure instead of reaching the caller.
							if ((FArchive as SBArcZip.TElZipReader).ValidateSignature(Entry, SignInd)) FSigningResult = srValid; else FSigningResult = srInvalid;
							
							if (SignInfo.SigningCertificate != null)
							{
								// The signer is cloned into a new Certificate held by this
								// component; that certificate is freed on the next signature, in
								// Objects_Init or in Destroy.
								FSigningCertificate = new Certificate();
								SignInfo.SigningCertificate.Clone(FSigningCertificate.GetInstance(), false);
							}
						}
						catch (Exception)
						{
							FSigningResult = srFailure;
						}
						
						
					}
					
				}
				
			}
			
			// Fires once, for the first record whose path matches; entries with no record get no
			// event.
			if (FEvents != null)
			{
				
				System.Int32 EntryInd;
				System.Int32 EntryStart;
				System.Int32 EntryEnd;
				
				EntryStart = 0;
				EntryEnd = FEntries.get_Count() - 1;
				for (EntryInd = EntryStart; EntryInd <= EntryEnd; EntryInd++)
				{
					if (SBStrUtils.__Global.StringEquals(FEntries.GetItem(EntryInd).Path(), Entry.Path, true))
					{
						FEvents.FireAfterExtractFile(Entry.Path, FEntries.GetItem(EntryInd).Size(), FDataSource);
						break;
					}
				}
			}
		}
		
		/// <summary>
		/// Passes progress through to the dispatcher and returns the handler's Cancel to the
		/// reader; without events, Cancel stays as the reader gave it.
		/// </summary>
		protected  void   RaiseOnZipProgress(System.Object  Sender, System.Int64  RecordsProcessed, System.Int64  TotalRecords, System.Int64  BytesProcessed, System.Int64  TotalBytes, ref bool  Cancel)
		{
			if (FEvents != null)
			{
				bool[] CancelRef = new bool[]{Cancel};
				FEvents.FireProgress(RecordsProcessed, TotalRecords, BytesProcessed, TotalBytes, CancelRef);
				Cancel = CancelRef[0];
			}
		}
		
		/// <summary>
		/// Asks the application for a password for the named entry, passing an empty name when the
		/// reader supplies something other than a zip entry.
		/// </summary>
		protected  void   RaiseOnZipPassword(System.Object  Sender, object  Entry, ref string  Password, ref bool  DoAbort)
		{
			if (FEvents != null)
			{
				System.String FileName;
				if (Entry is SBArcZip.TElZipArchiveDirectoryEntry) FileName = (Entry as SBArcZip.TElZipArchiveDirectoryEntry).Path; else FileName = "";
				bool[] EventResult = new bool[]{DoAbort};
				FEvents.FireDecryptionPasswordNeeded(FileName, EventResult);
				// The handler is expected to set the password through the component, so FPassword
				// is read after the event fires. The event's flag is its cancel flag and is passed
				// through to DoAbort, as in RaiseOnZipProgress.
				Password = FPassword;
				DoAbort = EventResult[0];
			}
		}
		
		/// <summary>
		/// Called when the reader needs a key to decrypt an entry. For each recipient identifier in
		/// order, it reports through RecipientFound whether FOwnDecryptionCertificates holds a
		/// certificate with that ZIP identifier. On the first match, it clones that certificate
		/// with its key into Certificate and stops. With identifiers A and B and a certificate only
		/// for B, A is reported as not found, B as found, and B's certificate is used.
		/// </summary>
		protected  void   RaiseOnZipDecryptionCert(System.Object  Sender, object  Entry, SBLists.TElByteArrayList  Identifiers, SBX509.TElX509Certificate  Certificate)
		{
			if (FEvents != null)
			{
				System.Int32 RecipientIndex;
				System.Int32 RecipientStart;
				System.Int32 RecipientEnd;
				
				System.Int32 certIndex;
				System.Int32 certStart;
				System.Int32 certEnd;
				
				System.Boolean foundMatch;
				
				RecipientStart = 0;
				RecipientEnd = Identifiers.Count - 1;
				for (RecipientIndex = RecipientStart; RecipientIndex <= RecipientEnd; RecipientIndex++)
				{
					foundMatch = false;
					certStart = 0;
					certEnd = FOwnDecryptionCertificates.get_Count() - 1;
					for (certIndex = certStart; certIndex <= certEnd; certIndex++)
					{
						if (SBBufferUtils.__Global.CompareMem(FOwnDecryptionCertificates.GetItem(certIndex).GetInstance().GetZIPCertIdentifier(), Identifiers[RecipientIndex]))
						{
							foundMatch = true;
							break;
						}
					}
					// The handler hears about every identifier checked, up to and including the
					// matching one.
					FEvents.FireRecipientFound(SBBufferUtils.__Global.BinaryToString(Identifiers[RecipientIndex]), foundMatch);
					
					certStart = 0;
					certEnd = FOwnDecryptionCertificates.get_Count() - 1;
					for (certIndex = certStart; certIndex <= certEnd; certIndex++)
					{
						if (SBBufferUtils.__Global.CompareMem(FOwnDecryptionCertificates.GetItem(certIndex).GetInstance().GetZIPCertIdentifier(), Identifiers[RecipientIndex]))
						{
							FOwnDecryptionCertificates.GetItem(certIndex).GetInstance().Clone(Certificate, true);
							return;
						}
					}
					
				}
				
			}
		}
		
		/// <summary>
		/// Lets the application choose what to do when an output already exists. The starting
		/// action comes from FOverwriteFiles, the handler may change it, and the result is
		/// converted to the zip reader's own action code; without events, Action stays as the
		/// reader set it.
		/// </summary>
		protected  void   RaiseOnZipOverwrite(System.Object  Sender, System.Int32  Operation, System.String  Path, SBArcZip.TElZipArchiveDirectoryEntry  Entry, System.String  NewName, ref System.Int32  Action)
		{
			if (FEvents != null)
			{
				int[] ActionRef = new int[]{OverwriteActions.FromOverwriteFiles(FOverwriteFiles)};
				string EntryPath;
				if (Entry != null) EntryPath = Entry.Path; else EntryPath = "";
				FEvents.FireActionNeeded(Operation, EntryPath, NewName, Path, ActionRef);
				Action = OverwriteActions.ToZipAction(ActionRef[0]);
			}
		}
		
		/// <summary>
		/// Tar counterpart of RaiseOnZipStart, with the same record lookup, path layouts, folder
		/// check and output selection; it creates a missing parent folder without restoring
		/// attributes.
		/// </summary>
		protected  void   RaiseOnTarStart(System.Object  Sender, SBArcTar.TElTarArchiveDirectoryEntry  Entry, ref bool  Confirm)
		{
			Confirm = true;
			if (Entry.IsDirectory) return;

			TArchivedFileEntry Attributes = null;
			
			System.Int32 ArchFileIndex;
			System.Int32 ArchFileStart;
			System.Int32 ArchFileEnd;
			
			ArchFileStart = 0;
			ArchFileEnd = FEntries.get_Count() - 1;
			for (ArchFileIndex = ArchFileStart; ArchFileIndex <= ArchFileEnd; ArchFileIndex++)
				if (SBStrUtils.__Global.StringEquals(FEntries.GetItem(ArchFileIndex).Path(), Entry.Path, true))
				{
					Attributes = FEntries.GetItem(ArchFileIndex);
					break;
				}
			
			if (Attributes == null)
			{
				Confirm = false;
				return;
			}

			string FilePath;
			
			if (SBStrUtils.__Global.StringIsEmpty(Attributes.TargetPath()))
			{
				if (FPreservePaths) FilePath = SBStrUtils.__Global.PathConcatenate(FDestPath, Entry.Path); else if (SBStrUtils.__Global.StringIsEmpty(FBaseEntryPath)) FilePath = SBStrUtils.__Global.PathConcatenate(FDestPath, SBStrUtils.__Global.ZipPathLastComponent(Entry.Path)); else
				{
					string BaseDir = SBStrUtils.__Global.ZipPathCutLastComponent(FBaseEntryPath);
					FilePath = SBStrUtils.__Global.PathConcatenate(FDestPath, SBStrUtils.__Global.StringRemove(Entry.Path, 0, (BaseDir == null ? 0 : BaseDir.Length)));
				}
				if (!IsPathInsideFolder(FDestPath, FilePath))
				{
					Confirm = false;
					return;
				}
			}
			else FilePath = Attributes.TargetPath();
			if (FEvents != null)
			{
				bool[] Skip;
				if (Attributes.Operation == foExtract) Skip = new bool[]{false}; else Skip = new bool[]{true};
				int[] DataSource = new int[]{Attributes.DataSource};
				string[] ExtractionPath = new string[]{FilePath};
				FEvents.FireBeforeExtractFile(Attributes.Path(), Attributes.Size(), DataSource, ExtractionPath, Skip);
				FDataSource = DataSource[0];
				FilePath = ExtractionPath[0];
				Confirm = !(Skip[0]);
			}
			
			if (Confirm)
			{
				
				if (FDataSource == dsFile)
				{
					
					if (System.IO.File.Exists(FilePath) && !FOverwriteFiles) return;
					
					SBDiskFSAdapter.TElDiskFileSystemAdapter DFA = new SBDiskFSAdapter.TElDiskFileSystemAdapter();
					try
					{
						if (!(DFA.DirectoryExists(SBStrUtils.__Global.PathCutLastComponent(FilePath)))) DFA.DirectoryMake(SBStrUtils.__Global.PathCutLastComponent(FilePath));
					}
					finally
					{
						object DFARef = DFA;
						Helpers.FreeAndNil(ref DFARef);
						DFA = (SBDiskFSAdapter.TElDiskFileSystemAdapter)(DFARef);
					}
					
				}
				Entry.ExtractionPath = "";
				Entry.ExtractionStream = null;
				switch (FDataSource)
				{
					
					case dsStream:
						if (FOutputStream == null) Helpers.RaiseError(1048578, "Neither output filename nor output stream have been provided");
						Entry.ExtractionStream = FOutputStream;
						break;
						
					case dsBuffer:
						this.FMemoryStream = new System.IO.MemoryStream();
						Entry.ExtractionStream = this.FMemoryStream;
						break;
						
					default:
						Entry.ExtractionPath = FilePath;
						break;
						
				}
			}
		}
		
		/// <summary>
		/// Tar counterpart of RaiseOnZipEnd without signature handling: it drains a pending buffer
		/// into FOutputBytes and fires AfterExtractFile for the first matching record.
		/// </summary>
		protected  void   RaiseOnTarEnd(System.Object  Sender, SBArcTar.TElTarArchiveDirectoryEntry  Entry)
		{
			if (Entry.IsDirectory) return;
			
			if (this.FMemoryStream != null)
			{
				FOutputBytes = SBStreams.__Global.StreamReadAll(this.FMemoryStream);
				object StreamRef = this.FMemoryStream;
				Helpers.FreeAndNil(ref StreamRef);
				this.FMemoryStream = (System.IO.Stream)StreamRef;
				this.FMemoryStream = null;
			}
			
			System.Int32 EntryInd;
			System.Int32 EntryStart;
			System.Int32 EntryEnd;
			
			if (FEvents != null)
			{
				EntryStart = 0;
				EntryEnd = FEntries.get_Count() - 1;
				for (EntryInd = EntryStart; EntryInd <= EntryEnd; EntryInd++)
				{
					if (SBStrUtils.__Global.StringEquals(FEntries.GetItem(EntryInd).Path(), Entry.Path, true))
					{
						FEvents.FireAfterExtractFile(Entry.Path, FEntries.GetItem(EntryInd).Size(), FDataSource);
						break;
					}
				}
			}
		}
		
		/// <summary>
		/// Same pass-through as RaiseOnZipProgress.
		/// </summary>
		protected  void   RaiseOnTarProgress(System.Object  Sender, System.Int64  RecordsProcessed, System.Int64  TotalRecords, System.Int64  BytesProcessed, System.Int64  TotalBytes, ref bool  Cancel)
		{
			if (FEvents != null)
			{
				bool[] CancelRef = new bool[]{Cancel};
				FEvents.FireProgress(RecordsProcessed, TotalRecords, BytesProcessed, TotalBytes, CancelRef);
				Cancel = CancelRef[0];
			}
		}
		
		/// <summary>
		/// Tar counterpart of RaiseOnZipOverwrite; the entry arrives untyped, so a non-tar entry
		/// gives an empty path.
		/// </summary>
		protected  void   RaiseOnTarOverwrite(System.Object  Sender, System.Int32  Operation, System.String  Path, object  Entry, System.String  NewName, ref System.Int32  Action)
		{
			if (FEvents != null)
			{
				int[] ActionRef = new int[]{OverwriteActions.FromOverwriteFiles(FOverwriteFiles)};
				string EntryPath;
				if (Entry is SBArcTar.TElTarArchiveDirectoryEntry) EntryPath = (Entry as SBArcTar.TElTarArchiveDirectoryEntry).Path; else EntryPath = "";
				FEvents.FireActionNeeded(Operation, EntryPath, NewName, Path, ActionRef);
				Action = OverwriteActions.ToTarAction(ActionRef[0]);
			}
		}
		
		/// <summary>
		/// The gzip reader reports only bytes, so the byte counts are passed as both the record
		/// values and the byte values.
		/// </summary>
		protected  void   RaiseOnGZipProgress(System.Object  Sender, System.Int64  processedBytes, System.Int64  totalBytes, ref bool  Cancel)
		{
			if (FEvents != null)
			{
				bool[] CancelRef = new bool[]{Cancel};
				FEvents.FireProgress(processedBytes, totalBytes, processedBytes, totalBytes, CancelRef);
				Cancel = CancelRef[0];
			}
		}
		
		/// <summary>
		/// Gzip overwrite prompt; there is no entry object, so the entry path is empty.
		/// </summary>
		protected  void   RaiseOnGZipOverwrite(System.Object  Sender, System.Int32  Operation, System.String  Path, System.String  NewName, ref System.Int32  Action)
		{
			if (FEvents != null)
			{
				int[] ActionRef = new int[]{OverwriteActions.FromOverwriteFiles(FOverwriteFiles)};
				FEvents.FireActionNeeded(Operation, "", NewName, Path, ActionRef);
				Action = OverwriteActions.ToGZipAction(ActionRef[0]);
			}
		}
		
		/// <summary>
		/// Same mapping as RaiseOnGZipProgress.
		/// </summary>
		protected  void   RaiseOnBZip2Progress(System.Object  Sender, System.Int64  processedBytes, System.Int64  totalBytes, ref bool  Cancel)
		{
			if (FEvents != null)
			{
				bool[] CancelRef = new bool[]{Cancel};
				FEvents.FireProgress(processedBytes, totalBytes, processedBytes, totalBytes, CancelRef);
				Cancel = CancelRef[0];
			}
		}
		
		/// <summary>
		/// Same as RaiseOnGZipOverwrite, with the bzip2 action conversion.
		/// </summary>
		protected  void   RaiseOnBZip2Overwrite(System.Object  Sender, System.Int32  Operation, System.String  Path, System.String  NewName, ref System.Int32  Action)
		{
			if (FEvents != null)
			{
				int[] ActionRef = new int[]{OverwriteActions.FromOverwriteFiles(FOverwriteFiles)};
				FEvents.FireActionNeeded(Operation, "", NewName, Path, ActionRef);
				Action = OverwriteActions.ToBZip2Action(ActionRef[0]);
			}
		}
		
		/// <summary>
		/// Tells whether APath resolves to AFolder or to something below it. Both are made
		/// absolute, with empty values standing for the current folder, and they are compared
		/// without regard to case. A separator is appended to the base so that a sibling sharing a
		/// prefix fails: with base /out, /out/a.txt passes, /outside/a.txt does not, and
		/// /out/../etc/a.txt resolves to /etc/a.txt and fails.
		/// </summary>
		private static bool IsPathInsideFolder(string AFolder, string APath)
		{
			string Sep = System.IO.Path.DirectorySeparatorChar.ToString();
			string BaseFull = System.IO.Path.GetFullPath(string.IsNullOrEmpty(AFolder) ? "." : AFolder);
			string Full = System.IO.Path.GetFullPath(string.IsNullOrEmpty(APath) ? "." : APath);
			// The folder itself counts as inside; trailing separators are trimmed on both sides so
			// that out and out/ compare equal.
			if (string.Equals(Full.TrimEnd(System.IO.Path.DirectorySeparatorChar), BaseFull.TrimEnd(System.IO.Path.DirectorySeparatorChar), StringComparison.OrdinalIgnoreCase)) return true;
			if (!BaseFull.EndsWith(Sep)) BaseFull += Sep;
			return Full.StartsWith(BaseFull, StringComparison.OrdinalIgnoreCase);
		}
		
		/// <summary>
		/// Code of the last format built; it is atZip after initialisation and keeps its value
		/// after CloseArchive.
		/// </summary>
		public int ArchiveType()
		{
			return FArchiveType;
		}
		
		/// <summary>
		/// False when no reader exists; otherwise the open state reported by the reader for the
		/// loaded format.
		/// </summary>
		public bool Opened()
		{
			bool _retval = false;
			
			if (FArchive != null)
				if (FArchive is SBArcZip.TElZipReader)
					_retval = (FArchive as SBArcZip.TElZipReader).Opened;
				else if (FArchive is SBArcTar.TElTarReader)
					_retval = (FArchive as SBArcTar.TElTarReader).Opened;
				else if (FArchive is SBArcBZip2.TElBZip2Reader)
					_retval = (FArchive as SBArcBZip2.TElBZip2Reader).Opened;
				else if (FArchive is SBArcGZip.TElGZipReader)
					_retval = (FArchive as SBArcGZip.TElGZipReader).Opened;
			
			return _retval;
		}
		
		/// <summary>
		/// Returns the live list, not a copy; it is emptied on close and on every open.
		/// </summary>
		public TArchivedFileEntryList Entries()
		{
			return FEntries;
		}
		
		public System.IO.Stream OutputStream()
		{
			return FOutputStream;
		}
		
		/// <summary>
		/// Target for dsStream output; this component does not free it.
		/// </summary>
		public void SetOutputStream(System.IO.Stream value)
		{
			FOutputStream = value;
		}
		
		/// <summary>
		/// Output of the last entry extracted into a buffer.
		/// </summary>
		public byte[] Bytes()
		{
			return FOutputBytes;
		}
		
		public void SetBytes(byte[] value)
		{
			FOutputBytes = SBBufferUtils.__Global.CloneArray(value);
		}
		
		public bool OverwriteFiles()
		{
			return FOverwriteFiles;
		}
		
		/// <summary>
		/// Read when an output file already exists, and used as the starting action of the
		/// overwrite prompts.
		/// </summary>
		public void SetOverwriteFiles(bool value)
		{
			FOverwriteFiles = value;
		}
		
		public string Password()
		{
			return FPassword;
		}
		
		/// <summary>
		/// Stored for the next reader built and returned by RaiseOnZipPassword after its event
		/// fires.
		/// </summary>
		public void SetPassword(string value)
		{
			FPassword = value;
		}
		
		public CertificateList DecryptionCertificates()
		{
			return FDecryptionCertificates;
		}
		
		/// <summary>
		/// Copies the given list into the owned list and points FDecryptionCertificates at it; null
		/// empties the owned list and clears the pointer. Passing the current list or the owned
		/// list changes nothing, which keeps Assign from copying a list onto itself.
		/// RaiseOnZipDecryptionCert searches the owned list.
		/// </summary>
		public void SetDecryptionCertificates(CertificateList value)
		{
			if ((value != FDecryptionCertificates) && (value != FOwnDecryptionCertificates))
				if (value != null)
				{
					FOwnDecryptionCertificates.Assign(value);
					FDecryptionCertificates = FOwnDecryptionCertificates;
				}
				else
				{
					FOwnDecryptionCertificates.Clear();
					FDecryptionCertificates = null;
				}
		}
		
		public CertificateList Certificates()
		{
			return FCertificates;
		}
		
		/// <summary>
		/// Same copy-into-owned-list scheme for the certificates that RaiseOnZipEnd passes along
		/// with the zip reader's signing certificates.
		/// </summary>
		public void SetCertificates(CertificateList value)
		{
			if (value != FCertificates) if (value != null)
			{
				FOwnCertificates.Assign(value);
				FCertificates = FOwnCertificates;
			}
			else
			{
				FOwnCertificates.Clear();
				FCertificates = null;
			}
		}
		
		public Certificate SigningCertificate()
		{
			return FSigningCertificate;
		}
		
		public string SigningAlgorithm()
		{
			return FSigningAlgorithm;
		}
		
		/// <summary>
		/// One of srValid, srUnknown, srInvalid or srFailure.
		/// </summary>
		public int SigningResult()
		{
			return FSigningResult;
		}
		
		
		/// <summary>
		/// Handles the settings this component adds and passes any other name to the base.
		/// RestoreAttributes reads as false unless a zip reader is open; FilenamesCharset comes
		/// from the open reader when there is one, otherwise from the stored value.
		/// </summary>
		protected override string GetConfigValue(string lpszPropertyName)
		{
			
			if (Helpers.SameText(lpszPropertyName, "TempPath")) return GetClassInfo().FormatValue(FTempPath);
			else if (Helpers.SameText(lpszPropertyName, "RestoreAttributes"))
			{
				if (FArchive is SBArcZip.TElZipReader) return GetClassInfo().FormatValue((FArchive as SBArcZip.TElZipReader).RestoreAttributes);
				else return GetClassInfo().FormatValue(false);
			}
			else if (Helpers.SameText(lpszPropertyName, "FilenamesCharset"))
			{
				if (FArchive is SBArcZip.TElZipReader) return (FArchive as SBArcZip.TElZipReader).FilenamesCharset;
				else if (FArchive is SBArcTar.TElTarReader) return (FArchive as SBArcTar.TElTarReader).FilenamesCharset;
				else if (FArchive is SBArcGZip.TElGZipReader) return (FArchive as SBArcGZip.TElGZipReader).FilenamesCharset;
				else return GetClassInfo().FormatValue(FFilenamesCharset);
			}
			else return base.GetConfigValue(lpszPropertyName);
		}

		/// <summary>
		/// FilenamesCharset is stored for later readers and also applied to the open one.
		/// RestoreAttributes goes only to an open zip reader and is not stored, so it must be set
		/// after opening; CreateArchiveObject turns it off again for each new plain zip reader.
		/// </summary>
		protected override void SetConfigValue(string lpszPropertyName, string lpszValue)
		{
			
			if (Helpers.SameText(lpszPropertyName, "TempPath")) FTempPath = GetClassInfo().ParseString(lpszValue);
			else if (Helpers.SameText(lpszPropertyName, "RestoreAttributes"))
			{
				if (FArchive is SBArcZip.TElZipReader) (FArchive as SBArcZip.TElZipReader).RestoreAttributes = GetClassInfo().ParseBool(lpszValue);
			}
			else if (Helpers.SameText(lpszPropertyName, "FilenamesCharset"))
			{
				FFilenamesCharset = GetClassInfo().ParseString(lpszValue);
				if (FArchive is SBArcZip.TElZipReader) (FArchive as SBArcZip.TElZipReader).FilenamesCharset = GetClassInfo().ParseString(lpszValue);
				else if (FArchive is SBArcTar.TElTarReader) (FArchive as SBArcTar.TElTarReader).FilenamesCharset = GetClassInfo().ParseString(lpszValue);
				else if (FArchive is SBArcGZip.TElGZipReader) (FArchive as SBArcGZip.TElGZipReader).FilenamesCharset = GetClassInfo().ParseString(lpszValue);
			}
			else base.SetConfigValue(lpszPropertyName, lpszValue);
		}
		
		
		/// <summary>
		/// Clears the base settings first, then this component's own state, which also closes any
		/// open archive.
		/// </summary>
		protected override void Reset()
		{
			ArchiveReader t = this as ArchiveReader;
			
			base.Reset();
			t.Objects_Init();
		}
		
		/// <summary>
		/// The entry list and the owned certificate lists are created before Objects_Init, which
		/// clears them. CopyOnAdd is set once here and not changed elsewhere in this class.
		/// </summary>
		public ArchiveReader(object ADispatcher, object AContext) : base(ADispatcher, AContext)
		{
			ArchiveReader t = this as ArchiveReader;
			
			if (ADispatcher is EventDispatcher) FEvents = (EventDispatcher)ADispatcher;
			FArchive = null;
			FEntries = new TArchivedFileEntryList();
			FEntries.CopyOnAdd = true;
			FOwnDecryptionCertificates = new CertificateList();
			FDecryptionCertificates = FOwnDecryptionCertificates;
			FOwnCertificates = new CertificateList();
			FCertificates = FOwnCertificates;
			FSigningCertificate = null;
			t.Objects_Init();
		}
		
		/// <summary>
		/// Closes any open archive, then frees the lists and the signing certificate.
		/// FDecryptionCertificates and FCertificates are not freed separately, since they point
		/// only to the owned lists or to null.
		/// </summary>
		public override void Destroy()
		{
			ArchiveReader t = this as ArchiveReader;
			
			if (FArchive != null) t.CloseArchive();
			object RefObj = FEntries;
			Helpers.FreeAndNil(ref RefObj);
			FEntries = (TArchivedFileEntryList)RefObj;
			RefObj = FOwnDecryptionCertificates;
			Helpers.FreeAndNil(ref RefObj);
			FOwnDecryptionCertificates = (CertificateList)RefObj;
			RefObj = FOwnCertificates;
			Helpers.FreeAndNil(ref RefObj);
			FOwnCertificates = (CertificateList)RefObj;
			RefObj = FSigningCertificate;
			Helpers.FreeAndNil(ref RefObj);
			FSigningCertificate = (Certificate)RefObj;
			base.Destroy();
		}


		/// <summary>
		/// Opens an archive file of the given type and fills FEntries. The already-open check, the
		/// missing-file check and CreateArchiveObject run before the try, so their errors are not
		/// routed through HandleException; errors while reading the archive or listing its entries
		/// are. The format switch uses FArchiveType, which CreateArchiveObject has just set to
		/// AType.
		/// </summary>
		[ComponentMethod("Open")]
		public  void  OpenArchive(int  AType, string  APath)
		{
			ArchiveReader t = this as ArchiveReader;
			
			// A set FArchive means an archive is already open; CloseArchive clears it.
			if (FArchive != null) Helpers.RaiseError(1048579, "The archive is already open");
			if (!(System.IO.File.Exists(APath))) Helpers.RaiseError(40894465, "The archive file does not exist");
			t.CreateArchiveObject(AType);

			try
			{
				FArchive.Open(APath, true);
				// OwnsObjects is true only while entries are added and is reset in finally.
				FEntries.OwnsObjects = true;
				try
				{
					switch (FArchiveType)
					{
						
						case atZip:
						case atZipSFX:
							t.AddZipArchiveEntries((FArchive as SBArcZip.TElZipReader).Directory);
							break;
							
						
						case atTar:
						case atTarGZip:
						case atTarBZip2:
							t.AddTarArchiveEntries((FArchive as SBArcTar.TElTarReader).Directory);
							break;
							
						
						case atGZip:
							t.AddGZipEntries((FArchive as SBArcGZip.TElGZipReader));
							break;
							
						
						case atBZip2:
							// Only here does the bzip2 entry get a real name, taken from the
							// archive file's name.
							t.AddBZip2Entries((FArchive as SBArcBZip2.TElBZip2Reader), APath);
							break;
							
					}
					
				}
				finally
				{
					FEntries.OwnsObjects = false;
				}
				
			}
			catch (Exception E)
			{
				ComponentHelpers.HandleException(E, "Failed to open the archive");
			}
			
		}


		/// <summary>
		/// Same as OpenArchive, but for a caller's stream; this class keeps no reference to the
		/// stream, and CloseArchive does not free it.
		/// </summary>
		[ComponentMethod("OpenStream")]
		public  void  OpenArchiveStream(int  AType, System.IO.Stream  AStream)
		{
			ArchiveReader t = this as ArchiveReader;
			
			if (FArchive != null) Helpers.RaiseError(1048579, "The archive is already open");
			t.CreateArchiveObject(AType);

			try
			{
				FArchive.Open(AStream);
				FEntries.OwnsObjects = true;
				try
				{
					switch (FArchiveType)
					{
						
						case atZip:
						case atZipSFX:
							t.AddZipArchiveEntries((FArchive as SBArcZip.TElZipReader).Directory);
							break;
							
						
						case atTar:
						case atTarGZip:
						case atTarBZip2:
							t.AddTarArchiveEntries((FArchive as SBArcTar.TElTarReader).Directory);
							break;
							
						
						case atGZip:
							t.AddGZipEntries((FArchive as SBArcGZip.TElGZipReader));
							break;
							
						
						case atBZip2:
							// With no file name, the bzip2 entry gets an empty name.
							t.AddBZip2Entries((FArchive as SBArcBZip2.TElBZip2Reader), "");
							break;
							
					}
					
				}
				finally
				{
					FEntries.OwnsObjects = false;
				}
				
			}
			catch (Exception E)
			{
				ComponentHelpers.HandleException(E, "Failed to open the archive");
			}
			
		}


		/// <summary>
		/// Same as OpenArchiveStream, but the bytes are wrapped in FInputStream, which stays alive
		/// while the reader uses it and is freed in CloseArchive.
		/// </summary>
		[ComponentMethod("OpenBytes")]
		public  void  OpenArchiveBytes(int  AType, byte[] ABytes)
		{
			ArchiveReader t = this as ArchiveReader;
			
			if (FArchive != null) Helpers.RaiseError(1048579, "The archive is already open");
			t.CreateArchiveObject(AType);
			FInputStream = ComponentHelpers.BytesToStream(ABytes);
			try
			{
				FArchive.Open(FInputStream);
				
				FEntries.OwnsObjects = true;
				try
				{
					switch (FArchiveType)
					{
						
						case atZip:
						case atZipSFX:
							t.AddZipArchiveEntries((FArchive as SBArcZip.TElZipReader).Directory);
							break;
							
						
						case atTar:
						case atTarGZip:
						case atTarBZip2:
							t.AddTarArchiveEntries((FArchive as SBArcTar.TElTarReader).Directory);
							break;
							
						
						case atGZip:
							t.AddGZipEntries((FArchive as SBArcGZip.TElGZipReader));
							break;
							
						
						case atBZip2:
							t.AddBZip2Entries((FArchive as SBArcBZip2.TElBZip2Reader), "");
							break;
							
					}
					
				}
				finally
				{
					FEntries.OwnsObjects = false;
				}
				
			}
			catch (Exception E)
			{
				ComponentHelpers.HandleException(E, "Failed to open the archive");
			}
			
		}


		/// <summary>
		/// Extracts one entry by its path in the archive, or a directory with everything under it.
		/// The destination and layout settings are stored in fields first, because the reader's
		/// start callbacks read them. For gzip and bzip2, AFilename is not looked up: the single
		/// entry is written to ADestPath joined with AFilename.
		/// </summary>
		[ComponentMethod("Extract")]
		public  void  Extract(string  AFilename, string  ADestPath, bool  APreservePaths)
		{
			ArchiveReader t = this as ArchiveReader;
			
			if (FArchive == null) Helpers.RaiseError(1048579, "The archive is not opened");
			FDestPath = ADestPath;
			FBaseEntryPath = "";
			FPreservePaths = APreservePaths;
			switch (FArchiveType)
			{
				case atZip:
				case atZipSFX:
				{
					SBArcZip.TElZipArchiveDirectoryEntry ExtractedItem;
					
					ExtractedItem = (FArchive as SBArcZip.TElZipReader).Directory.EntryWithPath(AFilename);
					if (ExtractedItem == null) Helpers.RaiseError(1048579, "Invalid path");
					// Choosing a directory sets FBaseEntryPath, so with APreservePaths false its
					// files keep their paths relative to it instead of being flattened to bare
					// names.
					if (ExtractedItem.IsDirectory) FBaseEntryPath = ExtractedItem.Path;
					// The reader is given no direct target; the start callback sets one for each
					// entry.
					ExtractedItem.ExtractionPath = "";
					ExtractedItem.ExtractionStream = null;
					(FArchive as SBArcZip.TElZipReader).Extract(ExtractedItem, "");
					break;
				}
				
				case atTar:
				case atTarGZip:
				case atTarBZip2:
				{
					SBArcTar.TElTarArchiveDirectoryEntry ExtractedItem;
					
					ExtractedItem = (FArchive as SBArcTar.TElTarReader).Directory.EntryWithPath(AFilename);
					if (ExtractedItem == null) Helpers.RaiseError(1048579, "Invalid path");
					if (ExtractedItem.IsDirectory) FBaseEntryPath = ExtractedItem.Path;
					ExtractedItem.ExtractionPath = "";
					ExtractedItem.ExtractionStream = null;
					(FArchive as SBArcTar.TElTarReader).Extract(ExtractedItem, "");
					break;
				}
				
				case atGZip:
					// Gzip and bzip2 archives have exactly one record, at index 0.
					t.ExtractGZip(FEntries.GetItem(0), SBStrUtils.__Global.PathConcatenate(ADestPath, AFilename));
					break;
				
				case atBZip2:
					t.ExtractBZip2(FEntries.GetItem(0), SBStrUtils.__Global.PathConcatenate(ADestPath, AFilename));
					break;
			}
		}


		/// <summary>
		/// Extracts every entry under ADestPath by handing the root directory to the reader.
		/// </summary>
		[ComponentMethod("ExtractAll")]
		public  void  ExtractAll(string  ADestPath)
		{
			ArchiveReader t = this as ArchiveReader;
			
			if (FArchive == null) Helpers.RaiseError(1048579, "The archive is not opened");
			FDestPath = ADestPath;
			FBaseEntryPath = "";
			// ExtractAll always preserves paths and clears the base entry, so an FBaseEntryPath
			// left by an earlier Extract has no effect.
			FPreservePaths = true;
			switch (FArchiveType)
			{
				case atZip:
				case atZipSFX:
					(FArchive as SBArcZip.TElZipReader).Directory.ExtractionPath = "";
					(FArchive as SBArcZip.TElZipReader).Directory.ExtractionStream = null;
					(FArchive as SBArcZip.TElZipReader).Extract((FArchive as SBArcZip.TElZipReader).Directory, "");
					break;
				
				case atTar:
				case atTarGZip:
				case atTarBZip2:
					(FArchive as SBArcTar.TElTarReader).Directory.ExtractionPath = "";
					(FArchive as SBArcTar.TElTarReader).Directory.ExtractionStream = null;
					(FArchive as SBArcTar.TElTarReader).Extract((FArchive as SBArcTar.TElTarReader).Directory, "");
					break;
				
				case atGZip:
				{
					// The single gzip entry is named from the archive, and its path is checked to
					// stay inside ADestPath before extraction.
					string GZipPath = SBStrUtils.__Global.PathConcatenate(ADestPath, FEntries.GetItem(0).Path());
					if (!IsPathInsideFolder(ADestPath, GZipPath)) Helpers.RaiseError(1048579, "Invalid path");
					t.ExtractGZip(FEntries.GetItem(0), GZipPath);
					break;
				}
				
				case atBZip2:
					t.ExtractBZip2(FEntries.GetItem(0), SBStrUtils.__Global.PathConcatenate(ADestPath, FEntries.GetItem(0).Path()));
					break;
			}
		}


		/// <summary>
		/// Empties FEntries, frees the byte-backed input stream and any pending buffer, then closes
		/// and frees the reader. It dereferences FArchive, so it expects an open archive;
		/// Objects_Init and Destroy check for one first. FArchiveType keeps its value.
		/// </summary>
		[ComponentMethod("Close")]
		public  void  CloseArchive()
		{
			FEntries.OwnsObjects = true;
			try
			{
				FEntries.Clear();
				
			}
			finally
			{
				FEntries.OwnsObjects = false;
			}
			
			object RefObj;
			if (FInputStream != null)
			{
				RefObj = FInputStream;
				Helpers.FreeAndNil(ref RefObj);
				FInputStream = (System.IO.Stream)RefObj;
				FInputStream = null;
			}
			if (this.FMemoryStream != null)
			{
				RefObj = this.FMemoryStream;
				Helpers.FreeAndNil(ref RefObj);
				this.FMemoryStream = (System.IO.Stream)RefObj;
				this.FMemoryStream = null;
			}
			FArchive.Close();
			RefObj = FArchive;
			Helpers.FreeAndNil(ref RefObj);
			FArchive = (SBArcBase.TElBaseArchive)RefObj;
			FArchive = null;
		}

		/// <summary>
		/// Returns the shared registration entry, which GetConfigValue and SetConfigValue use to
		/// format and parse setting values.
		/// </summary>
		public override ComponentRegistry.Entry GetClassInfo()
		{
			return ArchiveReader.Registration.Instance;
		}


		/// <summary>
		/// Registry entry for this component: there is one static Instance, and CreateComponent
		/// builds a new ArchiveReader with the given dispatcher and context.
		/// </summary>
		public class Registration : ComponentBase.RegistryEntry
		{
			internal static readonly ArchiveReader.Registration Instance = new ArchiveReader.Registration();
			public Registration() { }

			public override System.Type ComponentType()
			{
				return typeof(ArchiveReader);
			}

			public override object CreateComponent(object ADispatcher, object AContext)
			{
				return new ArchiveReader(ADispatcher, AContext);
			}

			public override void Initialize()
			{
				base.Initialize();
			}

			public override void Release()
			{
				base.Release();
			}
		}
	}
	
}
