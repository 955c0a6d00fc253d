/*
 * Edits ZIP (types 1 and 7, 7 being self-extracting), TAR (4 plain, 5 gzip, 6 bzip2), GZip (2) and
 * BZip2 (3) archives through one integer-typed front end. CreateNew, Open, OpenStream or OpenBytes
 * builds the matching writer in CreateArchiveObject and, except for CreateNew, fills `files` from
 * its directory. The Add, Update and Remove methods only record entries in `files`, setting a
 * source kind in j and an action in K. Save, SaveStream and SaveBytes then apply encryption
 * settings, replay those records against the writer in ApplyChanges, compress, and reload the
 * list. The writer's event handlers pass work to the owner and supply stream or byte data for
 * entries that have no local file.
 */
using System;
using System.IO;
using System.Collections;

namespace sbx220k
{
	[II("ArchiveWriter", 8706, "")]
	public class ArchiveWriter : Hu
	{
		/// <summary>
		/// Receives every event. It stays null when the constructor's owner object does not
		/// implement IArchiveWriterEvents, and then all handlers and ApplyChanges skip their
		/// events.
		/// </summary>
		protected IArchiveWriterEvents owner;

		/// <summary>
		/// The live writer for the current archive, or null when none is open. CreateNew and the
		/// Open methods refuse to run while it is set, and Close resets it.
		/// </summary>
		protected SBArcBase.TElBaseArchive archive;

		/// <summary>
		/// Archive type code of the current writer: 1/7 ZIP, 4/5/6 TAR, 2 GZip, 3 BZip2, 0 before
		/// any writer is built. Every switch in the class branches on these values.
		/// </summary>
		protected int archiveType;

		/// <summary>
		/// Default 6. It is copied into the writer only inside CreateArchiveObject, so it must be
		/// set before CreateNew or Open to take effect.
		/// </summary>
		protected uint compressionLevel;

		/// <summary>
		/// Default 8. It is used only by ZIP writers and, like the level, is read only when the
		/// writer is created.
		/// </summary>
		protected uint compressionAlgorithm;

		/// <summary>
		/// Range 0..4, enforced by SetEncryptionType. 0 and 1 mean no encryption, and 2, 3 and 4
		/// select the ZIP modes in ApplyEncryptionSettings.
		/// </summary>
		protected int encryptionType;

		protected string encryptionAlgorithm;

		/// <summary>
		/// Zero means that ApplyEncryptionSettings derives the WinZip AES key size from
		/// encryptionAlgorithm, or leaves the strong-encryption key length untouched.
		/// </summary>
		protected uint encryptionKeyLength;

		protected string encryptionPassword;

		protected ZR encryptionCertificate;

		protected string archiveFileName;

		/// <summary>
		/// Source for every entry whose j is 1. All such entries share this single stream.
		/// </summary>
		protected System.IO.Stream fileStream;

		/// <summary>
		/// Source for every entry whose j is 2. It is never null unless set through SetFileData
		/// with a null argument; CloneArray's result decides that case.
		/// </summary>
		protected byte[] fileData;

		protected ZR signingCertificate;

		protected ZL signingChainList;

		/// <summary>
		/// Points at signingChainList or is null. It is never an object supplied by the caller.
		/// </summary>
		protected ZL signingChain;

		/// <summary>
		/// Handed to ZIP writers as their Password at creation and returned from
		/// HandleZipPasswordNeeded after the owner's event.
		/// </summary>
		protected string decryptionPassword;

		protected ZL decryptionCertificateList;

		/// <summary>
		/// Like signingChain, it points at the internal decryptionCertificateList or is null.
		/// </summary>
		protected ZL decryptionCertificates;

		/// <summary>
		/// The stream built from OpenBytes data. It is kept for as long as the writer reads from it
		/// and released in Close.
		/// </summary>
		protected System.IO.Stream bytesStream;

		/// <summary>
		/// Pending view of the archive contents. Each bXX record carries a path (pf), a source kind
		/// j (0 local path, 1 fileStream, 2 fileData) and an action K (0 new, 1 loaded, 2 update, 3
		/// remove).
		/// </summary>
		protected bXL files;

		/// <summary>
		/// Both PAX and UStar default to true. They reach only TAR writers, only at creation, and
		/// can be changed as well through the "UsePax" and "UseUStar" configuration names.
		/// </summary>
		protected bool usePax;

		protected bool useUStar;

		/// <summary>
		/// Only stored and returned through the "TempPath" configuration name; nothing else here
		/// reads it.
		/// </summary>
		protected string tempPath;

		/// <summary>
		/// Builds the writer for type and wires its events. Compression level, algorithm, PAX/UStar
		/// flags and, for ZIP, the decryption password as its Password are all copied from fields
		/// at this moment, so later setter calls do not reach an existing writer.
		/// </summary>
		protected void CreateArchiveObject(int type)
		{
			// archiveType stays 0 until a writer has been built, and takes the new code only after
			// the switch.
			archiveType = 0;
			switch (type)
			{
			case 1:
			case 7:
			{
				archive = new SBArcZip.TElZipWriter((SBBaseClasses.TSBComponentBase) null);
				// Type 7 uses the same ZIP writer but turns on self-extracting output with the
				// "CONSOLE" stub taken from resources.
				if ( type == 7 )
				{
					(archive as SBArcZip.TElZipWriter).SFXEnabled = true;
					(archive as SBArcZip.TElZipWriter).StubSource = SBArcZip.TSBZIPStubSource.ssResource;
					(archive as SBArcZip.TElZipWriter).StubName = "CONSOLE";
				}
				(archive as SBArcZip.TElZipWriter).CompressionLevel = compressionLevel;
				(archive as SBArcZip.TElZipWriter).CompressionAlgorithm = compressionAlgorithm;
				(archive as SBArcZip.TElZipWriter).Password = decryptionPassword;
				(archive as SBArcZip.TElZipWriter).OnCompressionStart += HandleZipCompressionStart;
				(archive as SBArcZip.TElZipWriter).OnCompressionFinished += HandleZipCompressionFinished;
				(archive as SBArcZip.TElZipWriter).OnProgress += HandleZipProgress;
				(archive as SBArcZip.TElZipWriter).OnPasswordNeeded += HandleZipPasswordNeeded;
				(archive as SBArcZip.TElZipWriter).OnPrivateKeyNeeded += HandleZipPrivateKeyNeeded;
				break;
			}
			case 4:
			{
				// Types 4, 5 and 6 differ only in CompressionMethod (none, GZip, BZip2). All three
				// hook the same start, finished and progress handlers.
				archive = new SBArcTar.TElTarWriter((SBBaseClasses.TSBComponentBase) null);
				(archive as SBArcTar.TElTarWriter).CompressionMethod = SBArcTar.TSBTarCompressMethod.cmNone;
				(archive as SBArcTar.TElTarWriter).CompressionLevel = compressionLevel;
				(archive as SBArcTar.TElTarWriter).UsePax = usePax;
				(archive as SBArcTar.TElTarWriter).UseUStar = useUStar;
				(archive as SBArcTar.TElTarWriter).OnCompressionStart += HandleTarCompressionStart;
				(archive as SBArcTar.TElTarWriter).OnCompressionFinished += HandleTarCompressionFinished;
				(archive as SBArcTar.TElTarWriter).OnProgress += HandleTarProgress;
				break;
			}
			case 5:
			{
				archive = new SBArcTar.TElTarWriter((SBBaseClasses.TSBComponentBase) null);
				(archive as SBArcTar.TElTarWriter).CompressionMethod = SBArcTar.TSBTarCompressMethod.cmGZip;
				(archive as SBArcTar.TElTarWriter).CompressionLevel = compressionLevel;
				(archive as SBArcTar.TElTarWriter).UsePax = usePax;
				(archive as SBArcTar.TElTarWriter).UseUStar = useUStar;
				(archive as SBArcTar.TElTarWriter).OnCompressionStart += HandleTarCompressionStart;
				(archive as SBArcTar.TElTarWriter).OnCompressionFinished += HandleTarCompressionFinished;
				(archive as SBArcTar.TElTarWriter).OnProgress += HandleTarProgress;
				break;
			}
			case 6:
			{
				archive = new SBArcTar.TElTarWriter((SBBaseClasses.TSBComponentBase) null);
				(archive as SBArcTar.TElTarWriter).CompressionMethod = SBArcTar.TSBTarCompressMethod.cmBZip2;
				(archive as SBArcTar.TElTarWriter).CompressionLevel = compressionLevel;
				(archive as SBArcTar.TElTarWriter).UsePax = usePax;
				(archive as SBArcTar.TElTarWriter).UseUStar = useUStar;
				(archive as SBArcTar.TElTarWriter).OnCompressionStart += HandleTarCompressionStart;
				(archive as SBArcTar.TElTarWriter).OnCompressionFinished += HandleTarCompressionFinished;
				(archive as SBArcTar.TElTarWriter).OnProgress += HandleTarProgress;
				break;
			}
			case 2:
			{
				// GZip and BZip2 writers get only a progress handler. Their single input is handed
				// over directly in ApplyChanges, which also fires the before/after events for
				// them.
				archive = new SBArcGZip.TElGZipWriter((SBBaseClasses.TSBComponentBase) null);
				(archive as SBArcGZip.TElGZipWriter).CompressionLevel = compressionLevel;
				(archive as SBArcGZip.TElGZipWriter).OnProgress += this.HandleGZipProgress;
				break;
			}
			case 3:
			{
				archive = new SBArcBZip2.TElBZip2Writer((SBBaseClasses.TSBComponentBase) null);
				(archive as SBArcBZip2.TElBZip2Writer).CompressionLevel = compressionLevel;
				(archive as SBArcBZip2.TElBZip2Writer).OnProgress += this.HandleBZip2Progress;
				break;
			}
			default:
				// Any code other than 1..7 is reported here, and no writer is assigned.
				jV.n(40894467, "Unsupported archive type");
				break;
			}
			archiveType = type;
		}

		/// <summary>
		/// Rebuilds `files` from the writer after an open or a save, so every record then describes
		/// an entry as the writer holds it, with K = 1.
		/// </summary>
		protected void ReloadFileList()
		{
			// files.o is set only around Clear and reset in finally, even if Clear fails. Close,
			// CreateNew and the removeMissing pass use the same bracket.
			files.o = true;
			try
			{
				files.Clear();
			}
			finally
			{
				files.o = false;
			}
			// ZIP and TAR walk their directory trees. GZip reads one entry from the writer
			// attributes. BZip2 names its entry after archiveFileName, whose last component is
			// empty unless the archive came from Open.
			switch (archiveType)
			{
			case 1:
			case 7:
			{
				LoadZipEntries((archive as SBArcZip.TElZipWriter).Directory);
				break;
			}
			case 4:
			case 5:
			case 6:
			{
				LoadTarEntries((archive as SBArcTar.TElTarWriter).Directory);
				break;
			}
			case 2:
			{
				LoadGZipEntry(archive as SBArcGZip.TElGZipWriter);
				break;
			}
			case 3:
			{
				LoadBZip2Entry(archive as SBArcBZip2.TElBZip2Writer, archiveFileName);
				break;
			}
			}
		}

		/// <summary>
		/// Adds directory records for path and then for each ancestor, going upward. It stops at
		/// the first one already listed (case-insensitive match) or at an empty path. Example: for
		/// path P whose parent Q is listed, it adds P, recurses with Q, finds it and stops.
		/// </summary>
		protected void AddParentDirs(string path)
		{
			if ( !SBStrUtils.__Global.StringIsEmpty(path) )
			{
				bool found = false;
				for (int index = 0; index < files.get_Count(); index++)
				{
					if ( SBStrUtils.__Global.StringEquals(files.oa(index).pf(), path, true) )
					{
						found = true;
						break;
					}
				}
				// Directory records get j = 0, K = 0 and eru = true, the same values that
				// AddEmptyDir and AddFiles give directories.
				if ( !found )
				{
					bXX dir = new bXX();
					try
					{
						dir.erq = path;
						dir.j = 0;
						dir.K = 0;
						dir.eru = true;
						dir.esc = true;
						files.Add(dir);
					}
					finally
					{
						object temp = dir;
						jV.p(ref temp);
						dir = temp as bXX;
					}
					AddParentDirs(SBStrUtils.__Global.PathCutLastComponent(path));
				}
			}
		}

		/// <summary>
		/// Linear search returning the first record whose pf equals path, or null. It uses the
		/// two-argument StringEquals, unlike the lookups elsewhere that pass true.
		/// </summary>
		protected bXX FindFile(string path)
		{
			bXX result = null;
			for (int index = 0; index < files.get_Count(); index++)
			{
				if ( SBStrUtils.__Global.StringEquals(files.oa(index).pf(), path) )
				{
					result = files.oa(index);
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Depth-first walk. A directory's own record is added before its children, so parents
		/// always precede their contents in `files`.
		/// </summary>
		protected void LoadZipEntries(SBArcZip.TElZipArchiveDirectoryEntry dir)
		{
			for (int index = 0; index < dir.EntriesCount; index++)
			{
				bXX file = new bXX();
				try
				{
					file.n(dir[index]);
					// K = 1 marks a record as loaded from the archive. UpdateFiles with
					// removeMissing looks only at records still holding this value.
					file.K = 1;
					file.esc = true;
					files.Add(file);
				}
				finally
				{
					object temp = file;
					jV.p(ref temp);
					file = temp as bXX;
				}
				if ( dir[index].IsDirectory )
					LoadZipEntries(dir[index]);
			}
		}

		protected void LoadTarEntries(SBArcTar.TElTarArchiveDirectoryEntry dir)
		{
			for (int index = 0; index < dir.EntriesCount; index++)
			{
				bXX file = new bXX();
				try
				{
					file.J(dir[index]);
					file.K = 1;
					file.esc = true;
					files.Add(file);
				}
				finally
				{
					object temp = file;
					jV.p(ref temp);
					file = temp as bXX;
				}
				if ( dir[index].IsDirectory )
					LoadTarEntries(dir[index]);
			}
		}

		/// <summary>
		/// GZip holds one entry, described by the writer's Attributes. With no attributes the
		/// archive is reported as invalid, and nothing is added.
		/// </summary>
		protected void LoadGZipEntry(SBArcGZip.TElGZipWriter writer)
		{
			if ( writer.Attributes != null )
			{
				bXX file = new bXX();
				try
				{
					file.I(writer.Attributes);
					file.K = 1;
					file.esc = true;
					files.Add(file);
				}
				finally
				{
					object temp = file;
					jV.p(ref temp);
					file = temp as bXX;
				}
			}
			else
				jV.n(40894477, "Invalid archive");
		}

		/// <summary>
		/// BZip2 keeps no stored name, so the record takes its name from the last path component of
		/// fileName.
		/// </summary>
		protected void LoadBZip2Entry(SBArcBZip2.TElBZip2Writer writer, string fileName)
		{
			bXX file = new bXX();
			try
			{
				file.d(writer, SBStrUtils.__Global.PathLastComponent(fileName));
				file.K = 1;
				file.esc = true;
				files.Add(file);
			}
			finally
			{
				object temp = file;
				jV.p(ref temp);
				file = temp as bXX;
			}
		}

		/// <summary>
		/// Affects ZIP types only. Save and SaveStream reject encryption types 2..4 for other
		/// archive types before calling this. It runs before ApplyChanges, so entries added there
		/// are written with these settings.
		/// </summary>
		protected void ApplyEncryptionSettings()
		{
			if ( ( archiveType == 1 ) || ( archiveType == 7 ) )
			{
				switch (encryptionType)
				{
				// Types 0 and 1 turn encryption off and leave Password as set at creation from
				// decryptionPassword.
				case 0:
				case 1:
				{
					(archive as SBArcZip.TElZipWriter).Encrypt = false;
					break;
				}
				// Type 2 is classic ZIP encryption, with both the WinZip and the strong flags
				// cleared. The password replaces the decryption password set at creation.
				case 2:
				{
					(archive as SBArcZip.TElZipWriter).Encrypt = true;
					(archive as SBArcZip.TElZipWriter).WinZipEncryption = false;
					(archive as SBArcZip.TElZipWriter).StrongEncryption = false;
					(archive as SBArcZip.TElZipWriter).Password = encryptionPassword;
					break;
				}
				case 3:
				{
					(archive as SBArcZip.TElZipWriter).Encrypt = true;
					(archive as SBArcZip.TElZipWriter).WinZipEncryption = true;
					(archive as SBArcZip.TElZipWriter).StrongEncryption = false;
					// With an explicit key length that value is used. Otherwise the size is
					// derived from encryptionAlgorithm through bXR.
					if ( encryptionKeyLength != 0 )
						(archive as SBArcZip.TElZipWriter).WinZipAesKeySize = encryptionKeyLength;
					else
						(archive as SBArcZip.TElZipWriter).WinZipAesKeySize = bXR.V(bXR.d(encryptionAlgorithm));
					(archive as SBArcZip.TElZipWriter).Password = encryptionPassword;
					break;
				}
				// Type 4 uses strong encryption. The algorithm id comes from encryptionAlgorithm,
				// and the key length is set only when one was given, otherwise the writer's value
				// is left as it was.
				case 4:
				{
					(archive as SBArcZip.TElZipWriter).Encrypt = true;
					(archive as SBArcZip.TElZipWriter).WinZipEncryption = false;
					(archive as SBArcZip.TElZipWriter).StrongEncryption = true;
					(archive as SBArcZip.TElZipWriter).StrongEncryptionInfo.EncryptionAlgorithm = bXR.d(encryptionAlgorithm);
					if ( encryptionKeyLength > 0 )
						(archive as SBArcZip.TElZipWriter).StrongEncryptionInfo.KeyLength = encryptionKeyLength;
					(archive as SBArcZip.TElZipWriter).Password = encryptionPassword;
					break;
				}
				}
			}
		}

		/// <summary>
		/// Replays every pending record against the writer. For GZip and BZip2 it also compresses
		/// the single entry and writes the output, using fileName if given and otherwise outStream.
		/// ZIP and TAR output is written by the caller after this returns.
		/// </summary>
		protected void ApplyChanges(string fileName, System.IO.Stream outStream)
		{
			if ( archive == null )
				jV.n(1048579, "The archive is not opened");
			if ( files.get_Count() == 0 )
				jV.n(40894472, "Not set files for archive");
			// Records are processed in the order given by comparer bXf over a copy. The order of
			// `files` itself is left unchanged.
			System.Collections.ArrayList sorted = new System.Collections.ArrayList();
			int index;
			bXX file;
			int[] kinds;
			string[] sourcePaths;
			int[] actions;
			SBArcZip.TElZipArchiveDirectoryEntry zipEntry;
			SBArcTar.TElTarArchiveDirectoryEntry tarEntry;
			System.IO.Stream emptyStream;
			object temp;
			try
			{
				for (index = 0; index < files.get_Count(); index++)
					sorted.Add(files.oa(index));
				sorted.Sort(new bXf());
				for (index = 0; index < sorted.Count; index++)
				{
					file = sorted[index] as bXX;
					// The owner may rewrite each record before it is applied. Kind, source path
					// and action are passed as arrays, and whatever values come back overwrite j,
					// the source path and K.
					if ( owner != null )
					{
						kinds = jV.jG(file.j);
						sourcePaths = jV.ji(file.pi());
						actions = jV.jG(file.K);
						owner.FirePrepareFile(file.pf(), file.pL(), kinds, sourcePaths, actions);
						file.j = jV.jj(kinds);
						file.r(jV.jx(sourcePaths));
						file.K = jV.jj(actions);
					}
					// esd marks records that UpdateFile and UpdateVirtual accept. Among them, only
					// K == 3 (remove) and K == 2 (update) lead to writer calls.
					if ( file.esd )
					{
						// A directory is removed only when the writer shows it with no entries
						// left, so a folder keeps its contents if some of them were not also
						// marked for removal.
						if ( file.K == 3 )
						{
							switch (archiveType)
							{
							case 1:
							case 7:
							{
								if ( file.pb() )
								{
									zipEntry = (archive as SBArcZip.TElZipWriter).Directory.EntryWithPath(file.pf());
									if ( zipEntry != null && zipEntry.EntriesCount == 0 )
										(archive as SBArcZip.TElZipWriter).Remove(file.pf());
								}
								else
									(archive as SBArcZip.TElZipWriter).Remove(file.pf());
								break;
							}
							case 4:
							case 5:
							case 6:
							{
								if ( file.pb() )
								{
									tarEntry = (archive as SBArcTar.TElTarWriter).Directory.EntryWithPath(file.pf());
									if ( tarEntry != null && tarEntry.EntriesCount == 0 )
										(archive as SBArcTar.TElTarWriter).Remove(file.pf());
								}
								else
									(archive as SBArcTar.TElTarWriter).Remove(file.pf());
								break;
							}
							}
						}
						else if ( file.K == 2 )
						{
							// An update is done as a remove followed by a fresh Add, under the
							// record's parent pR() or the archive root when pR() is empty.
							if ( !file.pb() && file.d() )
							{
								switch (archiveType)
								{
								case 1:
								case 7:
								{
									(archive as SBArcZip.TElZipWriter).Remove(file.pf());
									if ( SBStrUtils.__Global.StringIsEmpty(file.pR()) )
										zipEntry = (archive as SBArcZip.TElZipWriter).Directory;
									else
										zipEntry = (archive as SBArcZip.TElZipWriter).MakeDir(file.pR());
									// For j 1 and 2 only an empty placeholder stream or empty
									// array is added. HandleZipCompressionStart later finds the
									// record by path and substitutes fileStream or fileData.
									switch (file.j)
									{
									case 1:
									{
										emptyStream = new System.IO.MemoryStream();
										try
										{
											(archive as SBArcZip.TElZipWriter).Add(zipEntry, emptyStream, file.pu());
										}
										finally
										{
											temp = emptyStream;
											jV.p(ref temp);
											emptyStream = temp as System.IO.Stream;
										}
										break;
									}
									case 2:
									{
										(archive as SBArcZip.TElZipWriter).Add(zipEntry, SBUtils.__Global.EmptyArray(), 0, 0, file.pu());
										break;
									}
									default:
									{
										// For a local-file source, the entry's FileName is then
										// reset to the last component of the archive path, so the
										// stored name follows pf and not the local file name.
										zipEntry = (archive as SBArcZip.TElZipWriter).Add(zipEntry, file.pi());
										zipEntry.FileName = SBStrUtils.__Global.ZipPathLastComponent(file.pf());
										break;
									}
									}
									break;
								}
								case 4:
								case 5:
								case 6:
								{
									(archive as SBArcTar.TElTarWriter).Remove(file.pf());
									if ( SBStrUtils.__Global.StringIsEmpty(file.pR()) )
										tarEntry = (archive as SBArcTar.TElTarWriter).Directory;
									else
										tarEntry = (archive as SBArcTar.TElTarWriter).MakeDir(file.pR());
									// Same placeholder scheme as for ZIP.
									// HandleTarCompressionStart supplies the real data during
									// compression.
									switch (file.j)
									{
									case 1:
									{
										emptyStream = new System.IO.MemoryStream();
										try
										{
											(archive as SBArcTar.TElTarWriter).Add(tarEntry, emptyStream, file.pu(), 0, (SBTarEntities.TElUStarTarHeader) null);
										}
										finally
										{
											temp = emptyStream;
											jV.p(ref temp);
											emptyStream = temp as System.IO.Stream;
										}
										break;
									}
									case 2:
									{
										(archive as SBArcTar.TElTarWriter).Add(tarEntry, SBUtils.__Global.EmptyArray(), 0, 0, file.pu(), 0, (SBTarEntities.TElUStarTarHeader) null);
										break;
									}
									default:
									{
										(archive as SBArcTar.TElTarWriter).Add(tarEntry, file.pi(), 0, (SBTarEntities.TElUStarTarHeader) null);
										break;
									}
									}
									break;
								}
								}
							}
						}
					}
					else if ( ( file.K != 5 ) && ( file.K != 3 ) )
					{
						// Directories are created with MakeDir on their full path. Files are added
						// under MakeDir of their parent, or under the root.
						if ( file.pb() )
						{
							switch (archiveType)
							{
							case 1:
							case 7:
							{
								(archive as SBArcZip.TElZipWriter).MakeDir(file.pf());
								break;
							}
							case 4:
							case 5:
							case 6:
							{
								(archive as SBArcTar.TElTarWriter).MakeDir(file.pf());
								break;
							}
							}
						}
						else
						{
							switch (archiveType)
							{
							case 1:
							case 7:
							{
								if ( SBStrUtils.__Global.StringIsEmpty(file.pR()) )
									zipEntry = (archive as SBArcZip.TElZipWriter).Directory;
								else
									zipEntry = (archive as SBArcZip.TElZipWriter).MakeDir(file.pR());
								switch (file.j)
								{
								case 1:
								{
									emptyStream = new System.IO.MemoryStream();
									try
									{
										zipEntry = (archive as SBArcZip.TElZipWriter).Add(zipEntry, emptyStream, file.pu());
									}
									finally
									{
										temp = emptyStream;
										jV.p(ref temp);
										emptyStream = temp as System.IO.Stream;
									}
									break;
								}
								case 2:
								{
									zipEntry = (archive as SBArcZip.TElZipWriter).Add(zipEntry, SBUtils.__Global.EmptyArray(), 0, 0, file.pu());
									break;
								}
								default:
								{
									zipEntry = (archive as SBArcZip.TElZipWriter).Add(zipEntry, file.pi());
									break;
								}
								}
								// The modified date is copied from file.N only when pa() is
								// non-empty. Otherwise the writer's own value stays.
								if ( !SBStrUtils.__Global.StringIsEmpty(file.pa()) )
									zipEntry.FileDateModified = file.N;
								break;
							}
							case 4:
							case 5:
							case 6:
							{
								if ( SBStrUtils.__Global.StringIsEmpty(file.pR()) )
									tarEntry = (archive as SBArcTar.TElTarWriter).Directory;
								else
									tarEntry = (archive as SBArcTar.TElTarWriter).MakeDir(file.pR());
								switch (file.j)
								{
								case 1:
								{
									emptyStream = new System.IO.MemoryStream();
									try
									{
										tarEntry = (archive as SBArcTar.TElTarWriter).Add(tarEntry, emptyStream, file.pu(), 0, (SBTarEntities.TElUStarTarHeader) null);
									}
									finally
									{
										temp = emptyStream;
										jV.p(ref temp);
										emptyStream = temp as System.IO.Stream;
									}
									break;
								}
								case 2:
								{
									tarEntry = (archive as SBArcTar.TElTarWriter).Add(tarEntry, SBUtils.__Global.EmptyArray(), 0, 0, file.pu(), 0, (SBTarEntities.TElUStarTarHeader) null);
									break;
								}
								default:
								{
									tarEntry = (archive as SBArcTar.TElTarWriter).Add(tarEntry, file.pi(), 0, (SBTarEntities.TElUStarTarHeader) null);
									break;
								}
								}
								if ( !SBStrUtils.__Global.StringIsEmpty(file.pa()) )
									tarEntry.FileDateModified = file.N;
								break;
							}
							// GZip has one entry and no compression-start handler, so the before
							// and after events fire here around the data hand-off and the
							// compression.
							case 2:
							{
								if ( owner != null )
									owner.FireBeforeCompressFile(file.pf(), file.pL(), file.j);
								switch (file.j)
								{
								case 1:
								{
									// A virtual GZip entry needs fileStream by now. The owner's
									// PrepareFile and BeforeCompressFile events above give it a
									// last chance to be supplied.
									if ( fileStream == null )
										jV.n(1048577, "No file stream provided");
									(archive as SBArcGZip.TElGZipWriter).Add(fileStream, file.pf());
									break;
								}
								case 2:
								{
									// fileData is copied into a memory stream, which is rewound to
									// position 0 so that the writer reads from the start.
									emptyStream = new System.IO.MemoryStream();
									try
									{
										SBStreams.__Global.StreamWrite(emptyStream, fileData);
										SBStreams.__Global.SetStreamPosition(emptyStream, 0);
										(archive as SBArcGZip.TElGZipWriter).Add(emptyStream, file.pf());
									}
									finally
									{
										temp = emptyStream;
										jV.p(ref temp);
										emptyStream = temp as System.IO.Stream;
									}
									break;
								}
								default:
								{
									(archive as SBArcGZip.TElGZipWriter).Add(file.pi());
									break;
								}
								}
								if ( !SBStrUtils.__Global.StringIsEmpty(file.pa()) )
									(archive as SBArcGZip.TElGZipWriter).Attributes.ModifyTime = file.N;
								// The output target: no fileName means outStream (the SaveStream
								// path). A name equal to the opened file compresses in place, and
								// any other name writes a new file.
								if ( !SBStrUtils.__Global.StringIsEmpty(fileName) )
								{
									if ( SBStrUtils.__Global.StringEquals(fileName, archiveFileName, true) )
										(archive as SBArcGZip.TElGZipWriter).Compress();
									else
										(archive as SBArcGZip.TElGZipWriter).Compress(fileName);
								}
								else
									(archive as SBArcGZip.TElGZipWriter).Compress(outStream);
								if ( owner != null )
									owner.FireAfterCompressFile(file.pf(), file.pL(), file.j);
								break;
							}
							// BZip2 follows the GZip steps, but its Add takes no entry name.
							case 3:
							{
								if ( owner != null )
									owner.FireBeforeCompressFile(file.pf(), file.pL(), file.j);
								switch (file.j)
								{
								case 1:
								{
									if ( fileStream == null )
										jV.n(1048577, "No file stream provided");
									(archive as SBArcBZip2.TElBZip2Writer).Add(fileStream);
									break;
								}
								case 2:
								{
									emptyStream = new System.IO.MemoryStream();
									try
									{
										SBStreams.__Global.StreamWrite(emptyStream, fileData);
										SBStreams.__Global.SetStreamPosition(emptyStream, 0);
										(archive as SBArcBZip2.TElBZip2Writer).Add(emptyStream);
									}
									finally
									{
										temp = emptyStream;
										jV.p(ref temp);
										emptyStream = temp as System.IO.Stream;
									}
									break;
								}
								default:
								{
									(archive as SBArcBZip2.TElBZip2Writer).Add(file.pi());
									break;
								}
								}
								if ( !SBStrUtils.__Global.StringIsEmpty(fileName) )
								{
									if ( SBStrUtils.__Global.StringEquals(fileName, archiveFileName, true) )
										(archive as SBArcBZip2.TElBZip2Writer).Compress();
									else
										(archive as SBArcBZip2.TElBZip2Writer).Compress(fileName);
								}
								else
									(archive as SBArcBZip2.TElBZip2Writer).Compress(outStream);
								if ( owner != null )
									owner.FireAfterCompressFile(file.pf(), file.pL(), file.j);
								break;
							}
							}
						}
					}
				}
			}
			finally
			{
				// sorted is cleaned up in finally, whether the replay completes or stops early.
				temp = sorted;
				jV.p(ref temp);
				sorted = temp as System.Collections.ArrayList;
			}
		}

		/// <summary>
		/// Gives the ZIP writer the data for non-directory entries. An entry with no InputPath was
		/// added as a placeholder, and the matching record (case-insensitive path) decides whether
		/// fileStream or fileData is used.
		/// </summary>
		protected void HandleZipCompressionStart(object sender, SBArcZip.TElZipArchiveDirectoryEntry entry, ref bool process)
		{
			if ( entry.IsDirectory )
				return;
			int sourceKind;
			if ( SBStrUtils.__Global.StringIsEmpty(entry.InputPath) )
			{
				bXX file = null;
				for (int index = 0; index < files.get_Count(); index++)
				{
					if ( SBStrUtils.__Global.StringEquals(files.oa(index).pf(), entry.Path, true) )
					{
						file = files.oa(index);
						break;
					}
				}
				// An entry with no record in `files` is skipped by clearing process, so nothing is
				// written for it.
				if ( file == null )
				{
					process = false;
					return;
				}
				sourceKind = file.j;
			}
			else
				sourceKind = 0;
			// The owner's event fires before the data is attached, so a stream or data that the
			// owner sets during it is what this entry receives.
			if ( owner != null )
				owner.FireBeforeCompressFile(entry.Path, (long) entry.FileSize, sourceKind);
			switch (sourceKind)
			{
			case 1:
			{
				if ( fileStream == null )
					jV.n(1048578, "Neither output filename nor output stream have been provided");
				// The writer reads fileStream itself, not a copy. FileSize is taken from the
				// stream's full Length, not from its current position.
				entry.InputStream = fileStream;
				entry.FileSize = (ulong) entry.InputStream.Length;
				break;
			}
			case 2:
			{
				// A null fileData gives a size of 0, for example when SetFileData received null.
				entry.InputData = fileData;
				entry.FileSize = (ulong) ((fileData != null) ? fileData.Length : 0);
				break;
			}
			}
		}

		/// <summary>
		/// The kind is inferred from what is attached to the entry: an InputPath means 0, otherwise
		/// an InputStream means 1, otherwise 2 (data).
		/// </summary>
		protected void HandleZipCompressionFinished(object sender, SBArcZip.TElZipArchiveDirectoryEntry entry)
		{
			if ( entry.IsDirectory )
				return;
			if ( owner != null )
			{
				int sourceKind;
				if ( !SBStrUtils.__Global.StringIsEmpty(entry.InputPath) )
					sourceKind = 0;
				else if ( entry.InputStream != null )
					sourceKind = 1;
				else
					sourceKind = 2;
				owner.FireAfterCompressFile(entry.Path, (long) entry.FileSize, sourceKind);
			}
		}

		/// <summary>
		/// cancel is handed to FireProgress as a bool array and read back from it, so the owner's
		/// change reaches the ZIP writer.
		/// </summary>
		protected void HandleZipProgress(object sender, long processed, long total, long overallProcessed, long overallTotal, ref bool cancel)
		{
			if ( owner != null )
			{
				bool[] cancelRef = jV.js(cancel);
				owner.FireProgress(processed, total, overallProcessed, overallTotal, cancelRef);
				cancel = jV.jo(cancelRef);
			}
		}

		/// <summary>
		/// Entries that are not directory entries are reported with an empty path. The password
		/// returned is decryptionPassword as it stands after the owner's event, and result is the
		/// negation of the value read back.
		/// </summary>
		protected void HandleZipPasswordNeeded(object sender, object entry, ref string password, ref bool result)
		{
			if ( owner != null )
			{
				string path;
				if ( entry is SBArcZip.TElZipArchiveDirectoryEntry )
					path = (entry as SBArcZip.TElZipArchiveDirectoryEntry).Path;
				else
					path = "";
				bool[] cancelRef = jV.js(result);
				owner.FireDecryptionPasswordNeeded(path, cancelRef);
				password = decryptionPassword;
				result = !jV.jo(cancelRef);
			}
		}

		/// <summary>
		/// Handles each requested certificate id in order: reports through FireRecipientFound
		/// whether some decryption certificate has that ZIP identifier, then clones the first match
		/// into certificate and returns. Ids after the first matched one are not reported.
		/// </summary>
		protected void HandleZipPrivateKeyNeeded(object sender, object entry, SBLists.TElByteArrayList certIds, SBX509.TElX509Certificate certificate)
		{
			if ( owner != null )
			{
				for (int idIndex = 0; idIndex < certIds.Count; idIndex++)
				{
					bool certFound = false;
					for (int certIndex = 0; certIndex < decryptionCertificateList.get_Count(); certIndex++)
					{
						if ( SBBufferUtils.__Global.CompareMem(decryptionCertificateList.J(certIndex).H.GetZIPCertIdentifier(), certIds[idIndex]) )
						{
							certFound = true;
							break;
						}
					}
					owner.FireRecipientFound(certIds[idIndex], certFound);
					for (int certIndex = 0; certIndex < decryptionCertificateList.get_Count(); certIndex++)
					{
						if ( SBBufferUtils.__Global.CompareMem(decryptionCertificateList.J(certIndex).H.GetZIPCertIdentifier(), certIds[idIndex]) )
						{
							decryptionCertificateList.J(certIndex).H.Clone(certificate, true);
							return;
						}
					}
				}
			}
		}

		/// <summary>
		/// Unlike the ZIP handler, this looks up the record for every non-directory entry, whatever
		/// its input. Entries missing from `files` are skipped by clearing process.
		/// </summary>
		protected void HandleTarCompressionStart(object sender, SBArcTar.TElTarArchiveDirectoryEntry entry, ref bool process)
		{
			if ( entry.IsDirectory )
				return;
			bXX file = null;
			for (int index = 0; index < files.get_Count(); index++)
			{
				if ( SBStrUtils.__Global.StringEquals(files.oa(index).pf(), entry.Path, true) )
				{
					file = files.oa(index);
					break;
				}
			}
			if ( file == null )
			{
				process = false;
				return;
			}
			if ( owner != null )
				owner.FireBeforeCompressFile(entry.Path, (long) entry.FileSize, file.j);
			switch (file.j)
			{
			case 1:
			{
				if ( fileStream == null )
					jV.n(1048578, "Neither output filename nor output stream have been provided");
				// The TAR writer gets a fresh memory copy of all of fileStream, copied from offset
				// 0 to Length and then rewound, and not the stream itself.
				entry.InputStream = new System.IO.MemoryStream();
				SBStreams.__Global.CopyStream(fileStream, entry.InputStream, 0, fileStream.Length, true);
				entry.InputStream.Position = 0;
				entry.FileSize = (ulong) entry.InputStream.Length;
				break;
			}
			case 2:
			{
				// Data entries have fileData appended to the entry's existing InputStream. The
				// size counts 0 when fileData is null.
				entry.InputStream.Write(fileData, 0, (fileData != null) ? fileData.Length : 0);
				entry.FileSize = (ulong) ((fileData != null) ? fileData.Length : 0);
				break;
			}
			}
		}

		/// <summary>
		/// Reports the size pL() and kind j from the matching record rather than from the entry. No
		/// event fires when no record matches.
		/// </summary>
		protected void HandleTarCompressionFinished(object sender, SBArcTar.TElTarArchiveDirectoryEntry entry)
		{
			if ( entry.IsDirectory )
				return;
			if ( owner != null )
			{
				for (int index = 0; index < files.get_Count(); index++)
				{
					if ( SBStrUtils.__Global.StringEquals(files.oa(index).pf(), entry.Path, true) )
					{
						owner.FireAfterCompressFile(entry.Path, files.oa(index).pL(), files.oa(index).j);
						break;
					}
				}
			}
		}

		protected void HandleTarProgress(object sender, long processed, long total, long overallProcessed, long overallTotal, ref bool cancel)
		{
			if ( owner != null )
			{
				bool[] cancelRef = jV.js(cancel);
				owner.FireProgress(processed, total, overallProcessed, overallTotal, cancelRef);
				cancel = jV.jo(cancelRef);
			}
		}

		/// <summary>
		/// GZip and BZip2 hold one file, so the per-file and overall progress values passed to the
		/// owner are the same pair.
		/// </summary>
		protected void HandleGZipProgress(object sender, long processed, long total, ref bool cancel)
		{
			if ( owner != null )
			{
				bool[] cancelRef = jV.js(cancel);
				owner.FireProgress(processed, total, processed, total, cancelRef);
				cancel = jV.jo(cancelRef);
			}
		}

		protected void HandleBZip2Progress(object sender, long processed, long total, ref bool cancel)
		{
			if ( owner != null )
			{
				bool[] cancelRef = jV.js(cancel);
				owner.FireProgress(processed, total, processed, total, cancelRef);
				cancel = jV.jo(cancelRef);
			}
		}

		public int GetArchiveType()
		{
			return archiveType;
		}

		public int GetCompressionLevel()
		{
			return ((int) compressionLevel);
		}

		public void SetCompressionLevel(int value)
		{
			compressionLevel = ((uint) value);
		}

		public int GetEncryptionType()
		{
			return encryptionType;
		}

		public void SetEncryptionType([jX("ArchiveEncryptionType")] int value)
		{
			if ( ( value < 0 ) || ( value > 4 ) )
				jV.n(40894479, "Unsupported encryption type");
			encryptionType = value;
		}

		public string GetEncryptionAlgorithm()
		{
			return encryptionAlgorithm;
		}

		public void SetEncryptionAlgorithm(string value)
		{
			encryptionAlgorithm = value;
		}

		public string GetEncryptionPassword()
		{
			return encryptionPassword;
		}

		public void SetEncryptionPassword(string value)
		{
			encryptionPassword = value;
		}

		public ZR GetEncryptionCertificate()
		{
			return encryptionCertificate;
		}

		public void SetEncryptionCertificate(ZR value)
		{
		}

		public System.IO.Stream GetFileStream()
		{
			return fileStream;
		}

		public void SetFileStream(System.IO.Stream value)
		{
			fileStream = value;
		}

		public byte[] GetFileData()
		{
			return fileData;
		}

		/// <summary>
		/// A copy is stored, so later changes to the caller's array do not affect what gets
		/// archived.
		/// </summary>
		public void SetFileData(byte[] value)
		{
			fileData = SBBufferUtils.__Global.CloneArray(value);
		}

		public ZR GetSigningCertificate()
		{
			return signingCertificate;
		}

		/// <summary>
		/// The previous certificate is passed to jV.p first. A non-null value is then cloned into a
		/// new ZR that this object holds, apart from the caller's object. Save and SaveStream
		/// refuse to run while one is set.
		/// </summary>
		public void SetSigningCertificate(ZR value)
		{
			object temp = signingCertificate;
			jV.p(ref temp);
			signingCertificate = temp as ZR;
			if ( value != null )
			{
				signingCertificate = new ZR();
				value.H.Clone(signingCertificate.H, true);
			}
		}

		public ZL GetSigningChain()
		{
			return signingChain;
		}

		/// <summary>
		/// A non-null chain is passed to the internal list's aC, and signingChain then points at
		/// that list. Null clears the list and nulls the reference. Passing the current value does
		/// nothing.
		/// </summary>
		public void SetSigningChain(ZL value)
		{
			if ( value != signingChain )
			{
				if ( value != null )
				{
					signingChainList.aC(value);
					signingChain = signingChainList;
				}
				else
				{
					signingChainList.Clear();
					signingChain = null;
				}
			}
		}

		public string GetDecryptionPassword()
		{
			return decryptionPassword;
		}

		public void SetDecryptionPassword(string value)
		{
			decryptionPassword = value;
		}

		public ZL GetDecryptionCertificates()
		{
			return decryptionCertificates;
		}

		/// <summary>
		/// Same scheme as SetSigningChain. Passing the internal list itself is ignored as well,
		/// which keeps it from being handed to itself.
		/// </summary>
		public void SetDecryptionCertificates(ZL value)
		{
			if ( ( value != decryptionCertificates ) && ( value != decryptionCertificateList ) )
			{
				if ( value != null )
				{
					decryptionCertificateList.aC(value);
					decryptionCertificates = decryptionCertificateList;
				}
				else
				{
					decryptionCertificateList.Clear();
					decryptionCertificates = null;
				}
			}
		}

		/// <summary>
		/// Reads the flag from whichever writer type is active, and gives false when no archive is
		/// open.
		/// </summary>
		public bool GetNewArchive()
		{
			bool result = false;
			if ( archive != null )
			{
				if ( archive is SBArcZip.TElZipWriter )
					result = (archive as SBArcZip.TElZipWriter).NewArchive;
				else if ( archive is SBArcTar.TElTarWriter )
					result = (archive as SBArcTar.TElTarWriter).NewArchive;
				else if ( archive is SBArcBZip2.TElBZip2Writer )
					result = (archive as SBArcBZip2.TElBZip2Writer).NewArchive;
				else if ( archive is SBArcGZip.TElGZipWriter )
					result = (archive as SBArcGZip.TElGZipWriter).NewArchive;
			}
			return result;
		}

		public bool GetOpened()
		{
			bool result = false;
			if ( archive != null )
			{
				if ( archive is SBArcZip.TElZipWriter )
					result = (archive as SBArcZip.TElZipWriter).Opened;
				else if ( archive is SBArcTar.TElTarWriter )
					result = (archive as SBArcTar.TElTarWriter).Opened;
				else if ( archive is SBArcBZip2.TElBZip2Writer )
					result = (archive as SBArcBZip2.TElBZip2Writer).Opened;
				else if ( archive is SBArcGZip.TElGZipWriter )
					result = (archive as SBArcGZip.TElGZipWriter).Opened;
			}
			return result;
		}

		public bXL GetFiles()
		{
			return files;
		}

		public int GetCompressionAlgorithm()
		{
			return ((int) compressionAlgorithm);
		}

		public void SetCompressionAlgorithm(int value)
		{
			compressionAlgorithm = ((uint) value);
		}

		public int GetEncryptionKeyLength()
		{
			return ((int) encryptionKeyLength);
		}

		public void SetEncryptionKeyLength(int value)
		{
			encryptionKeyLength = ((uint) value);
		}

		/// <summary>
		/// Reads the four configuration names handled here and leaves all other names to the base
		/// class. The setter m below accepts the same names.
		/// </summary>
		protected override string aF(string name)
		{
			if ( jV.Y(name, "EncryptionKeyLength") )
				return DS().Dx((long) GetEncryptionKeyLength());
			else if ( jV.Y(name, "UsePax") )
				return DS().Dx(usePax);
			else if ( jV.Y(name, "UseUStar") )
				return DS().Dx(useUStar);
			else if ( jV.Y(name, "TempPath") )
				return DS().Dx(tempPath);
			else
				return base.aF(name);
		}

		protected override void m(string name, string value)
		{
			if ( jV.Y(name, "EncryptionKeyLength") )
				SetEncryptionKeyLength(DS().Dv(value));
			else if ( jV.Y(name, "UsePax") )
				usePax = DS().DQ(value);
			else if ( jV.Y(name, "UseUStar") )
				useUStar = DS().DQ(value);
			else if ( jV.Y(name, "TempPath") )
				tempPath = DS().Dj(value);
			else
				base.m(name, value);
		}

		/// <summary>
		/// Sets defaults. signingChain and decryptionCertificates start out pointing at their
		/// internal lists and not at null, and no writer exists until CreateNew or an Open call.
		/// </summary>
		public ArchiveWriter(object ownerObject, object context)
			: base(ownerObject, context)
		{
			if ( ownerObject is IArchiveWriterEvents )
				owner = ownerObject as IArchiveWriterEvents;
			archive = null;
			archiveType = 0;
			compressionLevel = 6;
			compressionAlgorithm = 8;
			archiveFileName = "";
			bytesStream = null;
			files = new bXL();
			files.J = false;
			encryptionType = 0;
			encryptionAlgorithm = "";
			encryptionKeyLength = 0;
			encryptionPassword = "";
			encryptionCertificate = null;
			fileStream = null;
			fileData = SBUtils.__Global.EmptyArray();
			signingCertificate = null;
			signingChainList = new ZL();
			signingChain = signingChainList;
			decryptionPassword = "";
			decryptionCertificateList = new ZL();
			decryptionCertificates = decryptionCertificateList;
			usePax = true;
			useUStar = true;
			tempPath = "";
		}

		/// <summary>
		/// Closes any open archive before the owned certificates, lists and file records are passed
		/// to jV.p, and calls the base method last.
		/// </summary>
		public override void DG()
		{
			if ( archive != null )
				Close();
			object temp = signingCertificate;
			jV.p(ref temp);
			signingCertificate = temp as ZR;
			temp = signingChainList;
			jV.p(ref temp);
			signingChainList = temp as ZL;
			temp = decryptionCertificateList;
			jV.p(ref temp);
			decryptionCertificateList = temp as ZL;
			temp = encryptionCertificate;
			jV.p(ref temp);
			encryptionCertificate = temp as ZR;
			temp = files;
			jV.p(ref temp);
			files = temp as bXL;
			base.DG();
		}

		/// <summary>
		/// Starts an empty archive of the given type. archiveFileName is cleared, so a later Save
		/// refuses to overwrite an existing file, because no name counts as the current file.
		/// </summary>
		[IZ("CreateNew")]
		public void CreateNew(int type)
		{
			if ( archive != null )
				jV.n(1048579, "The archive is already open");
			CreateArchiveObject(type);
			files.o = true;
			try
			{
				files.Clear();
			}
			finally
			{
				files.o = false;
			}
			// If any step fails, Close drops the partly built writer, so a retry is not blocked by
			// the "already open" check.
			try
			{
				switch (archiveType)
				{
				case 1:
				case 7:
				{
					(archive as SBArcZip.TElZipWriter).CreateArchive();
					break;
				}
				case 4:
				case 5:
				case 6:
				{
					(archive as SBArcTar.TElTarWriter).CreateArchive();
					break;
				}
				case 2:
				{
					(archive as SBArcGZip.TElGZipWriter).CreateArchive();
					break;
				}
				case 3:
				{
					(archive as SBArcBZip2.TElBZip2Writer).CreateArchive();
					break;
				}
				}
				archiveFileName = "";
			}
			catch ( System.Exception ex )
			{
				Close();
				Hf.b(ex, "Failed to create the archive");
			}
		}

		[IZ("Open")]
		public void Open(int type, string fileName)
		{
			if ( archive != null )
				jV.n(1048579, "The archive is already open");
			// GZip and BZip2 cannot be opened for changes. They are only created through
			// CreateNew.
			if ( ( type == 2 ) || ( type == 3 ) )
				jV.n(40894473, "This type of archive is not modifying");
			if ( jV.V(fileName) )
				jV.n(1048577, "The filename is not set");
			if ( !System.IO.File.Exists(fileName) )
				jV.n(40894465, "The archive file does not exist");
			CreateArchiveObject(type);
			try
			{
				// archiveFileName is recorded only after a successful open. Save compares against
				// it to choose between compressing in place and writing a new file.
				archive.Open(fileName, false);
				archiveFileName = fileName;
				ReloadFileList();
			}
			catch ( System.Exception ex )
			{
				Close();
				Hf.b(ex, "Failed to open the archive");
			}
		}

		[IZ("OpenStream")]
		public void OpenStream(int type, System.IO.Stream stream)
		{
			if ( archive != null )
				jV.n(1048579, "The archive is already open");
			if ( ( type == 2 ) || ( type == 3 ) )
				jV.n(40894473, "This type of archive is not modifying");
			if ( stream == null )
				jV.n(1048577, "No input stream provided");
			CreateArchiveObject(type);
			try
			{
				archive.Open(stream);
				archiveFileName = "";
				ReloadFileList();
			}
			catch ( System.Exception ex )
			{
				Close();
				Hf.b(ex, "Failed to open the archive");
			}
		}

		[IZ("OpenBytes")]
		public void OpenBytes(int type, byte[] data)
		{
			if ( archive != null )
				jV.n(1048579, "The archive is already open");
			if ( ( type == 2 ) || ( type == 3 ) )
				jV.n(40894473, "This type of archive is not modifying");
			int length = (data != null) ? data.Length : 0;
			if ( length == 0 )
				jV.n(1048577, "No input stream provided");
			CreateArchiveObject(type);
			// The wrapped bytes stay in bytesStream while the writer reads them. Close releases
			// it.
			bytesStream = Hf.Y(data);
			try
			{
				archive.Open(bytesStream);
				archiveFileName = "";
				ReloadFileList();
			}
			catch ( System.Exception ex )
			{
				Close();
				Hf.b(ex, "Failed to open the archive");
			}
		}

		[IZ("AddFile")]
		public int AddFile(string path, string localPath)
		{
			if ( archive == null )
				jV.n(1048579, "The archive is not opened");
			if ( !System.IO.File.Exists(localPath) )
				jV.n(40894465, "The source file does not exist");
			bool singleFile = ( archiveType == 2 ) || ( archiveType == 3 );
			if ( singleFile && ( files.get_Count() > 0 ) )
				jV.n(40894474, "This type of archive can contain only one file");
			if ( !singleFile )
				AddParentDirs(SBStrUtils.__Global.ZipPathCutLastComponent(path));
			bXX file = new bXX();
			try
			{
				file.erq = SBStrUtils.__Global.ZipPathNormalizeSlashes(path);
				file.r(localPath);
				file.j = 0;
				file.K = 0;
				file.esc = true;
			}
			catch ( System.Exception )
			{
				object temp = file;
				jV.p(ref temp);
				file = temp as bXX;
				throw;
			}
			// On failure the record is released in the catch. Otherwise it is handed to files.J,
			// whose result is returned.
			return files.J(file);
		}

		[IZ("AddVirtual")]
		public int AddVirtual(string path)
		{
			if ( archive == null )
				jV.n(1048579, "The archive is not opened");
			if ( jV.V(path) )
				jV.n(1048578, "The source filename is empty");
			bool singleFile = ( archiveType == 2 ) || ( archiveType == 3 );
			if ( singleFile && ( files.get_Count() > 0 ) )
				jV.n(40894474, "This type of archive can contain only one file");
			if ( !singleFile )
				AddParentDirs(SBStrUtils.__Global.ZipPathCutLastComponent(path));
			bXX file = new bXX();
			try
			{
				file.erq = SBStrUtils.__Global.ZipPathNormalizeSlashes(path);
				file.j = 1;
				file.K = 0;
				file.esc = true;
			}
			catch ( System.Exception )
			{
				object temp = file;
				jV.p(ref temp);
				file = temp as bXX;
				throw;
			}
			return files.J(file);
		}

		[IZ("AddFiles")]
		public void AddFiles(string folder, string localPath, bool recursive)
		{
			SBCustomFSAdapter.TElVFSEntryInformationList entries = default;

			string baseDir = null;
			if ( archive == null )
				jV.n(1048579, "The archive is not opened");
			bool singleFile = ( archiveType == 2 ) || ( archiveType == 3 );
			if ( singleFile && ( files.get_Count() > 0 ) )
				jV.n(40894474, "This type of archive can contain only one file");
			string archiveFolder = SBStrUtils.__Global.ZipTrimLeadingSlash(folder);
			SBDiskFSAdapter.TElDiskFileSystemAdapter adapter = new SBDiskFSAdapter.TElDiskFileSystemAdapter();
			string mask;
			bXX file;
			object temp;
			try
			{
				if ( ( SBStrUtils.__Global.StringIndexOf(localPath, '*') >= 0 ) || ( SBStrUtils.__Global.StringIndexOf(localPath, '?') >= 0 ) )
				{
					int separatorPos = SBStrUtils.__Global.StringLastIndexOf(localPath, '\\');
					if ( separatorPos >= 0 )
					{
						baseDir = SBStrUtils.__Global.StringSubstring(localPath, 0, separatorPos + 1);
						mask = SBStrUtils.__Global.StringSubstring(localPath, separatorPos + 1);
					}
					else
					{
						baseDir = "";
						mask = localPath;
					}
				}
				else
				{
					// A plain directory path gets its own directory record named folder plus the
					// directory's last component. The enumerated entries are then placed under
					// that name, with mask "*".
					if ( !singleFile && adapter.DirectoryExists(localPath) )
					{
						file = new bXX();
						try
						{
							archiveFolder = SBStrUtils.__Global.ZipPathConcatenate(SBStrUtils.__Global.ZipTrimLeadingSlash(folder), SBStrUtils.__Global.PathLastComponent(localPath));
							file.erq = archiveFolder;
							file.r(baseDir);
							file.j = 0;
							file.K = 0;
							file.eru = true;
							file.esc = true;
							files.Add(file);
						}
						finally
						{
							temp = file;
							jV.p(ref temp);
							file = temp as bXX;
						}
					}
					baseDir = localPath;
					mask = "*";
				}
				int result = adapter.EnumDirectoryEntries(baseDir, mask, recursive, out entries);
				if ( result != 0 )
					jV.n(result, "Failed to enumerate directory");
				for (int index = 0; index < entries.Count; index++)
				{
					bool accepted;
					// Files are always taken. Directories are taken only for multi-file types and
					// only when recursive. Other entry kinds are dropped.
					if ( entries[index].FileType == SBCustomFSAdapter.TElVFSFileInformationType.File )
						accepted = true;
					else if ( entries[index].FileType == SBCustomFSAdapter.TElVFSFileInformationType.Directory )
						accepted = !singleFile;
					else
						accepted = false;
					if ( !accepted )
						continue;
					if ( !recursive && ( entries[index].FileType == SBCustomFSAdapter.TElVFSFileInformationType.Directory ) )
						continue;
					// Parent directories are recorded only for masks narrower than "*" or "*.*",
					// and never for single-file types.
					bool addParents = !( ( mask == "*" ) || ( mask == "*.*" ) ) && !singleFile;
					if ( addParents )
						AddParentDirs(SBStrUtils.__Global.ZipPathConcatenate(archiveFolder, SBStrUtils.__Global.PathCutLastComponent(entries[index].FullName)));
					file = new bXX();
					try
					{
						file.erq = SBStrUtils.__Global.ZipPathConcatenate(archiveFolder, entries[index].FullName);
						file.r(SBStrUtils.__Global.PathConcatenate(baseDir, entries[index].FullName));
						file.j = 0;
						file.K = 0;
						file.esc = true;
						if ( entries[index].FileType == SBCustomFSAdapter.TElVFSFileInformationType.Directory )
							file.eru = true;
						files.Add(file);
						// Single-file types stop after the first accepted file. The finally blocks
						// still run on this return.
						if ( singleFile )
							return;
					}
					finally
					{
						temp = file;
						jV.p(ref temp);
						file = temp as bXX;
					}
				}
			}
			finally
			{
				temp = entries;
				jV.p(ref temp);
				entries = (SBCustomFSAdapter.TElVFSEntryInformationList) temp;
				temp = adapter;
				jV.p(ref temp);
				adapter = (SBDiskFSAdapter.TElDiskFileSystemAdapter) temp;
			}
		}

		[IZ("AddEmptyDir")]
		public int AddEmptyDir(string path)
		{
			if ( archive == null )
				jV.n(1048579, "The archive is not opened");
			if ( jV.V(path) )
				jV.n(1048578, "The source folder name is empty");
			bool singleFile = ( archiveType == 2 ) || ( archiveType == 3 );
			if ( singleFile )
				jV.n(40894480, "This type of archive cannot contain folders");
			if ( !singleFile )
				AddParentDirs(SBStrUtils.__Global.ZipPathCutLastComponent(path));
			bXX dir = new bXX();
			try
			{
				dir.erq = SBStrUtils.__Global.ZipPathNormalizeSlashes(path);
				dir.j = 0;
				dir.K = 0;
				dir.eru = true;
				dir.esc = true;
			}
			catch ( System.Exception )
			{
				object temp = dir;
				jV.p(ref temp);
				dir = temp as bXX;
				throw;
			}
			return files.J(dir);
		}

		[IZ("UpdateFile")]
		public void UpdateFile(string path, string localPath)
		{
			if ( archive == null )
				jV.n(1048579, "The archive is not opened");
			if ( !System.IO.File.Exists(localPath) )
				jV.n(40894465, "The source file does not exist");
			if ( ( archiveType == 2 ) || ( archiveType == 3 ) )
				jV.n(40894473, "This type of archive is not modifying");
			bXX file = FindFile(SBStrUtils.__Global.ZipPathNormalizeSlashes(path));
			if ( file != null )
			{
				if ( !file.esd )
					jV.n(40894476, "Cannot update new file in archive");
				file.r(localPath);
				file.j = 0;
				file.K = 2;
			}
			else
				jV.n(40894475, "The specified file was not found in archive");
		}

		[IZ("UpdateVirtual")]
		public void UpdateVirtual(string path)
		{
			if ( archive == null )
				jV.n(1048579, "The archive is not opened");
			if ( ( archiveType == 2 ) || ( archiveType == 3 ) )
				jV.n(40894473, "This type of archive is not modifying");
			bXX file = FindFile(SBStrUtils.__Global.ZipPathNormalizeSlashes(path));
			if ( file != null )
			{
				if ( !file.esd )
					jV.n(40894476, "Cannot update new file in archive");
				file.j = 1;
				file.K = 2;
			}
			else
				jV.n(40894475, "The specified file was not found in archive");
		}

		[IZ("UpdateFiles")]
		public void UpdateFiles(string folder, string localPath, bool addMissing, bool removeMissing, bool recursive)
		{
			SBCustomFSAdapter.TElVFSEntryInformationList entries = default;

			if ( archive == null )
				jV.n(1048579, "The archive is not opened");
			if ( ( archiveType == 2 ) || ( archiveType == 3 ) )
				jV.n(40894473, "This type of archive is not modifying");
			string archiveFolder = SBStrUtils.__Global.ZipTrimLeadingSlash(folder);
			SBDiskFSAdapter.TElDiskFileSystemAdapter adapter = new SBDiskFSAdapter.TElDiskFileSystemAdapter();
			string baseDir;
			string mask;
			int index;
			bXX file;
			object temp;
			try
			{
				if ( ( SBStrUtils.__Global.StringIndexOf(localPath, '*') >= 0 ) || ( SBStrUtils.__Global.StringIndexOf(localPath, '?') >= 0 ) )
				{
					int separatorPos = SBStrUtils.__Global.StringLastIndexOf(localPath, '\\');
					if ( separatorPos >= 0 )
					{
						baseDir = SBStrUtils.__Global.StringSubstring(localPath, 0, separatorPos + 1);
						mask = SBStrUtils.__Global.StringSubstring(localPath, separatorPos + 1);
					}
					else
					{
						baseDir = "";
						mask = localPath;
					}
				}
				else
				{
					if ( !( ( archiveType == 2 ) || ( archiveType == 3 ) ) && adapter.DirectoryExists(localPath) )
						archiveFolder = SBStrUtils.__Global.ZipPathConcatenate(SBStrUtils.__Global.ZipTrimLeadingSlash(folder), SBStrUtils.__Global.PathLastComponent(localPath));
					baseDir = localPath;
					mask = "*";
				}
				int result = adapter.EnumDirectoryEntries(baseDir, mask, recursive, out entries);
				if ( result != 0 )
					jV.n(result, "Failed to enumerate directory");
				for (index = 0; index < entries.Count; index++)
				{
					if ( ( entries[index].FileType == SBCustomFSAdapter.TElVFSFileInformationType.File )
						|| ( entries[index].FileType == SBCustomFSAdapter.TElVFSFileInformationType.Directory ) )
					{
						if ( !recursive && ( entries[index].FileType == SBCustomFSAdapter.TElVFSFileInformationType.Directory ) )
							continue;
						file = FindFile(SBStrUtils.__Global.PathConcatenate(archiveFolder, entries[index].FullName));
						if ( file != null )
						{
							if ( file.esd )
							{
								file.r(SBStrUtils.__Global.PathConcatenate(baseDir, entries[index].FullName));
								file.j = 0;
								file.K = 2;
								file.a = entries[index].DateModified;
							}
						}
						else if ( addMissing )
						{
							if ( !( ( mask == "*" ) || ( mask == "*.*" ) ) )
								AddParentDirs(SBStrUtils.__Global.ZipPathConcatenate(archiveFolder, SBStrUtils.__Global.PathCutLastComponent(entries[index].FullName)));
							file = new bXX();
							try
							{
								file.erq = SBStrUtils.__Global.ZipPathConcatenate(archiveFolder, entries[index].FullName);
								file.r(SBStrUtils.__Global.PathConcatenate(baseDir, entries[index].FullName));
								file.j = 0;
								file.K = 0;
								file.esc = true;
								files.Add(file);
							}
							finally
							{
								temp = file;
								jV.p(ref temp);
								file = temp as bXX;
							}
						}
					}
				}
			}
			finally
			{
				temp = entries;
				jV.p(ref temp);
				entries = (SBCustomFSAdapter.TElVFSEntryInformationList) temp;
				temp = adapter;
				jV.p(ref temp);
				adapter = (SBDiskFSAdapter.TElDiskFileSystemAdapter) temp;
			}
			// Records matched above now have K = 2, so records still at K = 1 are archive entries
			// with no local counterpart. Those within archiveFolder are marked for removal.
			if ( removeMissing )
			{
				files.o = true;
				try
				{
					for (index = 0; index < files.get_Count(); index++)
					{
						if ( files.oa(index).K == 1 )
						{
							if ( files.oa(index).pb() )
							{
								// Directories: without recursion only archiveFolder itself
								// qualifies. With recursion any directory beneath it qualifies
								// (prefix match on folder plus separator).
								if ( ( !recursive && SBStrUtils.__Global.StringEquals(files.oa(index).pf(), archiveFolder, true) )
									|| ( recursive && SBStrUtils.__Global.StringStartsWith(files.oa(index).pf(), SBStrUtils.__Global.ZipPathNormalizeSlashes(archiveFolder + "\\"), true) ) )
									files.oa(index).K = 3;
							}
							else
							{
								// Files: without recursion the parent must equal archiveFolder.
								// With recursion the parent must lie beneath it and the name must
								// match the mask.
								string parentDir = SBStrUtils.__Global.ZipPathCutLastComponent(files.oa(index).pf());
								if ( ( !recursive && SBStrUtils.__Global.StringEquals(parentDir, archiveFolder, false) )
									|| ( recursive && SBStrUtils.__Global.StringStartsWith(parentDir, SBStrUtils.__Global.ZipPathNormalizeSlashes(archiveFolder + "\\"), false) && SBStrUtils.__Global.ZipPathMatchesMask(SBStrUtils.__Global.ZipPathLastComponent(files.oa(index).pf()), mask, false) ) )
									files.oa(index).K = 3;
							}
						}
					}
				}
				finally
				{
					files.o = false;
				}
			}
		}

		[IZ("Remove")]
		public void Remove(string mask)
		{
			if ( archive == null )
				jV.n(1048579, "The archive is not opened");
			if ( jV.V(mask) )
				jV.n(1048578, "The source filename is empty");
			int index = 0;
			while ( index < files.get_Count() )
			{
				// The index advances only when nothing was removed, because RemoveAt shifts the
				// next record into the current slot.
				if ( SBStrUtils.__Global.PathMatchesMask(files.oa(index).pf(), mask, false) )
				{
					if ( files.oa(index).pw() )
						files.RemoveAt(index);
					else
					{
						files.oa(index).K = 3;
						index++;
					}
				}
				else
					index++;
			}
		}

		[IZ("Save")]
		public void Save(string fileName)
		{
			if ( signingCertificate != null )
				throw (new jP("Archive signing not yet implemented"));
			if ( jV.V(fileName) )
				jV.n(1048577, "The filename is not set");
			// A different name that already exists on disk is refused. The currently opened file
			// may be written again.
			if ( !SBStrUtils.__Global.StringEquals(fileName, archiveFileName, true) && System.IO.File.Exists(fileName) )
				jV.n(40894478, "The output file with this name already exists");
			bool isZip = ( archiveType == 1 ) || ( archiveType == 7 );
			if ( !isZip && !( ( encryptionType == 0 ) || ( encryptionType == 1 ) ) )
				jV.n(1048577, "Unsupported encryption type");
			ApplyEncryptionSettings();
			ApplyChanges(fileName, null);
			if ( SBStrUtils.__Global.StringEquals(fileName, archiveFileName, true) )
			{
				switch (archiveType)
				{
				case 1:
				case 7:
					(archive as SBArcZip.TElZipWriter).Compress();
					break;
				case 4:
				case 5:
				case 6:
					(archive as SBArcTar.TElTarWriter).Compress();
					break;
				}
			}
			else
			{
				switch (archiveType)
				{
				case 1:
				case 7:
					(archive as SBArcZip.TElZipWriter).Compress(fileName);
					break;
				case 4:
				case 5:
				case 6:
					(archive as SBArcTar.TElTarWriter).Compress(fileName);
					break;
				}
			}
			// Reloading after the save resets every record to the writer's state (K = 1), so the
			// changes already written are not replayed on the next save.
			ReloadFileList();
		}

		[IZ("SaveStream")]
		public void SaveStream(System.IO.Stream stream)
		{
			if ( signingCertificate != null )
				throw (new jP("Archive signing not yet implemented"));
			bool isZip = ( archiveType == 1 ) || ( archiveType == 7 );
			if ( !isZip && !( ( encryptionType == 0 ) || ( encryptionType == 1 ) ) )
				jV.n(1048577, "Unsupported encryption type");
			ApplyEncryptionSettings();
			ApplyChanges("", stream);
			switch (archiveType)
			{
			case 1:
			case 7:
				(archive as SBArcZip.TElZipWriter).Compress(stream);
				break;
			case 4:
			case 5:
			case 6:
				(archive as SBArcTar.TElTarWriter).Compress(stream);
				break;
			}
			ReloadFileList();
		}

		[IZ("SaveBytes")]
		public byte[] SaveBytes()
		{
			System.IO.MemoryStream stream = new System.IO.MemoryStream();
			try
			{
				SaveStream(stream);
				return Hf.I(stream);
			}
			finally
			{
				object temp = stream;
				jV.p(ref temp);
				stream = temp as System.IO.MemoryStream;
			}
		}

		[IZ("Close")]
		public void Close()
		{
			files.o = true;
			try
			{
				files.Clear();
			}
			finally
			{
				files.o = false;
			}
			object temp;
			if ( bytesStream != null )
			{
				temp = bytesStream;
				jV.p(ref temp);
				bytesStream = temp as System.IO.Stream;
				bytesStream = null;
			}
			archive.Close();
			temp = archive;
			jV.p(ref temp);
			archive = temp as SBArcBase.TElBaseArchive;
			archive = null;
		}

		/// <summary>
		/// Every instance returns the one shared Factory.
		/// </summary>
		public override jW.CJ DS()
		{
			return ArchiveWriter.Factory.Instance;
		}

		/// <summary>
		/// Supplies the ArchiveWriter type through Dv and creates new instances through i with the
		/// given owner and context. The single Instance is built in the static constructor.
		/// </summary>
		public class Factory : Hu.Cp
		{
			internal static readonly ArchiveWriter.Factory Instance;

			public Factory()
			{
			}

			public override System.Type Dv()
			{
				return typeof(ArchiveWriter);
			}

			static Factory()
			{
				Instance = new ArchiveWriter.Factory();
			}

			public override object i(object ownerObject, object context)
			{
				return new ArchiveWriter(ownerObject, context);
			}

			public override void DC()
			{
				base.DC();
			}

			public override void Dy()
			{
				base.Dy();
			}

		}

	}

}
